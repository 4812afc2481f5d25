/*
 * Gzip-compresses and decompresses whole byte arrays in memory, and fills a caller's buffer from a
 * stream. Decompress reads the gzip data back one byte at a time until the stream reports its end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Eltatra.Utility
{
	public class CompressionUtility
	{
		public static int ReadAllBytesFromStream(Stream stream, byte[] buffer)
		{
			Int32 offset = 0;
			Int32 totalCount = 0;

			while (true)
			{
				// Each call reads at most 1024 bytes. Once the buffer is full the requested count
				// is 0, Read returns 0 and the loop ends, so at most buffer.Length bytes are read.
				Int32 bytesRead = stream.Read(buffer, offset, Math.Min(1024, buffer.Length - offset));

				if (bytesRead == 0)
				{
					break;
				}

				offset += bytesRead;
				totalCount += bytesRead;
			}

			return totalCount;
		}

		public static byte[] Compress(byte[] content)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
				{
					gz.Write(content, 0, content.Length);
				}

				// This line runs only after the GZipStream is disposed, which writes its last
				// block and footer. Passing leaveOpen true at creation keeps ms usable here.
				ms.Position = 0;
				return ms.ToArray();
			}
		}

		public static byte[] Decompress(byte[] content)
		{
			List<byte> byteList = new List<byte>();

			using (MemoryStream ms = new MemoryStream())
			{
				ms.Write(content, 0, content.Length);
				ms.Position = 0;

				using (GZipStream gz = new GZipStream(ms, CompressionMode.Decompress))
				{
					int inByte = 0;

					while (inByte >= 0)
					{
						inByte = gz.ReadByte();

						if (inByte != -1)
						{
							byteList.Add((byte)inByte);
						}
					}

					return byteList.ToArray();
				}
			}
		}
	}
}
