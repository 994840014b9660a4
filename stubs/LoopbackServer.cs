// What the HTTP stand-ins in stubs/ have in common (compiled into each of them): an HttpListener on
// 127.0.0.1 (port 0: a free port), its accept loop handing each request to the server's own Answer on
// a pool thread, and its end. A stand-in sets its own state, then calls Listen.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs
{
    public abstract class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public Uri BaseAddress { get; private set; }

        protected void Listen(int port)
        {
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

        protected abstract Task Answer(HttpListenerContext ctx);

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
                _ = Task.Run(() => Answer(ctx));
            }
        }

        // a stand-in's Main: prints the base address and serves until Ctrl+C or the end of the process
        public void ServeUntilStopped()
        {
            Console.WriteLine(BaseAddress);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
