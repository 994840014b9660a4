// Stands in for the WebSig signature service (see Service.cs): serves its functions on 127.0.0.1 until
// stopped, so that 003's WebSigClient can be pointed at it.

namespace WebSigService
{
    public static class Program
    {
        // WebSigService [port]
        public static void Main(string[] args)
        {
            using (var service = new Service(args.Length > 0 ? int.Parse(args[0]) : 0))
                service.ServeUntilStopped();
        }
    }
}
