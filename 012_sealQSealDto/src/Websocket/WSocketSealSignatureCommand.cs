/*
 * Command that wraps one WebSocketMessage; unlike the HTTP commands it has no route attribute.
 */
using BELLAREN.Infrastructure.Commands;
using WebSocket.Client.Common;

namespace seal.QSealDto.Websocket;

public class WSocketSealSignatureCommand : CommandDtoBase
{
    public WebSocketMessage Message { get; set; }
}
