/*
 * Starts a self-hosted Web API server on localhost port 2150 that serves controllers under the
 * "ikc" route prefix. It keeps running until a key is pressed.
 */
using System;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Net.Http;
using System.Web.Http.SelfHost;


namespace KamuSMHost
{
    class Program
    { 
        private static HttpSelfHostServer server;

        static void Main(string[] args)
        {
            System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            var config = new HttpSelfHostConfiguration("http://localhost:2150");

            config.Routes.MapHttpRoute("API Default", "ikc/{controller}/{id}", new { id = RouteParameter.Optional });
            // Lets the JSON formatter answer requests asking for text/html.
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));

         
            server = new HttpSelfHostServer(config);

            // Makes controllers in the externally loaded library reachable through the route
            // above.
            config.Services.Replace(typeof(IAssembliesResolver), new CustomAssemblyResolver());

            config.MessageHandlers.Add(new ResponseChanger());
            server.OpenAsync().Wait();  

            // Blocks Main; once a key is pressed the process exits and the server stops.
            Console.ReadKey();               
        }
    }
}
