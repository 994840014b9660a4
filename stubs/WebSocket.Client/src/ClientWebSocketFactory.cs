// Stands in for WebSocket.Client.Client.ClientWebSocketFactory from the house library WebSocket.Client (not
// to be had): it keeps the process's one hub client, the one IWebSocketClient.GetClient made, for
// GetSocket (013 WebsocketConnectionStatusHandler). The hub address is the setting WEBSOCKET_HUB (an
// environment variable, e.g. ws://127.0.0.1:5090/hub); without it the client stays unconnected.
using System;
using System.Threading.Tasks;
using WebSocket.Client.Common;

namespace WebSocket.Client.Client
{
    public static class ClientWebSocketFactory
    {
        /// <summary>
        /// Zmienna środowiskowa z adresem huba
        /// </summary>
        public const string HubAddressVariable = "WEBSOCKET_HUB";

        private static readonly object Lock = new object();
        private static HubClient _socket;

        /// <summary>
        /// Klient utworzony przez IWebSocketClient.GetClient, null gdy jeszcze go nie ma
        /// </summary>
        public static IWebSocketClient GetSocket()
        {
            return _socket;
        }

        internal static IWebSocketClient CreateSocket(Func<WebSocketMessage, Task> onMessage)
        {
            lock (Lock)
            {
                if (_socket == null)
                {
                    _socket = new HubClient(Environment.GetEnvironmentVariable(HubAddressVariable), onMessage);
                    _socket.Start();
                }
                return _socket;
            }
        }
    }
}
