using System.Security.Cryptography;

namespace BELNOVIK.Switch.Utils
{
    public static class Md5Utils
    {
        /// <summary>
        /// The MD5 of the file's content as lower-case hex.
        /// </summary>
        public static string ComputeMd5(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return Convert.ToHexString(md5.ComputeHash(stream)).ToLowerInvariant();
            }
        }
    }
}
