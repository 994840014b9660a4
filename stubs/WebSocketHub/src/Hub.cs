// Stands in for the websocket hub the seal role talks to through the house library WebSocket.Client
// (013 WSocket; the hub itself cannot be had). It serves on 127.0.0.1 the protocol stubs/WebSocket.Client
// speaks: a websocket at /hub carrying one JSON WebSocketMessage envelope per text message
// ({Command, Function, Message:{Id, Time, MessageR}}). It sends the envelopes it is asked to and keeps
// the ones the clients send back. Control over HTTP:
//   POST /send         body: one envelope; sent to every connected client; answers {"sent":<clients>}
//   GET  /replies      the envelopes received so far, as a JSON array
//   GET  /connections  {"connections":<open websocket connections>}
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Stubs;

namespace WebSocketHub
{
    public sealed class Hub : LoopbackServer
    {
        private readonly List<System.Net.WebSockets.WebSocket> _connections = new List<System.Net.WebSockets.WebSocket>();
        private readonly List<string> _replies = new List<string>();

        // the address for WEBSOCKET_HUB
        public string HubAddress => "ws://" + BaseAddress.Authority + "/hub";

        // port 0: a free port on 127.0.0.1
        public Hub(int port = 0)
        {
            Listen(port);
        }

        public int Connections
        {
            get { lock (_connections) return _connections.Count(c => c.State == WebSocketState.Open); }
        }

        public string[] Replies
        {
            get { lock (_replies) return _replies.ToArray(); }
        }

        // sends one envelope (JSON text) to every connected client; returns how many it reached
        public async Task<int> Send(string envelope)
        {
            System.Net.WebSockets.WebSocket[] open;
            lock (_connections) open = _connections.Where(c => c.State == WebSocketState.Open).ToArray();
            byte[] data = Encoding.UTF8.GetBytes(envelope);
            foreach (var socket in open)
                await socket.SendAsync(data, WebSocketMessageType.Text, true, CancellationToken.None);
            return open.Length;
        }

        protected override async Task Answer(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (path == "/hub" && ctx.Request.IsWebSocketRequest)
            {
                await connect(ctx);
                return;
            }
            using (var response = ctx.Response)
            {
                string body;
                if (path == "/send" && ctx.Request.HttpMethod == "POST")
                {
                    using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        body = $"{{\"sent\":{await Send(await reader.ReadToEndAsync())}}}";
                }
                else if (path == "/replies" && ctx.Request.HttpMethod == "GET")
                    body = "[" + string.Join(",", Replies) + "]";
                else if (path == "/connections" && ctx.Request.HttpMethod == "GET")
                    body = $"{{\"connections\":{Connections}}}";
                else
                {
                    response.StatusCode = 404;
                    return;
                }
                byte[] data = Encoding.UTF8.GetBytes(body);
                response.ContentType = "application/json";
                response.ContentLength64 = data.Length;
                await response.OutputStream.WriteAsync(data);
            }
        }

        private async Task connect(HttpListenerContext ctx)
        {
            var socket = (await ctx.AcceptWebSocketAsync(null)).WebSocket;
            lock (_connections) _connections.Add(socket);
            try
            {
                var buffer = new byte[8192];
                var message = new MemoryStream();
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    if (result.MessageType == WebSocketMessageType.Text)
                        lock (_replies) _replies.Add(Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                }
            }
            catch (WebSocketException)
            {
            }
            finally
            {
                lock (_connections) _connections.Remove(socket);
                socket.Dispose();
            }
        }
    }
}
