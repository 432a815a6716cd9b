/*
 * Turns WebRequest's Begin/End pairs for the request stream and the response into tasks with
 * Task.Factory.FromAsync, passing no state object.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Calnetro.Core.Async
{
	public static class WebRequestAsyncExtensions
    {
		public static Task<Stream> GetRequestStreamAsync(this WebRequest request)
		{
			return Task.Factory.FromAsync(
		
			request.BeginGetRequestStream,
				request.EndGetRequestStream,
				null);
		}
		
        public static Task<WebResponse> GetResponseAsync(this WebRequest request)
		{
            return Task.Factory.FromAsync(
				request.BeginGetResponse,
				request.EndGetResponse,
				null);
		}
	}
}
