// Stands in for WebSocket.Client.Common.MessageSignalR from the house library WebSocket.Client (not to be
// had): the body of a hub message (013 WebsocketSealSignatureHandler, WSocketSealInfoHandler). Only the
// members those callers use. An incoming MessageR is the JSON as received (System.Text.Json.JsonElement),
// so MessageR.ToString() gives its JSON text, or the text itself when the hub sent a JSON string.
using System;

namespace WebSocket.Client.Common
{
    /// <summary>
    /// Treść wiadomości huba: identyfikator, czas i dane
    /// </summary>
    public class MessageSignalR
    {
        /// <summary>
        /// Identyfikator wiadomości (odsyłany w odpowiedzi)
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Czas wiadomości
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Dane wiadomości
        /// </summary>
        public object MessageR { get; set; }
    }
}
