/*
 * Carries a missing resource key and the resource name that was searched. It builds its message
 * from both and reports a stack trace supplied by its creator instead of one recorded at the
 * throw.
 */
using System;

namespace ZENVERO.Languages.Exceptions
{
    public class ResourceKeyNotFoundException : Exception
    {
        #region Fields

        private readonly string _resourceKey;
        private readonly string _resourceName;

        #endregion Fields

        #region Constructors

        internal ResourceKeyNotFoundException(string resourceName, string resourceKey, string stackTrace)
        {
            _resourceKey = resourceKey;
            _resourceName = resourceName;
            StackTrace = stackTrace;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// For example, resource "Main" with key "Title" gives "[Main] Resource key not found :
        /// Title".
        /// </summary>
        public override string Message => $"[{_resourceName}] Resource key not found : {_resourceKey}";

        public override string StackTrace { get; }

        #endregion Properties
    }
}
