// Stand-in for the CompressString plug-in (StringCompressor): UTF-8 text GZip-compressed and Base64-encoded.
// Packed form: Base64 of [4-byte little-endian length of the UTF-8 text][GZip stream of that text].
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace CompressString
{
	public static class StringCompressor
	{
		/// <summary>
		/// Compresses the string.
		/// </summary>
		public static string CompressString(string text)
		{
			byte[] buffer = Encoding.UTF8.GetBytes(text);
			MemoryStream memoryStream = new MemoryStream();
			using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
			{
				gZipStream.Write(buffer, 0, buffer.Length);
			}

			byte[] compressedData = memoryStream.ToArray();
			byte[] gZipBuffer = new byte[compressedData.Length + 4];
			Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
			Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);
			return Convert.ToBase64String(gZipBuffer);
		}

		/// <summary>
		/// Decompresses the string.
		/// </summary>
		public static string DecompressString(string compressedText)
		{
			byte[] gZipBuffer = Convert.FromBase64String(compressedText);
			int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
			byte[] buffer = new byte[dataLength];
			using (MemoryStream memoryStream = new MemoryStream(gZipBuffer, 4, gZipBuffer.Length - 4))
			using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
			{
				int read = 0;
				while (read < dataLength)
				{
					int n = gZipStream.Read(buffer, read, dataLength - read);
					if (n == 0)
						throw new InvalidDataException("Compressed text ends early");
					read += n;
				}
			}
			return Encoding.UTF8.GetString(buffer);
		}
	}
}
