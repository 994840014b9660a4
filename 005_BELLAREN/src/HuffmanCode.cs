/// <summary>
/// Holds a Huffman bit pattern and its length in bits; ReadDynamicTables sets CodeLength before
/// InflateTables.AssignCodes fills in Code.
/// </summary>
internal struct HuffmanCode
{
    public int Code;
    public int CodeLength;
}
