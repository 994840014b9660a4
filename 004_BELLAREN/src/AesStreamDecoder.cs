internal class AesStreamDecoder
{
	public static System.IO.MemoryStream DecryptStream(System.IO.Stream inStream)
	{
		var outStream = default(System.IO.MemoryStream);
		var reader = new System.IO.BinaryReader(inStream);
		var aes = System.Security.Cryptography.Aes.Create();
		var doEncryption = reader.ReadBoolean();
		var doCompression = reader.ReadBoolean();
		var headerLength = reader.ReadUInt16();
		var header = new byte[headerLength];

		reader.Read(header, 0, headerLength);
		var mask = new byte[4];

		reader.Read(mask, 0, 4);

		for (var i = 0; i < headerLength; i++)
		{
			header[i] = (byte)(header[i] ^ mask[i % 4]);
		}

		var headerReader = new System.IO.BinaryReader(new global::System.IO.MemoryStream(header, false));
		var md5 = headerReader.ReadString();
		var compressionEnabled = headerReader.ReadBoolean();
		var vectorLength = headerReader.ReadByte();
		var IV = new byte[vectorLength];

		headerReader.Read(IV, 0, vectorLength);
		aes.IV = IV;
		var keyLength = headerReader.ReadByte();
		var key = new byte[keyLength];
		headerReader.Read(key, 0, keyLength);

		aes.Key = key;
		outStream = new System.IO.MemoryStream();

		if (doEncryption)
		{
			using (var cs = new System.Security.Cryptography.CryptoStream(inStream, aes.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Read))
			{
				Decopy(cs, outStream);
			}

			if (doCompression)
			{
				outStream.Position = 0;
				var tmp = new System.IO.MemoryStream();
				DeflateUtil.CopyInflated(outStream, tmp);
				outStream = tmp;
			}
		}
		else if (doCompression)
		{
			DeflateUtil.CopyInflated(inStream, outStream);
		}
		else
		{
			Decopy(inStream, outStream);
		}

		outStream.Position = 0;
		return outStream;
	}

	private static void Decopy(System.IO.Stream inputStream, System.IO.Stream outputStream)
	{
		var buffer = new byte[4096];
		while (true)
		{
			var readSize = inputStream.Read(buffer, 0, buffer.Length);
			if (readSize <= 0) break;
			outputStream.Write(buffer, 0, readSize);
		}
	}
}
