/*
 * Runs a command line through the platform shell and returns its standard output. The static
 * constructor picks cmd.exe with /C on Windows and bash with -c on Linux. On any other system both
 * fields stay null, so Execute has no program to start.
 */
using log4net;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace quavirio.vhsm.Util
{
    public static class ShellHelper
    {
        private static ILog log = LogManager.GetLogger("ShellHelper");
        public static readonly string Shell;
        public static readonly string Args;

        static ShellHelper()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                Shell = "cmd.exe";
                Args = "/C";
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                Shell = "/bin/bash";
                Args = "-c";
            }
            else
            {
                log.Info("Nieodpowiedni system operacyjny " + RuntimeInformation.OSDescription);
                Args = Shell = null;
            }
        }

        public static string Execute(string command)
        {
            using (var process = new Process())
            {
                // ArgumentList passes the switch and the whole command as separate arguments, so
                // the shell gets the command as one argument and parses it itself. Standard error
                // is not redirected.
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = Shell,
                    ArgumentList = { Args, command },
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };

                process.Start();
                // Output is read to the end before WaitForExit, because waiting first can deadlock
                // once the child fills the pipe buffer.
                string result = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                return result;
            }
        }
    }
}
