// Stands in for the websocket hub (see Hub.cs): serves it on 127.0.0.1 until stopped, so that the seal
// role can be pointed at it with WEBSOCKET_HUB=ws://127.0.0.1:<port>/hub.

namespace WebSocketHub
{
    public static class Program
    {
        // WebSocketHub [port]
        public static void Main(string[] args)
        {
            using (var hub = new Hub(args.Length > 0 ? int.Parse(args[0]) : 0))
                hub.ServeUntilStopped();
        }
    }
}
