/// <summary>
/// Literal/length and distance trees of one deflate block.
/// </summary>
internal sealed class HuffmanCodes
{
    public HuffmanNode LiteralTree;
    public HuffmanNode DistanceTree;
}

/// <summary>
/// Deflate (RFC 1951) constants and canonical Huffman code building for DeflateUtil. In a Size2D
/// entry Height is the code length and Width the code.
/// </summary>
internal static class DeflateTables
{
    public static readonly int[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

    private static readonly int[] LengthBases = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258 };
    private static readonly int[] LengthExtraBits = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0 };

    public static readonly int[] DistanceBases = { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577 };
    public static readonly int[] DistanceExtraBits = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };

    public static readonly HuffmanCodes FixedCodes = CreateFixedCodes();

    /// <summary>
    /// Base length and extra bit count of a length symbol (257..285).
    /// </summary>
    public static void GetLengthBase(int symbol, out int baseLength, out int extraBits)
    {
        baseLength = LengthBases[symbol - 257];
        extraBits = LengthExtraBits[symbol - 257];
    }

    /// <summary>
    /// Entries for the given code lengths, with their canonical codes assigned.
    /// </summary>
    public static Size2D[] CreateLengths(int[] codeLengths)
    {
        var lengths = new Size2D[codeLengths.Length];
        for (int i = 0; i < codeLengths.Length; i++)
        {
            lengths[i].Height = codeLengths[i];
        }

        AssignCodes(lengths);
        return lengths;
    }

    /// <summary>
    /// Assigns canonical Huffman codes (RFC 1951, 3.2.2) from the code lengths.
    /// </summary>
    public static void AssignCodes(Size2D[] lengths)
    {
        int maxLength = 0;
        foreach (var entry in lengths)
        {
            if (entry.Height > maxLength) maxLength = entry.Height;
        }

        var lengthCount = new int[maxLength + 1];
        foreach (var entry in lengths)
        {
            if (entry.Height > 0) lengthCount[entry.Height]++;
        }

        var nextCode = new int[maxLength + 2];
        int code = 0;
        for (int bits = 1; bits <= maxLength; bits++)
        {
            code = (code + lengthCount[bits - 1]) << 1;
            nextCode[bits] = code;
        }

        for (int i = 0; i < lengths.Length; i++)
        {
            if (lengths[i].Height > 0)
            {
                lengths[i].Width = nextCode[lengths[i].Height]++;
            }
        }
    }

    /// <summary>
    /// Decoding tree for entries with assigned codes; the code is walked from its most significant
    /// bit, as deflate sends it.
    /// </summary>
    public static HuffmanNode BuildTree(Size2D[] lengths)
    {
        var root = new HuffmanNode();
        for (int symbol = 0; symbol < lengths.Length; symbol++)
        {
            int length = lengths[symbol].Height;
            if (length == 0) continue;

            var node = root;
            for (int bit = length - 1; bit >= 0; bit--)
            {
                if (((lengths[symbol].Width >> bit) & 1) == 1)
                    node = node.One ??= new HuffmanNode();
                else
                    node = node.Zero ??= new HuffmanNode();
            }

            node.Value = symbol;
        }

        return root;
    }

    public static HuffmanCodes BuildCodes(Size2D[] literalLengths, Size2D[] distanceLengths)
    {
        return new HuffmanCodes
        {
            LiteralTree = BuildTree(literalLengths),
            DistanceTree = BuildTree(distanceLengths)
        };
    }

    private static HuffmanCodes CreateFixedCodes()
    {
        var literal = new int[288];
        for (int i = 0; i < 288; i++)
        {
            literal[i] = i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8;
        }

        var distance = new int[30];
        for (int i = 0; i < 30; i++)
        {
            distance[i] = 5;
        }

        return BuildCodes(CreateLengths(literal), CreateLengths(distance));
    }
}
