// Stands in for WebSocket.Client.IWebSocketClient from the house library WebSocket.Client (not to be had):
// the seal role's connection to the websocket hub (013 WSocket, WebsocketConnectionStatusHandler). Only the
// members those callers use. GetClient makes the one client of the process (ClientWebSocketFactory), which
// connects to the hub by itself and hands every incoming message to the given callback.
using System;
using System.Threading.Tasks;
using WebSocket.Client.Client;
using WebSocket.Client.Common;

namespace WebSocket.Client
{
    public interface IWebSocketClient
    {
        /// <summary>
        /// Adres huba
        /// </summary>
        string HubAddress { get; }

        /// <summary>
        /// Czy połączenie z hubem jest otwarte
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Wysłanie wiadomości do huba
        /// </summary>
        Task ToHub(WebSocketMessage message);

        /// <summary>
        /// Klient połączony z hubem; każda wiadomość z huba trafia do onMessage
        /// </summary>
        static IWebSocketClient GetClient(Func<WebSocketMessage, Task> onMessage)
        {
            return ClientWebSocketFactory.CreateSocket(onMessage);
        }
    }
}
