// Stands in for the WPE validation service (see WpeServer.cs) that 014 wpe.access calls.
// Usage: WpeService [port]   (no port or 0: a free port). It prints its base address, e.g.
// http://127.0.0.1:5090/, which is the value for the setting `wpe.service`, and serves until stopped.

namespace WpeService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new WpeServer(args.Length > 0 ? int.Parse(args[0]) : 0))
                server.ServeUntilStopped();
        }
    }
}
