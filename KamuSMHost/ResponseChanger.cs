/*
 * Lets the rest of the handler chain produce the response, then adds Access-Control-Allow-Origin:
 * * to it, so browser pages from any origin may read it.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace KamuSMHost
{
    public class ResponseChanger : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            response.Headers.Add("Access-Control-Allow-Origin", "*");
            return response;
        }
    }
}
