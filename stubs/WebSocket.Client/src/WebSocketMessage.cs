// Stands in for WebSocket.Client.Common.WebSocketMessage from the house library WebSocket.Client (not to
// be had): the envelope the seal role (013 WSocket, WebsocketSealSignatureHandler, WSocketSealInfoHandler)
// receives from and sends to the websocket hub, and that 012 WSocket*Command carry. Only the members those
// callers use. On the wire it is one JSON text message per envelope.
namespace WebSocket.Client.Common
{
    /// <summary>
    /// Wiadomość wymieniana z hubem
    /// </summary>
    public class WebSocketMessage
    {
        /// <summary>
        /// Polecenie, np. SealsInfo, SealStamp
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Funkcja zlecająca (odsyłana w odpowiedzi)
        /// </summary>
        public string Function { get; set; }

        /// <summary>
        /// Treść wiadomości
        /// </summary>
        public MessageSignalR Message { get; set; }
    }
}
