/*
 * Holds the hub connection and command gateway used by the websocket side of the role.
 * InitWebSocket stores both and must run before any message arrives or is sent. Incoming hub
 * messages go to FromHub, which turns known commands into gateway commands, and the handlers send
 * their replies back through ToHub.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using seal.QSealDto.Websocket;
using seal.QSealRole.Common;
using WebSocket.Client;
using WebSocket.Client.Common;

namespace seal.QSealRole.Websocket
{
    public static class WSocket
    {
        private static ILogger Log = LogManager.Get("WSocket");
        private static IWebSocketClient _client;
        private static ICommandGateway _commandGateway;

        private static async Task FromHub(WebSocketMessage message)
        {
            Ensure.NotNull(nameof(_commandGateway), _commandGateway);

            // Dispatch uses the exact, case-sensitive command text. Unknown commands are only
            // logged and get no reply.
            switch (message.Command)
            {
                case "SealsInfo":
                {
                    Log.Debug("Hub zażądał funkcji INFO");
                    await _commandGateway.Send(new WSocketSealInfoCommand() { Message = message });
                }
                    break;

                case "SealStamp":
                {
                    Log.Debug("Hub zażądał funkci STAMP");
                    await _commandGateway.Send(new WSocketSealSignatureCommand() { Message = message });
                }
                    break;
                default:
                {
                    Log.Debug($"Hub zażądał innej funkcji - nieosługiwanej - {message.Message}");
                }
                break;
            }
        }
        
        public static async Task ToHub(WebSocketMessage message)
        {
            // Send failures, including a client that was never initialised, are logged and
            // swallowed, so callers cannot tell whether the reply reached the hub.
            try
            {
                await _client.ToHub(message);
                Log.Debug("Wysłano do huba wiadomość - " + message?.Function);
            }
            catch (Exception e)
            {
                Log.Error("Brak kontaktu z hubem !!!", e);
            }
        }


        public static void InitWebSocket(this IStartupContext context)
        {
            // ??= keeps the values from the first call, so later calls neither replace the gateway
            // nor open a second client.
            _commandGateway ??=
                context.Container.Resolve<ICommandGateway>() 
                ?? throw new NoNullAllowedException("Nie odnaleziono kontekstu ICommandGateway");

            _client ??= IWebSocketClient.GetClient(FromHub);
        }


    }
}
