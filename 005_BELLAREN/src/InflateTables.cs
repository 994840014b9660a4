/// <summary>
/// Literal/length and distance trees of one deflate block.
/// </summary>
internal sealed class HuffmanTables
{
    public HuffmanNode LiteralTree;
    public HuffmanNode DistanceTree;
}

/// <summary>
/// Deflate tables for Inflater, over HuffmanCode entries, taken from DeflateTables (which refuses:
/// the hidden-string decoder is not written).
/// </summary>
internal static class InflateTables
{
    public static int[] CodeLengthOrder => DeflateTables.CodeLengthOrder;
    public static int[] DistanceBase => DeflateTables.DistanceBases;
    public static int[] DistanceExtraBits => DeflateTables.DistanceExtraBits;

    public static HuffmanTables FixedTables => new HuffmanTables
    {
        LiteralTree = DeflateTables.FixedCodes.LiteralTree,
        DistanceTree = DeflateTables.FixedCodes.DistanceTree
    };

    public static void GetLengthBase(int symbol, out int baseLength, out int extraBits) =>
        DeflateTables.GetLengthBase(symbol, out baseLength, out extraBits);

    public static HuffmanCode[] CreateCodes(int[] codeLengths)
    {
        var codes = new HuffmanCode[codeLengths.Length];
        for (int i = 0; i < codeLengths.Length; i++)
        {
            codes[i].CodeLength = codeLengths[i];
        }

        AssignCodes(codes);
        return codes;
    }

    public static void AssignCodes(HuffmanCode[] codes)
    {
        var lengths = ToLengths(codes);
        DeflateTables.AssignCodes(lengths);
        for (int i = 0; i < codes.Length; i++)
        {
            codes[i].Code = lengths[i].Width;
        }
    }

    public static HuffmanNode BuildTree(HuffmanCode[] codes) => DeflateTables.BuildTree(ToLengths(codes));

    public static HuffmanTables CreateTables(HuffmanCode[] literalCodes, HuffmanCode[] distanceCodes)
    {
        return new HuffmanTables
        {
            LiteralTree = BuildTree(literalCodes),
            DistanceTree = BuildTree(distanceCodes)
        };
    }

    private static Size2D[] ToLengths(HuffmanCode[] codes)
    {
        var lengths = new Size2D[codes.Length];
        for (int i = 0; i < codes.Length; i++)
        {
            lengths[i].Height = codes[i].CodeLength;
            lengths[i].Width = codes[i].Code;
        }

        return lengths;
    }
}
