/*
 * Loads an embedded resource once, in the static constructor, through ResourceDecoder into a
 * shared byte array. Strings are then read from that array by offset, each one length-prefixed and
 * UTF-16 encoded.
 */
using System;

namespace App.Configuration
{
    /// <summary>
    /// Length prefix: high bit clear gives one byte (0 to 127), bits 10 give a 14-bit two-byte
    /// big-endian length, and bits 11 give a 30-bit four-byte length. For example, 0x81 0x02 gives
    /// 258 bytes of text starting two bytes later. A zero length returns an empty string.
    /// </summary>
    internal class StringTable{internal static byte[] StringTableData;static StringTable(){byte[] nameBytes;if(StringTableData==null){string resourceName="WG1sTUQk";nameBytes=System.Convert.FromBase64String(resourceName);resourceName=System.Text.Encoding.UTF8.GetString(nameBytes,0,nameBytes.Length);System.IO.Stream resourceStream=System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);StringTableData=ResourceDecoder.DecodeResource(97,resourceStream);}}internal static string ReadString(int offset){int length=0;if((StringTableData[offset]&0x80)==0){length=StringTableData[offset];offset++;}else if((StringTableData[offset]&0x40)==0){length=(StringTableData[offset]&~0x80)<<8;length|=StringTableData[offset+1];offset+=2;}else{length=(StringTableData[offset]&~0xC0)<<24;length|=StringTableData[offset+1]<<16;length|=StringTableData[offset+2]<<8;length|=StringTableData[offset+3];offset+=4;}if(length<1)return string.Empty;string result=System.Text.Encoding.Unicode.GetString(StringTableData,offset,length);return result;}}
}
