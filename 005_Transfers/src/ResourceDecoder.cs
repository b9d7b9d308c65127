/*
 * Skips three header bytes, takes the fourth as a flag byte and returns the rest of the stream,
 * with every byte inverted when that flag says so.
 */
using System.IO;

namespace Transfers
{
	internal class ResourceDecoder
	{
		internal static byte[] ReadResourceBytes(long seed, Stream stream)
		{
			for (int i = 1; i < 4; i++)
			{
				int skipped = stream.ReadByte();
			}
			ushort flags = (ushort)stream.ReadByte();
			flags = (ushort)~flags;
			byte[] data = new byte[stream.Length - stream.Position];
			int read = stream.Read(data, 0, data.Length);
			// Flags was inverted above, so bit 32 is set here only when the stored fourth byte had
			// that bit clear.
			if ((flags & 32) != 0)
			{
				for (int j = 0; j < data.Length; j++)
				{
					data[j] = (byte)~data[j];
				}
			}
			return data;
		}
	}
}
