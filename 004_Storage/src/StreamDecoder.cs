using System.IO;

namespace Storage
{
  internal class StreamDecoder
  {
    /// <summary>
    /// Skips three bytes and reads a fourth as a flag byte, which is then bit-inverted. If bit 0x20
    /// of the inverted value is set, every remaining byte is inverted. Example: a stored 0x00
    /// inverts the payload, while 0x20 returns it as read.
    /// </summary>
    internal static byte[] ReadDecodedBytes(long key, Stream stream)
    {
      for (int i = 1; i < 4; i++)
      {
        int skipped = stream.ReadByte();
      }
      ushort flags = (ushort)stream.ReadByte();
      flags = (ushort)~flags;
      byte[] array = new byte[stream.Length - stream.Position];
      int bytesRead = stream.Read(array, 0, array.Length);
      if ((flags & 32) != 0)
      {
        for (int j = 0; j < array.Length; j++)
        {
          array[j] = (byte)~array[j];
        }
      }
      return array;
    }
  }
}
