using System;

/// <summary>
/// Literal/length and distance trees of one deflate block.
/// </summary>
internal sealed class HuffmanCodes
{
    public HuffmanNode LiteralTree;
    public HuffmanNode DistanceTree;
}

/// <summary>
/// The deflate tables of DeflateUtil and Inflater, which serve only the decoder of the framework's
/// hidden strings (AesStreamDecoder, AesStreamDecryptor). That decoder is not written here: the
/// members are declared for their callers and refuse, so nothing is decoded.
/// </summary>
internal static class DeflateTables
{
    public static int[] CodeLengthOrder => throw NotWritten();

    public static int[] DistanceBases => throw NotWritten();

    public static int[] DistanceExtraBits => throw NotWritten();

    public static HuffmanCodes FixedCodes => throw NotWritten();

    public static void GetLengthBase(int symbol, out int baseLength, out int extraBits) => throw NotWritten();

    public static Size2D[] CreateLengths(int[] codeLengths) => throw NotWritten();

    public static void AssignCodes(Size2D[] lengths) => throw NotWritten();

    public static HuffmanNode BuildTree(Size2D[] lengths) => throw NotWritten();

    public static HuffmanCodes BuildCodes(Size2D[] literalLengths, Size2D[] distanceLengths) => throw NotWritten();

    private static NotSupportedException NotWritten() =>
        new NotSupportedException("The hidden-string decoder is not part of this build.");
}
