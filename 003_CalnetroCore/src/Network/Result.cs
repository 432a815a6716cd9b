using System.Net;

namespace Calnetro.Core.Network
{
    /// <summary>
    /// The HTTP status, the raw reply text and, on success, its deserialized data.
    /// </summary>
    public class Result<T>
    {
        public T Data { get; set; }

        public HttpStatusCode HttpStatusCode { get; set; }

        public string TextData { get; set; }
    }
}
