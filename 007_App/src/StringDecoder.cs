/*
 * Loads a byte payload from an embedded manifest resource once, in the static constructor, then
 * returns strings from it by offset. ReadPayload skips a header, reads a flag byte and may invert
 * every remaining byte. DecodeString reads a length prefix at the given offset and decodes that
 * many following bytes as UTF-16 text.
 */
using System;
using System.Reflection;
using System.Buffers.Binary;
using System.Text;
using System.IO;

namespace App
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
    internal class StringDecoder
    {
		internal static byte[] payload;
	
		static StringDecoder()
		{
			if (StringDecoder.payload == null)
			{
				string resourceName = "Rm9ybXNNRCQ=";
				// The resource name is stored as base64 and turned back into UTF-8 text before the
				// lookup.
				byte[] resourceNameBytes = Convert.FromBase64String(resourceName);
				resourceName = System.Text.Encoding.UTF8.GetString(resourceNameBytes, 0, resourceNameBytes.Length);
				Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
				StringDecoder.payload = StreamDecoder.ReadPayload(97L, resourceStream);
			}
		}

		public StringDecoder()
		{
		}
	
		internal static string DecodeString(int offset)
		{
			int length = 0;
			// The top bits of the first byte pick the prefix width: high bit clear gives a
			// one-byte length of 0 to 127. Bits 10 give two bytes with the high bit masked off, so
			// 0x81 0x02 gives 258. Bits 11 give four bytes with the top two bits masked.
			if ((StringDecoder.payload[offset] & 128) == 0)
			{
				length = (Int32)StringDecoder.payload[offset];
				offset++;
			}
			else if ((StringDecoder.payload[offset] & 64) == 0)
			{
				length = (Int32)((StringDecoder.payload[offset] & -129) << 8);
				length |= (Int32)StringDecoder.payload[offset + 1];
				offset += 2;
			}
			else
			{
				length = (Int32)((StringDecoder.payload[offset] & -193) << 24);
				length |= (Int32)((StringDecoder.payload[offset + 1] <<  16));
				length |= (Int32)((StringDecoder.payload[offset + 2] <<  8));
				length |= (Int32)(StringDecoder.payload[offset + 3]);
				offset += 4;
			}
			if (length < 1) { 
				return string.Empty;
			}
			// The length counts bytes, not characters; UTF-16 uses two bytes per character here.
			string text = System.Text.Encoding.Unicode.GetString(StringDecoder.payload, offset, length);
			return text;
		}
    }
    internal class StreamDecoder
	{
	    public StreamDecoder()
		{
		}
		
		internal static byte[] ReadPayload(long seed, Stream stream)
		{
			// Discards three header bytes so that the next read returns the fourth byte as flags.
			for (int i = 1; i < 4; i++)
			{
				stream.ReadByte();
			}
			ushort flags = (ushort)stream.ReadByte();
			// Flags are stored inverted; after restoring, bit 32 says whether the body bytes are
			// inverted as well.
			flags = (ushort)~flags;
			
            // The buffer covers everything after the four header bytes, so the stream must support
            // Length and Position.
            byte[] data = new byte[stream.Length - stream.Position];
            stream.Read(data, 0, data.Length);
            if ((flags & 32) != 0)
            {
                for (int index = 0; index < data.Length; index++)
                {
                    data[index] = (byte)~data[index];
                }
            }
            return data;
		}
	}
}
