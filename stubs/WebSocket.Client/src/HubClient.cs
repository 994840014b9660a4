// Stands in for the connection inside the house library WebSocket.Client (not to be had): a client over
// System.Net.WebSockets.ClientWebSocket that connects to the hub, reads one JSON WebSocketMessage per
// text message and hands it to the callback, sends WebSocketMessage as JSON text, and connects again
// after the hub closes or cannot be reached. A System.Numerics.BigInteger (013 CertWrap.Serial) goes as a
// JSON number.
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using WebSocket.Client.Common;

namespace WebSocket.Client.Client
{
    internal class HubClient : IWebSocketClient
    {
        private static readonly TimeSpan ReconnectDelay = TimeSpan.FromSeconds(5);
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, Converters = { new BigIntegerConverter() } };

        private readonly Func<WebSocketMessage, Task> _onMessage;
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private ClientWebSocket _socket;

        public HubClient(string hubAddress, Func<WebSocketMessage, Task> onMessage)
        {
            HubAddress = hubAddress;
            _onMessage = onMessage;
        }

        public string HubAddress { get; }

        public bool IsConnected => _socket?.State == WebSocketState.Open;

        public void Start()
        {
            if (string.IsNullOrEmpty(HubAddress))
            {
                return;
            }
            Task.Run(Run);
        }

        public async Task ToHub(WebSocketMessage message)
        {
            ClientWebSocket socket = _socket;
            if (socket == null || socket.State != WebSocketState.Open)
            {
                throw new InvalidOperationException("Brak połączenia z hubem " + HubAddress);
            }
            byte[] json = JsonSerializer.SerializeToUtf8Bytes(message, JsonOptions);
            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await socket.SendAsync(json, WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private async Task Run()
        {
            while (true)
            {
                try
                {
                    using (ClientWebSocket socket = new ClientWebSocket())
                    {
                        await socket.ConnectAsync(new Uri(HubAddress), CancellationToken.None).ConfigureAwait(false);
                        _socket = socket;
                        await Receive(socket).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"WebSocket {HubAddress}: {e.Message}");
                }
                await Task.Delay(ReconnectDelay).ConfigureAwait(false);
            }
        }

        private async Task Receive(ClientWebSocket socket)
        {
            byte[] buffer = new byte[8192];
            using MemoryStream message = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, CancellationToken.None).ConfigureAwait(false);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).ConfigureAwait(false);
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                {
                    continue;
                }
                byte[] data = message.ToArray();
                message.SetLength(0);
                if (result.MessageType != WebSocketMessageType.Text)
                {
                    continue;
                }
                try
                {
                    WebSocketMessage received = JsonSerializer.Deserialize<WebSocketMessage>(data, JsonOptions);
                    if (received != null)
                    {
                        await _onMessage(received).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"WebSocket {HubAddress}: wiadomość {Encoding.UTF8.GetString(data)}: {e.Message}");
                }
            }
        }

        private sealed class BigIntegerConverter : JsonConverter<BigInteger>
        {
            public override BigInteger Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                return BigInteger.Parse(Encoding.UTF8.GetString(reader.ValueSpan), CultureInfo.InvariantCulture);
            }

            public override void Write(Utf8JsonWriter writer, BigInteger value, JsonSerializerOptions options)
            {
                writer.WriteRawValue(value.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
