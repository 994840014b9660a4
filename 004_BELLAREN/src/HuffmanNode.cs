/// <summary>
/// Node of a Huffman decoding tree: a leaf holds a symbol, an inner node has a child for bit 0 and
/// one for bit 1.
/// </summary>
internal sealed class HuffmanNode
{
    public HuffmanNode Zero;
    public HuffmanNode One;
    public int Value = -1;

    public bool IsLeaf => Zero == null && One == null;
}
