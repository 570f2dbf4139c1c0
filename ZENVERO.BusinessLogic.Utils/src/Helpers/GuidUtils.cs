using System;

namespace ZENVERO.BusinessLogic.Utils.Helpers
{
    public static class GuidUtils
    {
        /// <summary>
        /// The GUID held by the token, or null when the token is not one.
        /// </summary>
        public static string RetrieveGuid(string token)
        {
            return Guid.TryParse(token, out var guid) ? guid.ToString() : null;
        }
    }
}
