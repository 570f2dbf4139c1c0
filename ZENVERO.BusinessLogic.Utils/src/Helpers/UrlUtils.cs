using System;

namespace ZENVERO.BusinessLogic.Utils.Helpers
{
    public static class UrlUtils
    {
        /// <summary>
        /// The url with the scheme, host and port of hostUrl and its own path and query; the url
        /// unchanged when hostUrl is null or empty.
        /// </summary>
        public static string ReplaceHost(string url, string hostUrl)
        {
            if (string.IsNullOrEmpty(hostUrl))
                return url;
            int pathStart = url.IndexOf('/', url.IndexOf("://", StringComparison.Ordinal) + 3);
            return new Uri(hostUrl).GetLeftPart(UriPartial.Authority) + (pathStart < 0 ? "" : url.Substring(pathStart));
        }
    }
}
