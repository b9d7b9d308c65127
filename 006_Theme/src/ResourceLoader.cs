/*
 * Skips a three-byte header and reads a flag byte, then loads the remaining stream into memory.
 */
using System.IO;

namespace Theme {
	class ResourceLoader {
		public ResourceLoader() {}
		internal static byte[] ReadResource(long key, Stream stream) {
			int headerIndex;
			for (headerIndex = 1; headerIndex < 4; headerIndex++) {
				int skipped = stream.ReadByte();
			}
			// If the complement of the flag byte has bit 0x20 set, the whole payload is
			// bitwise-inverted below.
			ushort flags = (ushort)stream.ReadByte();
			flags = (ushort)~flags;
			byte[] data = new byte[stream.Length - stream.Position];
			int bytesRead = stream.Read(data, 0, data.Length);
			int index;
			if ((flags & 0x20) != 0) {
				for (index = 0; index < data.Length; index++) {
					data[index] = (byte)~data[index];
				}
			}
			return data;
		}
	}
}
