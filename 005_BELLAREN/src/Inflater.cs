/*
 * Inflates a bit-packed stream of Huffman-coded and raw blocks into an output stream.
 * DecompressStream pulls 4096-byte chunks from a Decompressor, whose Read decodes block headers
 * and bodies on demand until the block flagged as last is used up. BitReader hands out bits least
 * significant first. OutputWindow keeps a circular history of emitted bytes for back-references to
 * copy from. Decompressor keeps the open block, its tables and any unfinished copy between calls,
 * so one back-reference can span several Read calls.
 */
using System;
using System.IO;

internal sealed class Inflater
{
    /// <summary>
    /// Stops at the first zero-byte read, which comes only once decoding has finished; output is
    /// left at its end, not rewound.
    /// </summary>
    public static void DecompressStream(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        var decompressor = new Decompressor(input);
        while (true)
        {
            int bytesRead = decompressor.Read(buffer, 0, buffer.Length);
            if (bytesRead <= 0)
                break;
            output.Write(buffer, 0, bytesRead);
        }
    }

    public sealed class Decompressor
    {
        private BitReader reader;
        private HuffmanTables tables;
        private bool isLastBlock;
        /// <summary>
        /// Bytes still to be copied from the open raw block.
        /// </summary>
        private int storedRemaining;
        private bool finished;
        /// <summary>
        /// Back-reference bytes still owed when the caller's buffer filled mid-copy; distance keeps
        /// the offset they copy from.
        /// </summary>
        private int pendingLength;
        /// <summary>
        /// Set when the end symbol is decoded, and set at once for raw blocks so the Huffman branch
        /// of ReadBlock skips them.
        /// </summary>
        private bool blockEnded;
        private OutputWindow window = new OutputWindow(32769);
        /// <summary>
        /// -1 means no block is open, so a header must be read before any data.
        /// </summary>
        private int blockType = -1;
        private int distance = -1;

        public Decompressor(Stream input)
        {
            reader = new BitReader(input);
        }

        /// <summary>
        /// Fills buffer from as many blocks as needed and returns less than count only after
        /// decoding has finished. A zero from ReadBlock means the open block is used up, so
        /// blockType returns to -1 and the next pass reads a header. For example, with count 100
        /// and 30 bytes left in a block, passes yield 30, then 0, then up to 70 from the next
        /// block.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || finished)
                return 0;

            int total = 0;
            while (total < count)
            {
                // ReadBlockHeader returns false once the last-block flag has been seen, which ends
                // decoding for good.
                while (blockType < 0 && !finished)
                    finished = !ReadBlockHeader();
                if (finished)
                    break;

                int bytesRead = ReadBlock(buffer, offset + total, count - total);
                if (bytesRead > 0)
                    total += bytesRead;
                else
                    blockType = -1;
            }
            return total;
        }

        /// <summary>
        /// Reads a 1-bit last-block flag and a 3-bit block type, then sets up the state for that
        /// type.
        /// </summary>
        private bool ReadBlockHeader()
        {
            if (isLastBlock)
                return false;

            isLastBlock = reader.ReadBits(1) > 0;
            blockType = reader.ReadBits(3);
            if (blockType == 3)
            {
                // A raw block's length starts on a byte boundary. After the 16-bit read that
                // follows, the bit buffer is empty, so ReadBytes can take the raw bytes straight
                // from the stream.
                reader.AlignToByte();
                storedRemaining = reader.ReadBits(16) ^ 0xA4C0;
                tables = null;
                blockEnded = true;
            }
            else if (blockType == 6)
            {
                storedRemaining = 0;
                tables = InflateTables.FixedTables;
                blockEnded = false;
            }
            else if (blockType == 4)
            {
                // This block's tables are read from the stream ahead of its data.
                ReadDynamicTables(reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes);
                storedRemaining = 0;
                tables = InflateTables.CreateTables(literalCodes, distanceCodes);
                blockEnded = false;
            }
            return true;
        }

        /// <summary>
        /// Writes decoded bytes at offset and returns how many; 0 tells Read that the open block
        /// has nothing more.
        /// </summary>
        private int ReadBlock(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (blockType == 3)
            {
                if (storedRemaining > 0)
                {
                    int length = Math.Min(count, storedRemaining);
                    reader.ReadBytes(buffer, offset, length);
                    // Raw bytes also go into the window so later back-references can reach them.
                    window.AppendBytes(buffer, offset, length);
                    storedRemaining -= length;
                    offset += length;
                }
            }
            else if (!blockEnded)
            {
                // A copy cut short by the previous call is finished before new symbols are
                // decoded.
                if (pendingLength > 0)
                    CopyPending(buffer, ref offset, ref count);

                while (count > 0)
                {
                    int symbol = ReadSymbol(reader, tables.LiteralTree);
                    // Symbol 256 ends the block; Read then gets the bytes produced so far.
                    blockEnded = symbol == 256;
                    if (blockEnded)
                        break;

                    if (symbol < 256)
                    {
                        buffer[offset++] = (byte)symbol;
                        window.WriteByte((byte)symbol);
                        count--;
                        continue;
                    }

                    if (symbol <= 285)
                    {
                        // Symbols 257 to 285 give a copy length and are always followed by a
                        // distance code.
                        int length = DecodeLength(reader, symbol);
                        distance = DecodeDistance(reader, tables.DistanceTree);
                        // The distance must lie in 1..windowSize and must not reach before the
                        // first byte ever emitted; after 10 bytes, a distance of 11 is rejected.
                        if (distance <= 0 || distance > window.windowSize || distance > window.bytesWritten)
                            throw new InvalidDataException("Invalid back-reference distance in compressed data.");
                        // Stored before copying so that, if count runs out, the next call copies
                        // the rest.
                        pendingLength = length;
                        CopyPending(buffer, ref offset, ref count);
                    }
                }
            }
            return offset - start;
        }

        /// <summary>
        /// Copies min(pendingLength, count) bytes from distance back. Only min(length, distance)
        /// bytes are fetched, because a copy longer than its distance overlaps its own output and
        /// repeats with that period. For example, distance 2 and length 5 fetch "ab" and emit ab,
        /// ab, a. Each repetition is appended to the window so the window stays in step with the
        /// output.
        /// </summary>
        private void CopyPending(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(pendingLength, count);
            byte[] recent = window.CopyRecentBytes(distance, Math.Min(length, distance));
            count -= length;
            pendingLength -= length;
            while (length > recent.Length)
            {
                Array.Copy(recent, 0, buffer, offset, recent.Length);
                offset += recent.Length;
                length -= recent.Length;
                window.AppendBytes(recent, 0, recent.Length);
            }
            Array.Copy(recent, 0, buffer, offset, length);
            offset += length;
            window.AppendBytes(recent, 0, length);
        }

        /// <summary>
        /// Decodes and discards up to count bytes in 1024-byte chunks; returns true if all were
        /// skipped, false if the data ended first.
        /// </summary>
        public bool SkipBytes(int count)
        {
            byte[] buffer = new byte[1024];
            int bytesRead;
            while (count > 0 && (bytesRead = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= bytesRead;
            }
            return count <= 0;
        }

        /// <summary>
        /// Decodes and discards everything up to the end of the last block.
        /// </summary>
        public void Drain()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks the tree one bit per level, 1 to One and 0 to Zero, until it reaches a leaf; a
        /// missing child means the bits match no code.
        /// </summary>
        private static int ReadSymbol(BitReader bitReader, HuffmanNode node)
        {
            while (node != null && !node.IsLeaf)
                node = bitReader.ReadBits(1) > 0 ? node.One : node.Zero;
            if (node == null)
                throw new InvalidDataException("Invalid Huffman code in compressed data.");
            return node.Value;
        }

        /// <summary>
        /// The length is the symbol's base plus the given number of extra bits, read as an unsigned
        /// value.
        /// </summary>
        private static int DecodeLength(BitReader bitReader, int symbol)
        {
            InflateTables.GetLengthBase(symbol, out int baseLength, out int extraBits);
            if (extraBits > 0)
                return baseLength + bitReader.ReadBits(extraBits);
            return baseLength;
        }

        /// <summary>
        /// Uses the same scheme as DecodeLength, with the distance symbol indexing DistanceBase and
        /// DistanceExtraBits.
        /// </summary>
        private static int DecodeDistance(BitReader bitReader, HuffmanNode tree)
        {
            int symbol = ReadSymbol(bitReader, tree);
            int baseDistance = InflateTables.DistanceBase[symbol];
            int extraBits = InflateTables.DistanceExtraBits[symbol];
            if (extraBits <= 0)
                return baseDistance;
            int extra = bitReader.ReadBits(extraBits);
            return baseDistance + extra;
        }

        /// <summary>
        /// The header gives 5 bits plus 257 literal codes (a value of 29 gives 286), 5 bits plus 1
        /// distance codes, and 4 bits plus 4 code-length lengths. Those 3-bit lengths fill a
        /// 19-entry array in CodeLengthOrder, with unread entries left at 0, and build the tree
        /// that decodes the real lengths. Literal and distance lengths are read as one sequence, so
        /// a repeat may cross between them, before the sequence is split.
        /// </summary>
        private void ReadDynamicTables(BitReader bitReader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
        {
            int literalCount = bitReader.ReadBits(5) + 257;
            int distanceCount = bitReader.ReadBits(5) + 1;
            int codeLengthCount = bitReader.ReadBits(4) + 4;
            int[] order = InflateTables.CodeLengthOrder;
            int[] codeLengthLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengthLengths[order[i]] = bitReader.ReadBits(3);
            }

            HuffmanNode codeLengthTree = InflateTables.BuildTree(InflateTables.CreateCodes(codeLengthLengths));
            int[] codeLengths = ReadCodeLengths(bitReader, codeLengthTree, literalCount + distanceCount);

            literalCodes = new HuffmanCode[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                literalCodes[i].CodeLength = codeLengths[i];
            }
            InflateTables.AssignCodes(literalCodes);

            distanceCodes = new HuffmanCode[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distanceCodes[i].CodeLength = codeLengths[i + literalCount];
            }
            InflateTables.AssignCodes(distanceCodes);
        }

        /// <summary>
        /// Symbols 0 to 15 are a length. 16 repeats the previous length 3 to 6 times and is
        /// rejected first. 17 and 18 skip 3 to 10 and 11 to 138 entries, which stay 0 from the
        /// array's initialisation. Adding repeat - 1 plus the loop increment advances by repeat;
        /// for example, 18 with extra value 5 covers 16 entries.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader bitReader, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            for (int i = 0; i < count; i++)
            {
                int symbol = ReadSymbol(bitReader, tree);
                if (symbol < 16)
                {
                    lengths[i] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = bitReader.ReadBits(2) + 3;
                    if (i == 0 || i + repeat > count)
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    for (int j = 0; j < repeat; j++)
                    {
                        lengths[i + j] = lengths[i - 1];
                    }
                    i += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int repeat = bitReader.ReadBits(3) + 3;
                    if (i + repeat > count)
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    i += repeat - 1;
                }
                else if (symbol == 18)
                {
                    int repeat = bitReader.ReadBits(7) + 11;
                    if (i + repeat > count)
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    i += repeat - 1;
                }
            }
            return lengths;
        }
    }

    /// <summary>
    /// Serves bits least significant first from whole bytes loaded into bitBuffer; bitCount is the
    /// number of bits loaded and bitPosition the number used. TotalBitCount sums bits read, skipped
    /// by AlignToByte, or taken by ReadBytes.
    /// </summary>
    private sealed class BitReader
    {
        private uint bitBuffer;
        private int bitPosition;
        private int bitCount;
        private Stream stream;
        internal long TotalBitCount;

        internal BitReader(Stream stream)
        {
            this.stream = stream;
        }

        internal int ReadBits(int count)
        {
            TotalBitCount += count;
            // Loads bytes until enough unread bits exist. For example, bitCount 8, bitPosition 6
            // and count 5 need one more byte, making bitCount 16. Because bitPosition stays below
            // 8 between calls, a 16-bit read loads at most 31 bits, which fits the 32-bit buffer.
            for (int needed = count - (bitCount - bitPosition); needed > 0; needed -= 8)
            {
                // ReadByte returns -1 at end of stream, and the checked cast turns that into an
                // OverflowException.
                bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
            }

            int result = (int)(bitBuffer >> bitPosition) & ((1 << count) - 1);
            bitPosition += count;
            // When every loaded bit has been used, the buffer is cleared so the next read starts
            // at a fresh byte.
            if (bitCount == bitPosition)
            {
                bitCount = bitPosition = 0;
                bitBuffer = 0u;
                return result;
            }
            // Otherwise, consumed bits are shifted out once 8 or more are used, keeping
            // bitPosition below 8.
            if (bitPosition >= 8)
            {
                bitBuffer >>= bitPosition;
                bitCount -= bitPosition;
                bitPosition = 0;
            }
            return result;
        }

        /// <summary>
        /// Fewer than 8 bits remain unread after any read, so this drops the rest of the current
        /// byte.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitCount != bitPosition)
                TotalBitCount += bitCount - bitPosition;
            bitCount = bitPosition = 0;
            bitBuffer = 0u;
        }

        internal void ReadBytes(byte[] buffer, int offset, int count)
        {
            // A single Read may return fewer bytes than asked, so keep reading until count bytes
            // arrive.
            while (count > 0)
            {
                int bytesRead = stream.Read(buffer, offset, count);
                if (bytesRead <= 0)
                    throw new EndOfStreamException("Compressed data ended inside a stored block.");
                // TotalBitCount is kept in bits, so each byte adds 8.
                TotalBitCount += (long)bytesRead << 3;
                offset += bytesRead;
                count -= bytesRead;
            }
        }
    }

    /// <summary>
    /// Circular history of the last windowSize output bytes; position is the next slot to write,
    /// just past the newest byte. bytesWritten counts every byte ever written and is not capped, so
    /// ReadBlock can reject distances reaching before the start.
    /// </summary>
    private sealed class OutputWindow
    {
        private byte[] buffer;
        private int position;
        internal int windowSize;
        internal long bytesWritten;

        internal OutputWindow(int size)
        {
            windowSize = size;
            buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            // Wraps to 0 so the buffer is reused from its start.
            buffer[position++] = value;
            if (position >= windowSize)
                position = 0;
            bytesWritten++;
        }

        /// <summary>
        /// Writes a chunk with one copy, or two when it wraps. For example, with window 10,
        /// position 8 and count 5, 2 bytes go to slots 8-9 and 3 to slots 0-2, and position becomes
        /// 3.
        /// </summary>
        internal void AppendBytes(byte[] data, int offset, int count)
        {
            bytesWritten += count;
            // A chunk at least as large as the window keeps only its last windowSize bytes.
            if (count >= windowSize)
            {
                Array.Copy(data, offset + count - windowSize, buffer, 0, windowSize);
                // The buffer now holds the chunk's tail in order, so slot 0 is the oldest byte and
                // the next to be overwritten.
                position = 0;
                return;
            }

            if (position + count > windowSize)
            {
                int firstPart = windowSize - position;
                int secondPart = position + count - windowSize;
                Array.Copy(data, offset, buffer, position, firstPart);
                Array.Copy(data, offset + firstPart, buffer, 0, secondPart);
                position = secondPart;
                return;
            }

            Array.Copy(data, offset, buffer, position, count);
            position += count;
            if (position == windowSize)
                position = 0;
        }

        /// <summary>
        /// Returns count bytes starting distance bytes before position; callers keep count at most
        /// distance. When the start has wrapped, the first bytes come from the buffer's end. For
        /// example, window 10, position 3, distance 5 and count 4 take slots 8-9, then 0-1.
        /// </summary>
        internal byte[] CopyRecentBytes(int distance, int count)
        {
            byte[] result = new byte[count];
            if (position >= distance)
            {
                Array.Copy(buffer, position - distance, result, 0, count);
                return result;
            }

            int wrapped = distance - position;
            if (wrapped < count)
            {
                Array.Copy(buffer, windowSize - wrapped, result, 0, wrapped);
                Array.Copy(buffer, 0, result, wrapped, count - wrapped);
            }
            else
            {
                Array.Copy(buffer, windowSize - wrapped, result, 0, count);
            }
            return result;
        }
    }
}
