/*
 * Skips three header bytes, reads a flag byte, and returns the stream's remaining bytes, bitwise
 * inverted when bit 0x20 of the stored flag is clear.
 */
using System.IO;

namespace App
{
	internal class ResourceDecoder
	{
		internal static byte[] ReadResourceBytes(long key, Stream stream)
		{
			for (int j = 1; j < 4; j++)
			{
#pragma warning disable CA1806 // Не игнорировать результат метода.
				stream.ReadByte();
#pragma warning restore CA1806 // Не игнорировать результат метода.
			}
			ushort flags = (ushort)stream.ReadByte();
			flags = (ushort)~flags;
			// Sizing from Length minus Position requires a seekable stream.
			byte[] data = new byte[stream.Length - stream.Position];
#pragma warning disable CA1806 // Не игнорировать результат метода.
			stream.Read(data, 0, data.Length);
#pragma warning restore CA1806 // Не игнорировать результат метода.
			if ((flags & 0x20) != 0)
			{
				for (int i = 0; i < data.Length; i++)
				{
					data[i] = (byte)~data[i];
				}
			}
			return data;
		}
	}
}
