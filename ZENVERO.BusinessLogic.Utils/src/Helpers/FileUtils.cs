using System.IO;
using System.Reflection;

namespace ZENVERO.BusinessLogic.Utils.Helpers
{
    public static class FileUtils
    {
        /// <summary>
        /// The full path of a file shipped in the Resources folder beside the plug-in's assemblies.
        /// </summary>
        public static string GetResourceFilePath(string fileName)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", fileName);
        }
    }
}
