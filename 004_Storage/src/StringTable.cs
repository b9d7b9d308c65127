using System;
using System.IO;
using System.Text;
using System.Reflection;

namespace Storage
{
  /// <summary>
  /// Lazily holds a decoded byte buffer taken from an embedded resource. It serves length-prefixed
  /// UTF-16 strings by byte offset.
  /// </summary>
  internal class StringTable
  {
    internal static byte[] Buffer;

    /// <summary>
    /// Resolves the resource name from an encoded literal and decodes the stream once, so every
    /// ReadString call shares the same Buffer.
    /// </summary>
    static StringTable()
    {
      if (Storage.StringTable.Buffer == null)
      {
        byte[] bytes = Convert.FromBase64String("RGF0YU1EJA==");
        string @string = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@string);
        Storage.StringTable.Buffer = Storage.StreamDecoder.ReadDecodedBytes(97L, manifestResourceStream);
      }
    }

    /// <summary>
    /// A prefix with the high bit clear is a one-byte length. With 10xxxxxx it is a two-byte
    /// length, and with 11xxxxxx a four-byte length, with the marker bits masked off. Example: 0x81
    /// 0x00 gives 256.
    /// </summary>
    internal static string ReadString(int offset)
    {
      int num;
      if ((Storage.StringTable.Buffer[offset] & 128) == 0)
      {
        num = (int)Storage.StringTable.Buffer[offset++];
      }
      else if ((Storage.StringTable.Buffer[offset] & 64) == 0)
      {
        num = (((int)Storage.StringTable.Buffer[offset] & -129) << 8);
        num |= Storage.StringTable.Buffer[offset + 1];
        offset += 2;
      }
      else
      {
        num = (((int)Storage.StringTable.Buffer[offset] & -193) << 24);
        num |= Storage.StringTable.Buffer[offset + 1] << 16;
        num |= Storage.StringTable.Buffer[offset + 2] << 8;
        num |= Storage.StringTable.Buffer[offset + 3];
        offset += 4;
      }
      if (num < 1)
      {
        return string.Empty;
      }
      // The length counts bytes, not characters, so a prefix of 10 yields five UTF-16 characters.
      string result = Encoding.Unicode.GetString(Storage.StringTable.Buffer, offset, num);
      return result;
    }
  }
}
