/*
 * Writes console lines in which each "{_}" placeholder is filled, in order, by the next parameter.
 * Strings are painted DarkCyan, and any other value or a missing parameter is painted Magenta.
 * WriteHeader runs the same routine in white.
 */
using System.Text.RegularExpressions;

using System;

namespace BELLAREN.Infrastructure.Logging;

/// <summary>
/// 以彩色参数输出日志到控制台。
/// </summary>
public static class LogConsole
{
    /// <summary>
    /// 以白色输出标题。
    /// </summary>
    /// <param name="text"></param>
    /// <param name="parameters"></param>
    public static void WriteHeader(string text, params object[] parameters)
    {
        // Saving and restoring the colour around WriteLine keeps the header's white from leaking
        // into later output. Inside WriteLine each parameter restores to white, not to the
        // caller's colour.
        var prev = Console.ForegroundColor;
        Console.ForegroundColor = ConsoleColor.White;
        WriteLine(text, parameters);
        Console.ForegroundColor = prev;
    }

    /// <summary>
    /// Writes the specified text and specified parameters
    /// to the console. In fact it only formats the text and parameters
    /// more so that they look more distinctive.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="parameters">The parameters.</param>

    public static void WriteLine(string text, params object[] parameters)
    {
        // Null, empty or whitespace text writes nothing, not even a newline.
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        // Example: "Loaded {_} of {_}" with ("a", 3) writes "Loaded {", then "a" in DarkCyan, then
        // "} of {", then 3 in Magenta, then "}" and a newline. The pattern matches only the
        // underscore, so the braces stay in the output.
        var regex = new Regex(PARAM_REGEX_PATTERN);
        var matches = regex.Matches(text);
        int start = 0;
        int paraIndex = 0;
        var prev = Console.ForegroundColor;

        foreach (Match match in matches)
        {
            Console.Write(text.Substring(start, match.Index - start));
            object para = ParameterAt(parameters, paraIndex);

            // A null or missing parameter prints a magenta "_" so the slot stays visible.
            if (para == null)
            {
                Console.ForegroundColor = ConsoleColor.Magenta;
                Console.Write("_");
                Console.ForegroundColor = prev;
            }
            else if (para is string)
            {
                Console.ForegroundColor = ConsoleColor.DarkCyan;
                Console.Write(para);
                Console.ForegroundColor = prev;
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Magenta;
                Console.Write(para);
                Console.ForegroundColor = prev;
            }

            start = match.Index + match.Length;
            paraIndex++;
        }

        // Text after the last placeholder ends the line. When the text ends on a match, an empty
        // WriteLine still closes it.
        if (start < text.Length)
        {
            Console.WriteLine(text.Substring(start, text.Length - start));
        }
        else
        {
            Console.WriteLine();
        }
    }

    private static object ParameterAt(object[] parameters, int paraIndex)
    {
        // Placeholders beyond the supplied parameters get null here, which sends them to the "_"
        // branch.
        if (parameters.Length <= paraIndex)
        {
            return null;
        }

        return parameters[paraIndex];
    }

    private static string PARAM_REGEX_PATTERN = @"(?<=\{)((_))(?=\})";
}
