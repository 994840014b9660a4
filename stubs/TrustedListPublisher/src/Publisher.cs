// Stands in for the trusted-list publisher that 009 (obderex.dss.eidas.LOTList/TSList, DssCertificate)
// downloads from: the EU list of trusted lists (LOTList.DEF_LOTL, https://ec.europa.eu/tools/lotl/eu-lotl.xml)
// and the national trusted lists its pointers name. It serves the files of one folder over HTTP on
// 127.0.0.1 (GET /<file>, 404 for anything else); the lists themselves are made by whoever fills the folder.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Stubs;

namespace TrustedListPublisher
{
    public sealed class Publisher : LoopbackServer
    {
        private readonly string _folder;

        // port 0: a free port on 127.0.0.1
        public Publisher(string folder, int port = 0)
        {
            _folder = Path.GetFullPath(folder);
            Listen(port);
        }

        public Uri Address(string file) => new Uri(BaseAddress, file);

        protected override Task Answer(HttpListenerContext ctx)
        {
            using (var response = ctx.Response)
            {
                string name = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath.TrimStart('/'));
                string path = Path.GetFullPath(Path.Combine(_folder, name));
                if (ctx.Request.HttpMethod != "GET" || !path.StartsWith(_folder + Path.DirectorySeparatorChar) || !File.Exists(path))
                {
                    response.StatusCode = 404;
                    return Task.CompletedTask;
                }
                byte[] body = File.ReadAllBytes(path);
                response.ContentType = path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? "application/vnd.etsi.tsl+xml" : "application/octet-stream";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            return Task.CompletedTask;
        }
    }
}
