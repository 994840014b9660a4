/*
 * Reports the hub connection's address and state, UP or DOWN, as the command result; nothing is
 * sent to the hub.
 */
using System.Collections.Generic;
using BELLAREN.Infrastructure.Logging;
using System.Threading.Tasks;
using seal.QSealDto.Websocket;
using seal.QSealRole.Abstracts;
using WebSocket.Client;
using WebSocket.Client.Client;
using WebSocket.Client.Common;

namespace seal.QSealRole.Websocket
{
    public class WebsocketConnectionStatusHandler : BaseSealHandler<WebsocketConnectionStatusCommand>
    {
        private static readonly ILogger Log = LogManager.Get("WebsocketConnectionStatusHandler");
        private IWebSocketClient _client;

        public WebsocketConnectionStatusHandler(IWebSocketClient client)
        {
            // The client from ClientWebSocketFactory is preferred. The injected client is used
            // only when the factory returns null, and if both are null InvokeAsync throws.
            _client = ClientWebSocketFactory.GetSocket() ?? client;
        }
        
        public override async Task<object> InvokeAsync(WebsocketConnectionStatusCommand input, Dictionary<string, string> properties)
        {
            Log.Info("Żądanie udostępnienia informacji o stanie połączenia Websocket");

            // The state is read from IsConnected at call time, so it shows the connection at that
            // moment only.
            WebsocketConnectionStatusCommit result = new WebsocketConnectionStatusCommit()
                                                         {
                                                             HubEndPoint = _client.HubAddress,
                                                             ConnectionStatus = _client.IsConnected ? "UP" : "DOWN"
                                                         };


            return result;

        }
    }

}
