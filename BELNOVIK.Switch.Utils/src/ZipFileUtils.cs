/*
 * Extracts a zip archive into a folder, creating the folder first when asked, with the caller's
 * entry-name encoding.
 */
using System.IO.Compression;
using System.Text;

namespace BELNOVIK.Switch.Utils
{
    public static class ZipFileUtils
    {
        public static void ExtractZipFileToDirectory(string zipPath, string directory, Encoding encoding, bool overwrite, bool createDirectory)
        {
            if (createDirectory)
            {
                Directory.CreateDirectory(directory);
            }

            // With overwrite false, an entry whose file already exists makes the extraction throw.
            ZipFile.ExtractToDirectory(zipPath, directory, encoding, overwrite);
        }
    }
}
