/*
 * Turns a packed input stream into a MemoryStream positioned at 0. The input starts with an
 * encrypted flag, a compressed flag, a 16-bit header length, that many header bytes and a 4-byte
 * mask. The unmasked header supplies the AES IV and key. The rest of the input is then
 * AES-decrypted, inflated with Inflater, both (decryption first), or copied unchanged.
 */
using System.IO;
using System.Security.Cryptography;

internal class AesStreamDecryptor
{
    public static MemoryStream DecryptStream(Stream inputStream)
    {
        MemoryStream outputStream = null, tempStream;

        BinaryReader r = new BinaryReader(inputStream);

        Aes crypt = Aes.Create();

        bool IsEncrypted = r.ReadBoolean();
        bool IsCompressed = r.ReadBoolean();
        int hShift = r.ReadUInt16();
        byte[] h = new byte[hShift];
        r.Read(h, 0, hShift);
        byte[] header = new byte[4];
        r.Read(header, 0, 4);
        for (int i = 0; i < hShift; i++)
        {
            // Each header byte is XORed with mask byte i % 4; for example, h[6] uses header[2].
            h[i] ^= header[i % 4];
        }
        BinaryReader hr = new BinaryReader(new MemoryStream(h, false));
        // The header fields must be read in this order; the string uses BinaryReader's
        // length-prefixed form.
        string fileName = hr.ReadString();
        bool withPass = hr.ReadBoolean();
        int a = hr.ReadByte();
        byte[] cIV = new byte[a];
        hr.Read(cIV, 0, a);
        // The IV and key are assigned even when IsEncrypted is false, so their lengths must suit
        // Aes either way.
        crypt.IV = cIV;
        int b = hr.ReadByte();
        byte[] cKey = new byte[b];
        hr.Read(cKey, 0, b);
        crypt.Key = cKey;
        outputStream = new MemoryStream();
        if (IsEncrypted)
        {
            using (var crs = new CryptoStream(inputStream, crypt.CreateDecryptor(), CryptoStreamMode.Read))
                CopyStream(crs, outputStream);
            if (IsCompressed)
            {
                // The decryptor leaves outputStream at its end, so it is rewound before inflating.
                outputStream.Position = 0;

                tempStream = new MemoryStream();
                Inflater.DecompressStream(outputStream, tempStream);
                outputStream = tempStream;
            }
        }
        else
        {
            if (IsCompressed)
                Inflater.DecompressStream(inputStream, outputStream);
            else
                CopyStream(inputStream, outputStream);
        }
        outputStream.Position = 0;

        return outputStream;
    }
    static void CopyStream(Stream input, Stream output)
    {
        var bufferSize = 4096;
        byte[] bytes = new byte[bufferSize];
        for (; ; )
        {
            int numBytes = input.Read(bytes, 0, bytes.Length);
            if (numBytes <= 0)
                break;
            output.Write(bytes, 0, numBytes);
        }
    }
}
