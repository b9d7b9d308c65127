/*
 * Reads a resource stream past a three-byte prefix and one flag byte, returning the remaining
 * bytes, each inverted when the inverted flag has bit 0x20 set.
 */
namespace App.Configuration {
internal class ResourceDecoder{
public ResourceDecoder(){}internal static byte[] DecodeResource(long key,System.IO.Stream stream){int i;for(i=1;i<4;i++){int skipped=stream.ReadByte();}ushort flags=(ushort)stream.ReadByte();flags=(ushort)~flags;byte[] data=new byte[stream.Length-stream.Position];int bytesRead=stream.Read(data,0,data.Length);if((flags&0x20)!=0){for(int j=0;j<data.Length;j++){data[j]=(byte)~data[j];}}return data;}}
}
