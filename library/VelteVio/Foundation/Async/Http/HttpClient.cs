/*
 * Sends a POST and reports its outcome through a Promise. The request is built and sent inside the
 * promise's resolver. The send task's continuation fulfils on a success status, and otherwise
 * rejects with the fault, a cancellation, or an HttpRequestException naming the status.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace VelteVio.Foundation.Async.Http
{
    public interface IHttpClient
    {
        /// <summary>Posts data to url with the given extra headers (may be null).</summary>
        Promise Post(string url, string data, IDictionary<string, string> headers);
    }

    /// <summary>IHttpClient over System.Net.Http: a non-success status rejects.</summary>
    public class NetHttpClient : IHttpClient
    {
        /// <summary>
        /// One HttpClient is shared by every instance and every call.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public Promise Post(string url, string data, IDictionary<string, string> headers)
        {
            return new Promise((resolve, reject) =>
            {
                // A null body is sent as empty UTF-8 text.
                var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(data ?? "", Encoding.UTF8) };
                if (headers != null)
                    foreach (var header in headers)
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                // The continuation settles the promise on whichever thread finishes the send, so
                // callbacks chained earlier run there; a synchronous throw here rejects through
                // the resolver's guard.
                Client.SendAsync(request).ContinueWith(t =>
                {
                    if (t.IsFaulted)
                        reject(t.Exception.GetBaseException());
                    else if (t.IsCanceled)
                        reject(new OperationCanceledException("POST " + url + " was cancelled"));
                    else
                        using (var response = t.Result)
                        {
                            // The response is disposed once its status has been read.
                            if (response.IsSuccessStatusCode)
                                resolve();
                            else
                                reject(new HttpRequestException(string.Format("POST {0} answered {1} {2}", url, (int)response.StatusCode, response.ReasonPhrase)));
                        }
                });
            }, null);
        }
    }
}
