using System;

/// <summary>
/// Console output with composite format strings.
/// </summary>
internal static class ConsoleX
{
    public static void WriteLine(string format, params object[] args)
    {
        Console.WriteLine(args == null || args.Length == 0 ? format : string.Format(format, args));
    }
}
