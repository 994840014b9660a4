using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Backend.Tests;
using Xunit;

namespace Remote.Tests
{
    /// <summary>
    /// The program as the transaction coordinator (config/S31695.json lists CoordinatorStartupModule),
    /// with the services of config/appsettings.json (its own, BellarenTestRole, and the
    /// coordinator S31826) at the address of <see cref="Peer"/>, given as %REMOTE_TESTS_PEER%.
    /// </summary>
    public sealed class RemoteProgramFixture : ProgramFixture
    {
        public RemoteProgramFixture() : this(new PeerService())
        {
        }

        private RemoteProgramFixture(PeerService peer)
            : base(new Dictionary<string, string> { ["REMOTE_TESTS_PEER"] = peer.Url })
        {
            Peer = peer;
            peer.Target = Url;
        }

        public PeerService Peer { get; }

        public override void Dispose()
        {
            base.Dispose();
            Peer.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class RemoteCollection : ICollectionFixture<RemoteProgramFixture>
    {
        public const string Name = "Remote";
    }

    /// <summary>A request as it reached the peer.</summary>
    public sealed record PeerRequest(string Method, string Path, string ContentType, IReadOnlyDictionary<string, string> Headers, string Body)
    {
        public string Header(string name) => Headers.TryGetValue(name, out var value) ? value : null;
    }

    /// <summary>
    /// The service at the discovered address, on a free port of 127.0.0.1: records every request
    /// that reaches it and passes it on unchanged (method, path, headers, body) to the program,
    /// the coordinator, whose reply it returns.
    /// </summary>
    public sealed class PeerService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly HttpClient forward = new HttpClient();
        private readonly ConcurrentQueue<PeerRequest> requests = new ConcurrentQueue<PeerRequest>();

        public PeerService()
        {
            Url = ProgramFixture.FreeUrl();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Listen);
        }

        public string Url { get; }

        public string Target { get; set; }

        public System.Collections.Generic.IEnumerable<PeerRequest> Requests => requests;

        /// <summary>The first request that matches, waiting for it up to <paramref name="seconds"/>.</summary>
        public async Task<PeerRequest> WaitFor(Func<PeerRequest, bool> match, int seconds = 20)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < deadline)
            {
                var found = requests.FirstOrDefault(match);
                if (found != null)
                    return found;
                await Task.Delay(100);
            }
            throw new TimeoutException("No such request reached " + Url + "; seen: " +
                string.Join(", ", requests.Select(r => r.Method + " " + r.Path)));
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = await reader.ReadToEndAsync();
            var headers = request.Headers.AllKeys.ToDictionary(k => k, k => request.Headers[k], StringComparer.OrdinalIgnoreCase);
            requests.Enqueue(new PeerRequest(request.HttpMethod, request.Url.AbsolutePath, request.ContentType, headers, body));

            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(request.HttpMethod), Target + request.Url.PathAndQuery);
                if (request.HasEntityBody)
                {
                    message.Content = new StringContent(body, Encoding.UTF8);
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.ContentType);
                }
                foreach (var (name, value) in headers)
                    if (!name.Equals("Host", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        message.Headers.TryAddWithoutValidation(name, value);

                using var reply = await forward.SendAsync(message);
                context.Response.StatusCode = (int)reply.StatusCode;
                if (reply.Content.Headers.ContentType != null)
                    context.Response.ContentType = reply.Content.Headers.ContentType.ToString();
                var bytes = await reply.Content.ReadAsByteArrayAsync();
                await context.Response.OutputStream.WriteAsync(bytes);
            }
            catch (Exception)
            {
                context.Response.StatusCode = 502;
            }
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
            forward.Dispose();
        }
    }
}
