/*
 * Supplies fixed theme colors and color-string parsing. It also reads length-prefixed UTF-16
 * strings from an embedded resource, which the static constructor loads once through
 * ResourceLoader.
 */
using System;
using Android.Graphics;

namespace Theme {
	public class ColorPalette {
		public ColorPalette() {}
		public static Color BlushColor = new Color(255, 204, 204);
		public static Color WhiteColor = new Color(255, 255, 255);
		public static Color Parse(string colorString) {
			// Color.ParseColor yields a packed ARGB int, which is wrapped back into a Color.
			return new Color(Color.ParseColor(colorString).ToArgb());
		}
	}

	class AssemblyInfoAttribute : Attribute {
		public AssemblyInfoAttribute(String str) {}
	}

	class EmbeddedStrings {
		internal static byte[] ResourceBytes;

		/// <summary>
		/// The resource name is stored as Base64 UTF-8 text and is decoded before the manifest
		/// stream is opened.
		/// </summary>
		static EmbeddedStrings() {
			if (ResourceBytes == null) {
				String resourceName = "RHJhd2luZ01EJA==";
				System.Byte[] nameBytes = System.Convert.FromBase64String(resourceName);
				resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
				System.IO.Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
				ResourceBytes = ResourceLoader.ReadResource(97, resourceStream);
			}
		}

		public EmbeddedStrings() {}

		/// <summary>
		/// The high bits of the first byte choose a 1-, 2- or 4-byte big-endian length. For
		/// example, 0x05 gives 5, and 0x81 0x02 gives (0x01&lt;&lt;8)|0x02 = 258. The length counts
		/// bytes, so 258 bytes decode to 129 UTF-16 characters.
		/// </summary>
		internal static string ReadString(int offset) {
			int length = 0;
			if ((ResourceBytes[offset] & 0x80) == 0) {
				length = ResourceBytes[offset];
				offset += 1;
			}
			else if ((ResourceBytes[offset] & 0x40) == 0) {
				length = ((ResourceBytes[offset] & ~0x80) << 8);
				length |= ResourceBytes[offset + 1];
				offset += 2;
			}
			else {
				length = ((ResourceBytes[offset] & ~0xc0) << 24);
				length |= ResourceBytes[offset + 1] << 16;
				length |= ResourceBytes[offset + 2] << 8;
				length |= ResourceBytes[offset + 3];
				offset += 4;
			}
			if (length <= 0) {
				return String.Empty;
			}
			String result = System.Text.Encoding.Unicode.GetString(ResourceBytes, offset, length);
			return result;
		}
	}
}
