/*
 * Loads a table of length-prefixed UTF-16 strings from an embedded resource once, in the static
 * constructor, and returns the string that starts at a given byte offset. The resource name is
 * Base64 text, read as UTF-8 after decoding. Its bytes pass through ResourceDecoder before they
 * are kept in Data.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Transfers
{
	internal class StringTable
	{
		internal static byte[] Data;
		
		static StringTable()
		{
			if (StringTable.Data == null)
			{
				String resourceName = "RGF0YVRyYW5zZmVyTUQk";
				Byte[] nameBytes = Convert.FromBase64String(resourceName);
				resourceName = Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
				Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
				StringTable.Data = ResourceDecoder.ReadResourceBytes(97L, resourceStream);
			}
		}
		internal static string ReadString(int offset)
		{
			int length = 0;
			// The top bits of the first byte give the prefix size: 0 means one byte holding 0 to
			// 127, 10 means two bytes with 14 bits, and 11 means four bytes with 30 bits.
			if ((StringTable.Data[offset] & 128) == 0)
			{
				length = (int)StringTable.Data[offset];
				offset++;
			}
			else if ((StringTable.Data[offset] & 64) == 0)
			{
				// Example: the bytes 0x81 0x04 give (1 << 8) | 4 = 260 bytes, which decode as 130
				// UTF-16 characters.
				length = (int)((StringTable.Data[offset] & 127) << 8);
				length |= (int)StringTable.Data[offset + 1];
				offset += 2;
			}
			else
			{
				length = (int)((int)(StringTable.Data[offset] & 63) << 24);
				length |= (int)StringTable.Data[offset + 1] << 16;
				length |= (int)StringTable.Data[offset + 2] << 8;
				length |= (int)StringTable.Data[offset + 3];
				offset += 4;
			}
			if (length < 1)
			{
				return string.Empty;
			}
			// Length counts bytes, not characters, and they are decoded as little-endian UTF-16.
			string text = Encoding.Unicode.GetString(StringTable.Data, offset, length);
			return text;
		}
	}
}
