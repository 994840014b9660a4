/*
 * Builds a default app host with the command-line arguments set before Build, then runs it.
 */
using BELLAREN.App.Host;

namespace BELLAREN.ConsoleWebServiceApp;

class Program
{
    public static void Main(string[] args)
    {
        IBellarenApp app = IBellarenAppBuilder.CreateDefaultBuilder()
            .SetArgs(args)
            .Build();

        app.Run();
    }
}
