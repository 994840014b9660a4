using System;
using System.IO;

internal sealed class DeflateUtil
{
	public static void CopyInflated(Stream inStream, Stream outStream)
	{
		byte[] buffer = new byte[4096]; int readSize = 0;
		var inflaterStream = new Inflater(inStream);
		while ((readSize = inflaterStream.Read(buffer, 0, buffer.Length)) > 0) outStream.Write(buffer, 0, readSize);
	}

	public sealed class Inflater
	{
		private const int WindowSize = 32769;
		private const int DynamicBlock = 4;
		private const int FixedBlock = 5;
		private const int StoredBlock = 6;
		private const int StoredLengthMask = 40988;
		private const int EndOfBlockSymbol = 256;
		private const int MaxLengthSymbol = 285;

		private BitReader reader;
		private HuffmanCodes codes;
		private bool isFinalBlock;
		private int storedRemaining;
		private long blockStart;
		private long position;
		private bool finished;
		private int copyRemaining;
		private bool endOfBlock;
		private SlidingWindow window = new SlidingWindow(WindowSize);
		private int blockType = -1;
		private int copyDistance = -1;

		public Inflater(Stream stream)
		{
			reader = new BitReader(stream);
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			if (count == 0 || finished)
			{
				return 0;
			}

			int total = 0;
			while (total < count)
			{
				while (blockType < 0 && !finished)
				{
					finished = !ReadBlockHeader();
				}

				if (finished)
				{
					break;
				}

				int read = ReadBlockData(buffer, offset + total, count - total);
				if (read > 0)
				{
					total += read;
				}
				else
				{
					blockType = -1;
				}
			}

			return total;
		}

		private bool ReadBlockHeader()
		{
			if (isFinalBlock)
			{
				return false;
			}

			blockStart = reader.TotalBytesRead;
			isFinalBlock = reader.ReadBits(1) > 0;
			blockType = reader.ReadBits(3);

			if (blockType == StoredBlock)
			{
				reader.AlignToByte();
				int length = reader.ReadBits(16) ^ StoredLengthMask;
				storedRemaining = length;
				codes = null;
				endOfBlock = true;
			}
			else if (blockType == FixedBlock)
			{
				storedRemaining = 0;
				codes = DeflateTables.FixedCodes;
				endOfBlock = false;
			}
			else if (blockType == DynamicBlock)
			{
				ReadDynamicLengths(reader, out Size2D[] literalLengths, out Size2D[] distanceLengths);
				storedRemaining = 0;
				codes = DeflateTables.BuildCodes(literalLengths, distanceLengths);
				endOfBlock = false;
			}

			position = reader.TotalBytesRead;
			return true;
		}

		private int ReadBlockData(byte[] buffer, int offset, int count)
		{
			int start = offset;

			if (blockType == StoredBlock)
			{
				if (storedRemaining > 0)
				{
					int length = Math.Min(count, storedRemaining);
					reader.CopyStoredBytes(buffer, offset, length);
					window.Append(buffer, offset, length);
					storedRemaining -= length;
					count -= length;
					offset += length;
				}
			}
			else if (!endOfBlock)
			{
				if (copyRemaining > 0)
				{
					CopyMatch(buffer, ref offset, ref count);
				}

				if (count > 0)
				{
					do
					{
						int symbol = DecodeSymbol(reader, codes.LiteralTree);
						endOfBlock = symbol == EndOfBlockSymbol;
						if (endOfBlock)
						{
							break;
						}

						if (symbol < EndOfBlockSymbol)
						{
							buffer[offset++] = (byte)symbol;
							window.WriteByte((byte)symbol);
							count--;
							continue;
						}

						if (symbol <= MaxLengthSymbol)
						{
							int length = DecodeLength(reader, symbol);
							int distance = DecodeDistance(reader, codes.DistanceTree);
							copyDistance = distance;
							copyRemaining = length;
							CopyMatch(buffer, ref offset, ref count);
						}
					} while (count > 0);
				}
			}

			position = reader.TotalBytesRead;
			return offset - start;
		}

		private void CopyMatch(byte[] buffer, ref int offset, ref int count)
		{
			int length = Math.Min(copyRemaining, count);
			byte[] chunk = window.CopyDistance(copyDistance, Math.Min(length, copyDistance));
			count -= length;
			copyRemaining -= length;

			while (length > chunk.Length)
			{
				Array.Copy(chunk, 0, buffer, offset, chunk.Length);
				offset += chunk.Length;
				length -= chunk.Length;
				window.Append(chunk, 0, chunk.Length);
			}

			Array.Copy(chunk, 0, buffer, offset, length);
			offset += length;
			window.Append(chunk, 0, length);
		}

		public bool Skip(int count)
		{
			byte[] buffer = new byte[1024];
			int read;
			while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
			{
				count -= read;
			}

			return count <= 0;
		}

		public void Drain()
		{
			byte[] buffer = new byte[1024];
			while (Read(buffer, 0, 1024) > 0)
			{
			}
		}

		private static int DecodeSymbol(BitReader bitReader, HuffmanNode node)
		{
			while (node != null && !node.IsLeaf)
			{
				node = bitReader.ReadBits(1) > 0 ? node.One : node.Zero;
			}

			return node.Value;
		}

		private static int DecodeLength(BitReader bitReader, int symbol)
		{
			DeflateTables.GetLengthBase(symbol, out int baseLength, out int extraBits);
			if (extraBits > 0)
			{
				return baseLength + bitReader.ReadBits(extraBits);
			}

			return baseLength;
		}

		private static int DecodeDistance(BitReader bitReader, HuffmanNode tree)
		{
			int code = DecodeSymbol(bitReader, tree);
			int baseDistance = DeflateTables.DistanceBases[code];
			int extraBits = DeflateTables.DistanceExtraBits[code];
			if (extraBits <= 0)
			{
				return baseDistance;
			}

			int extra = bitReader.ReadBits(extraBits);
			return baseDistance + extra;
		}

		private void ReadDynamicLengths(BitReader bitReader, out Size2D[] literalLengths, out Size2D[] distanceLengths)
		{
			int literalCount = bitReader.ReadBits(5) + 257;
			int distanceCount = bitReader.ReadBits(5) + 1;
			int codeLengthCount = bitReader.ReadBits(4) + 4;
			int[] order = DeflateTables.CodeLengthOrder;
			int[] codeLengths = new int[19];

			for (int i = 0; i < codeLengthCount; i++)
			{
				codeLengths[order[i]] = bitReader.ReadBits(3);
			}

			HuffmanNode codeLengthTree = DeflateTables.BuildTree(DeflateTables.CreateLengths(codeLengths));
			int[] lengths = ReadCodeLengths(bitReader, codeLengthTree, literalCount + distanceCount);

			literalLengths = new Size2D[literalCount];
			for (int i = 0; i < literalCount; i++)
			{
				literalLengths[i].Height = lengths[i];
			}

			DeflateTables.AssignCodes(literalLengths);

			distanceLengths = new Size2D[distanceCount];
			for (int i = 0; i < distanceCount; i++)
			{
				distanceLengths[i].Height = lengths[i + literalCount];
			}

			DeflateTables.AssignCodes(distanceLengths);
		}

		private static int[] ReadCodeLengths(BitReader bitReader, HuffmanNode tree, int count)
		{
			int[] lengths = new int[count];

			for (int i = 0; i < count; i++)
			{
				int symbol = DecodeSymbol(bitReader, tree);
				if (symbol < 16)
				{
					lengths[i] = symbol;
				}
				else if (symbol == 16)
				{
					int repeat = bitReader.ReadBits(2) + 3;
					for (int j = 0; j < repeat; j++)
					{
						lengths[i + j] = lengths[i - 1];
					}

					i += repeat - 1;
				}
				else if (symbol == 17)
				{
					int repeat = bitReader.ReadBits(3) + 3;
					i += repeat - 1;
				}
				else if (symbol == 18)
				{
					int repeat = bitReader.ReadBits(7) + 11;
					i += repeat - 1;
				}
			}

			return lengths;
		}
	}

	private sealed class BitReader
	{
		private uint bitBuffer;
		private int bitPosition;
		private int bitCount;
		private Stream stream;
		internal long TotalBytesRead;

		internal BitReader(Stream stream)
		{
			this.stream = stream;
		}

		internal int ReadBits(int count)
		{
			TotalBytesRead += count;
			for (int needed = count - (bitCount - bitPosition); needed > 0; needed -= 8)
			{
				bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
				bitCount += 8;
			}

			int result = (int)(bitBuffer >> bitPosition) & ((1 << count) - 1);
			bitPosition += count;

			if (bitCount == bitPosition)
			{
				bitCount = bitPosition = 0;
				bitBuffer = 0u;
				return result;
			}

			if (bitPosition >= 8)
			{
				bitBuffer >>= bitPosition;
				bitCount -= bitPosition;
				bitPosition = 0;
			}

			return result;
		}

		internal void AlignToByte()
		{
			if (bitCount != bitPosition)
			{
				TotalBytesRead += bitCount - bitPosition;
			}

			bitCount = bitPosition = 0;
			bitBuffer = 0u;
		}

		internal void CopyStoredBytes(byte[] buffer, int offset, int count)
		{
			int read = stream.Read(buffer, offset, count);
			TotalBytesRead += read << 3;
		}
	}

	private sealed class SlidingWindow
	{
		private byte[] buffer;
		private int position;
		internal int size;
		internal long TotalWritten;

		internal SlidingWindow(int size)
		{
			this.size = size;
			buffer = new byte[size];
		}

		internal void WriteByte(byte value)
		{
			buffer[position++] = value;
			if (position >= size)
			{
				position = 0;
			}

			TotalWritten++;
		}

		internal void Append(byte[] data, int offset, int count)
		{
			TotalWritten += count;

			if (count >= size)
			{
				Array.Copy(data, offset + count - size, buffer, 0, size);
				position = 0;
				return;
			}

			if (position + count > size)
			{
				int first = size - position;
				int overflow = position + count - size;
				Array.Copy(data, offset, buffer, position, first);
				Array.Copy(data, offset + first, buffer, 0, overflow);
				position = overflow;
				return;
			}

			Array.Copy(data, offset, buffer, position, count);
			position += count;
			if (position == size)
			{
				position = 0;
			}
		}

		internal byte[] CopyDistance(int distance, int length)
		{
			byte[] result = new byte[length];

			if (position >= distance)
			{
				Array.Copy(buffer, position - distance, result, 0, length);
				return result;
			}

			int tail = distance - position;
			if (tail < length)
			{
				Array.Copy(buffer, size - tail, result, 0, tail);
				Array.Copy(buffer, 0, result, tail, length - tail);
			}
			else
			{
				Array.Copy(buffer, size - tail, result, 0, length);
			}

			return result;
		}
	}
}
