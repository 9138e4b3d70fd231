// Stand-in for Microsoft's System.Web.Http.SelfHost: Mono's own copy fails in OpenAsync (a race in
// its WCF channel listener) and no registry here serves the package. It listens with HttpListener
// and hands each request to Web API's own pipeline (HttpServer.SendAsync).
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace System.Web.Http.SelfHost
{
    public class HttpSelfHostConfiguration : HttpConfiguration
    {
        public HttpSelfHostConfiguration(string baseAddress)
        {
            BaseAddress = new Uri(baseAddress);
        }

        public Uri BaseAddress { get; private set; }
    }

    public class HttpSelfHostServer : HttpServer
    {
        private readonly HttpListener listener = new HttpListener();

        public HttpSelfHostServer(HttpSelfHostConfiguration configuration) : base(configuration)
        {
            // Only the scheme, host and port of the base address form the listener prefix, so any
            // path in it is ignored, unlike the real server, which listens at the full base
            // address.
            listener.Prefixes.Add(configuration.BaseAddress.GetLeftPart(UriPartial.Authority) + "/");
        }

        public Task OpenAsync()
        {
            listener.Start();
            Listen();
            return Task.FromResult(0);
        }

        private async void Listen()
        {
            while (true)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                _ = Task.Run(() => Process(context));
            }
        }

        private async Task Process(HttpListenerContext context)
        {
            var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
            request.Content = new StreamContent(context.Request.InputStream);
            foreach (string name in context.Request.Headers)
            {
                string[] values = context.Request.Headers.GetValues(name);
                if (!request.Headers.TryAddWithoutValidation(name, values))
                    request.Content.Headers.TryAddWithoutValidation(name, values);
            }

            HttpResponseMessage response = await SendAsync(request, CancellationToken.None);
            response.Content = response.Content ?? new ByteArrayContent(new byte[0]);
            byte[] body = await response.Content.ReadAsByteArrayAsync();
            context.Response.StatusCode = (int)response.StatusCode;
            foreach (var header in response.Headers.Concat(response.Content.Headers).Where(h => h.Key != "Content-Length"))
                context.Response.Headers.Add(header.Key, string.Join(", ", header.Value));
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
