using System;
using System.Net;

namespace Calnetro.Core.Network
{
    /// <summary>
    /// Thrown for a reply that is not HTTP OK.
    /// </summary>
    public class JsonClientException : Exception
    {
        public JsonClientException(string textData, HttpStatusCode status)
            : base(string.Format("Request failed with {0} ({1}): {2}", (int)status, status, textData))
        {
            TextData = textData;
            HttpStatusCode = status;
        }

        public string TextData { get; private set; }

        public HttpStatusCode HttpStatusCode { get; private set; }
    }
}
