using System.Net;

namespace BELNOVIK.Switch.Utils
{
    /// <summary>
    /// A reply from a server with an error status.
    /// </summary>
    public class HttpResponseException : Exception
    {
        public HttpResponseException(HttpStatusCode statusCode, string message = null) : base(message ?? statusCode.ToString())
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
