// Stands in for the cloud admin service that CloudAdminConfigSetupModule (004) downloads the
// configuration from: it answers POST /api/plik (a JSON object of the caller's environment variables
// and arguments) with the configuration archive it was given, over HTTP on 127.0.0.1, and 404 to
// anything else. It keeps the last request body so that the caller can see what was sent.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace CloudAdmin
{
    public sealed class ConfigurationServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _archive;

        public Uri BaseAddress { get; }

        /// <summary>
        /// The body of the last POST /api/plik, or null before the first.
        /// </summary>
        public string LastRequest { get; private set; }

        // port 0: a free port on 127.0.0.1
        public ConfigurationServer(string archive, int port = 0)
        {
            _archive = Path.GetFullPath(archive);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseAddress = new Uri($"http://127.0.0.1:{port}/");
            _listener.Prefixes.Add(BaseAddress.ToString());
            _listener.Start();
            Task.Run(serve);
        }

        private async Task serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => answer(ctx));
            }
        }

        private void answer(HttpListenerContext ctx)
        {
            using (var response = ctx.Response)
            {
                if (ctx.Request.HttpMethod != "POST" || ctx.Request.Url.AbsolutePath != "/api/plik")
                {
                    response.StatusCode = 404;
                    return;
                }
                using (var reader = new StreamReader(ctx.Request.InputStream))
                    LastRequest = reader.ReadToEnd();
                byte[] body = File.ReadAllBytes(_archive);
                response.ContentType = "application/zip";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
