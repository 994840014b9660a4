// Stands in for the cloud admin service that CloudAdminConfigSetupModule (004) downloads the
// configuration from: it answers POST /api/plik (a JSON object of the caller's environment variables
// and arguments) with the configuration archive it was given, over HTTP on 127.0.0.1, and 404 to
// anything else. It keeps the last request body so that the caller can see what was sent.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Stubs;

namespace CloudAdmin
{
    public sealed class ConfigurationServer : LoopbackServer
    {
        private readonly string _archive;

        /// <summary>
        /// The body of the last POST /api/plik, or null before the first.
        /// </summary>
        public string LastRequest { get; private set; }

        // port 0: a free port on 127.0.0.1
        public ConfigurationServer(string archive, int port = 0)
        {
            _archive = Path.GetFullPath(archive);
            Listen(port);
        }

        protected override Task Answer(HttpListenerContext ctx)
        {
            using (var response = ctx.Response)
            {
                if (ctx.Request.HttpMethod != "POST" || ctx.Request.Url.AbsolutePath != "/api/plik")
                {
                    response.StatusCode = 404;
                    return Task.CompletedTask;
                }
                using (var reader = new StreamReader(ctx.Request.InputStream))
                    LastRequest = reader.ReadToEnd();
                byte[] body = File.ReadAllBytes(_archive);
                response.ContentType = "application/zip";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            return Task.CompletedTask;
        }
    }
}
