/*
 * Request and response shapes for the /seal/socket route. The reply extends Status with the hub
 * endpoint and the connection state, both as plain strings.
 */
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.OpenApi;
using pa.common;

namespace seal.QSealDto.Websocket;

[OpenApiResponse(typeof(WebsocketConnectionStatusCommit))]
[OpenApiCommand("Info", "Żądanie przesłania informacja o stanie połączenia Websocket", "Seals")]
[HttpCommand("/seal/socket")]
public class WebsocketConnectionStatusCommand : CommandDtoBase
{
    /// <summary>
    /// The field is described as taking any value, including null.
    /// </summary>
    [OpenApiProperty("Info", "Wartość dowolna, a może być też null")]
    public string Info { get; set; }
}

[OpenApiCommand("Info", "Zwrócona informacja", "Seals")]
public class WebsocketConnectionStatusCommit : Status
{
    /// <summary>
    /// Endpoint address of the hub, held as a string.
    /// </summary>
    public string HubEndPoint { get; set; }

    public string ConnectionStatus { get; set; }
}
