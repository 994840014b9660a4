/*
 * Loads four tables of numeric constants (int, long, float, double) from an embedded assembly
 * resource and serves them by index. Separately, it turns encrypted byte messages into typed
 * arrays. Both paths pass their bytes through AesStreamDecryptor.DecryptStream and then read the
 * result with a BinaryReader. The resource name is rebuilt at run time by GetResourceName, which
 * DataTables reaches through a stored delegate. The first call to any Get method runs the
 * DataTables static constructor, which reads the whole resource once.
 */
using System;
using System.IO;
using System.Reflection;

internal class EmbeddedData
{
    /// <summary>
    /// A table whose stored count was zero or negative is left null, so reading from it throws
    /// NullReferenceException. An index past the end throws IndexOutOfRangeException.
    /// </summary>
    public static int GetInt(int index) => DataTables.Instance.IntValues[index];
    public static long GetLong(int index) => DataTables.Instance.LongValues[index];
    public static float GetFloat(int index) => DataTables.Instance.FloatValues[index];
    public static double GetDouble(int index) => DataTables.Instance.DoubleValues[index];

    public static Array Deserialize(byte[] message)
    {
        // The decrypted stream is disposed as soon as ReadArray returns.
        using(MemoryStream stream = AesStreamDecryptor.DecryptStream(new MemoryStream(message)))
            return DataTables.ReadArray(stream);
    }

    public static string GetResourceName()
    {
        char[] chars = "ÔÏÔÞÙ".ToCharArray();
        // Each char is XORed with 149 on its own, so walking backward gives the same result as
        // walking forward.
        for(int i = chars.Length - 1; i >= 0; i--)
            chars[i] = (char)(chars[i] ^ 149);
        return new string(chars);
    }

    private sealed class DataTables
    {
        private static readonly ResourceNameProvider resourceNameProvider;

        public static readonly DataTables Instance;
        internal int[] IntValues;
        internal long[] LongValues;
        internal float[] FloatValues;
        internal double[] DoubleValues;

        static DataTables()
        {
            // This must run before Instance is built, because the instance constructor calls the
            // delegate to find the resource.
            resourceNameProvider = GetResourceName;
            Instance = new DataTables();
        }

        private DataTables()
        {
            MemoryStream d = AesStreamDecryptor.DecryptStream(typeof(DataTables).GetTypeInfo().Assembly.GetManifestResourceStream(resourceNameProvider()));
            Load(d);
        }

        private void Load(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            int rowcount32;
            // Each count is stored XORed with its own key. A count at or below zero leaves the
            // array null, and the loop body never runs.
            rowcount32 = reader.ReadInt32() ^ 1832298009;
            if(rowcount32 > 0)
                IntValues = new int[rowcount32];
            // The post-decrement fills the array from the last index down. For example, a count of
            // 3 writes indices 2, 1, 0 in that order.
            for(; (rowcount32--) > 0;)
                IntValues[rowcount32] = reader.ReadInt32() ^ 727200283;
            rowcount32 = reader.ReadInt32() ^ 1956026832;
            if(rowcount32 > 0)
                LongValues = new long[rowcount32];
            for(; (rowcount32--) > 0;)
                LongValues[rowcount32] = reader.ReadInt64() ^ 1102544054;
            rowcount32 = reader.ReadInt32() ^ 562243287;
            if(rowcount32 > 0)
                FloatValues = new float[rowcount32];
            // Floats and doubles are read exactly as stored, with no XOR.
            for(; (rowcount32--) > 0;)
                FloatValues[rowcount32] = reader.ReadSingle();
            rowcount32 = reader.ReadInt32() ^ 1679583160;
            if(rowcount32 > 0)
                DoubleValues = new double[rowcount32];
            for(; (rowcount32--) > 0;)
                DoubleValues[rowcount32] = reader.ReadDouble();
        }

        internal static Array ReadArray(MemoryStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            string typeName = reader.ReadString();
            // The layout is a length-prefixed type name, then a masked element count, then a kind
            // byte that selects how the elements are read.
            int count = reader.ReadInt32() ^ 1604153128;
            byte kind = reader.ReadByte();
            // The type is resolved, and must exist, even for kinds 1 and 2, which return byte or
            // char arrays without using it.
            Type elementType = Type.GetType(typeName, true);
            if(kind == 1)
            {
                byte[] bytes = new byte[count];
                reader.Read(bytes, 0, count);
                return bytes;
            }
            if(kind == 2)
                return reader.ReadChars(count);
            // For kinds 3 to 13, the array takes the named element type. SetValue throws if the
            // boxed value does not fit that type.
            Array values = Array.CreateInstance(elementType, count);
            ReadValues(kind, values, count, reader);
            return values;
        }

        private static void ReadValues(byte kind, Array values, int count, BinaryReader reader)
        {
            for(int index = 0; index < count; index++)
            {
                object value;
                switch(kind)
                {
                    case 3:
                        value = reader.ReadBoolean();
                        break;
                    case 4:
                        value = reader.ReadDouble();
                        break;
                    case 5:
                        value = reader.ReadInt16();
                        break;
                    case 6:
                        value = reader.ReadInt32();
                        break;
                    case 7:
                        value = reader.ReadInt64();
                        break;
                    case 8:
                        value = reader.ReadSByte();
                        break;
                    case 9:
                        value = reader.ReadSingle();
                        break;
                    case 10:
                        value = reader.ReadUInt16();
                        break;
                    case 11:
                        value = reader.ReadUInt32();
                        break;
                    case 12:
                        value = reader.ReadUInt64();
                        break;
                    case 13:
                        value = reader.ReadDecimal();
                        break;
                    default:
                        // Any kind outside 3 to 13 fails here on the first element. With a count
                        // of zero, the empty array is returned instead.
                        throw new InvalidOperationException();
                }
                values.SetValue(value, index);
            }
        }
    }
    /// <summary>
    /// Lets DataTables call GetResourceName through a stored reference.
    /// </summary>
    private delegate string ResourceNameProvider();
}
