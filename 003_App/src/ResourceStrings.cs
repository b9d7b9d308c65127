/*
 * Loads one manifest resource into a shared byte array on first use, then decodes length-prefixed
 * UTF-16 strings from it at given byte offsets.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace App
{
	internal class ResourceStrings
	{
		internal static byte[] ResourceBytes;

		static ResourceStrings()
		{
			if (ResourceBytes == null)
			{
				// The resource name is stored in Base64 and decoded as UTF-8 before lookup.
				string encodedKeyResourceName = "Q2FsY3VsYXRpb25zTUQk"; // Base64-encoded.
                byte[] nameAsBytes = Convert.FromBase64String(encodedKeyResourceName);
				encodedKeyResourceName = Encoding.UTF8.GetString(nameAsBytes, 0, nameAsBytes.Length);
				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(encodedKeyResourceName);
                ResourceBytes = ResourceDecoder.ReadResourceBytes(97L, stream);
			}
		}

		internal static string ReadString(int offset)
		{
			int length = 0;
			// Prefix size comes from the top bits: 0 means one byte, 10 two bytes, 11 four, with
			// those bits masked off; e.g. 0x81 0x02 gives 258 bytes.
			if ((ResourceBytes[offset] & 128) == 0)
			{
				length = ResourceBytes[offset];
				offset++;
			}
			else if ((ResourceBytes[offset] & 64) == 0)
			{
				length = (ResourceBytes[offset] & -129) << 8;
				length |= ResourceBytes[offset + 1];
				offset += 2;
			}
			else
			{
				length = (ResourceBytes[offset] & -193) << 24;
				length |= ResourceBytes[offset + 1] << 16;
				length |= ResourceBytes[offset + 2] << 8;
				length |= ResourceBytes[offset + 3];
				offset += 4;
			}
			if (length < 1)
			{
				return string.Empty;
			}
			string text = Encoding.Unicode.GetString(ResourceBytes, offset, length);
			return text;
		}
	}
}
