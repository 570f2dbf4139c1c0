using System;
using System.IO;
using ZENVERO.BusinessLogic.Utils.Models.Belnovik;

namespace ZENVERO.BusinessLogic.Utils.Helpers
{
    public static class FcPath
    {
        /// <summary>
        /// The plug-in's temp folder (logs, error reports), created when missing.
        /// </summary>
        public static string GetTempPath()
        {
            var tempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "Local", "Temp", "ElneRio");
            Directory.CreateDirectory(tempPath);
            return tempPath;
        }

        /// <summary>
        /// The user's document root of the plug-in, which holds Projects/&lt;id&gt;.
        /// </summary>
        public static string GetDocumentPath()
        {
            return GetDocumentPath(Software.Acad);
        }

        public static string GetDocumentPath(Software software)
        {
            var documentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ElneRio", software.ToString());
            Directory.CreateDirectory(documentPath);
            return documentPath;
        }
    }
}
