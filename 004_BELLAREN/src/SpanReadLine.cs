/*
 * Splits a character span into lines without allocating, and the struct can be used directly in
 * foreach. Each MoveNext cuts at the first separator, treating "\r\n" as one break. The text after
 * the last separator is yielded as a final line even when empty, so "a\r\nb\n" yields "a", "b" and
 * "", and an empty span yields one empty line.
 */
using System;

internal ref struct CommandTextReader
{
    private ReadOnlySpan<char> Buffer;
    private ReadOnlySpan<char> Line;
    private bool IsEnumerable;

    internal CommandTextReader(ReadOnlySpan<char> buffer)
    {
        Buffer = buffer;
        Line = default;
        IsEnumerable = true;
    }

    public ReadOnlySpan<char> Current => Line;

    public CommandTextReader GetEnumerator()
    {
        // Returns a copy, so enumerating does not advance the original reader.
        return this;
    }

    public bool MoveNext()
    {
        if (!IsEnumerable)
        {
            return false;
        }

        var buffer = Buffer;

        var index = buffer.IndexOfAny(LineSeparators.Separators);
        // The unsigned cast turns -1 (not found) into a huge value, sending that case to the else
        // branch.
        if ((uint)index < (uint)buffer.Length)
        {
            int stride = 1;
            // Only \r directly followed by \n is merged; "\n\r" counts as two breaks.
            if (buffer[index] == '\r' && (uint)(index + 1) < buffer.Length && buffer[index + 1] == '\n')
            {
                stride = 2;
            }

            Line = buffer.Slice(0, index);
            Buffer = buffer.Slice(index + stride);
        }
        else
        {
            Line = buffer;
            Buffer = default;
            IsEnumerable = false;
        }

        return true;
    }
}

internal static class LineSeparators
{
    /// <summary>
    /// Form feed, NEL and the Unicode line and paragraph separators also end a line.
    /// </summary>
    public static readonly char[] Separators = ['\r', '\f', '\u0085', '\u2028', '\u2029', '\n'];
}
