using Android.OS;
using Android.Runtime;
using System;
using Java.Interop;

namespace Device.Common
{
    // Metadata.xml XPath interface reference: path="/api/package[@name='device.common']/interface[@name='ISerialService']"
    [Register("device/common/ISerialService", "", "Device.Common.ISerialServiceInvoker")]
    public interface ISerialService : global::Android.OS.IInterface, global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
    {

        // Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISerialService']/method[@name='close' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register("close", "(Ljava/lang/String;)V", "GetClose_Ljava_lang_String_Handler:Device.Common.ISerialServiceInvoker, JarBinding")]
        void Close(string p0);

        // Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISerialService']/method[@name='getParcelFileDescriptor' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register("getParcelFileDescriptor", "(Ljava/lang/String;)Landroid/os/ParcelFileDescriptor;", "GetGetParcelFileDescriptor_Ljava_lang_String_Handler:Device.Common.ISerialServiceInvoker, JarBinding")]
        global::Android.OS.ParcelFileDescriptor GetParcelFileDescriptor(string p0);

        // Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISerialService']/method[@name='getSerialPortAllDevices' and count(parameter)=0]"
        [Register("getSerialPortAllDevices", "()[Ljava/lang/String;", "GetGetSerialPortAllDevicesHandler:Device.Common.ISerialServiceInvoker, JarBinding")]
        string[] GetSerialPortAllDevices();

        // Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISerialService']/method[@name='getSerialPortAllDevicesPath' and count(parameter)=0]"
        [Register("getSerialPortAllDevicesPath", "()[Ljava/lang/String;", "GetGetSerialPortAllDevicesPathHandler:Device.Common.ISerialServiceInvoker, JarBinding")]
        string[] GetSerialPortAllDevicesPath();

        // Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISerialService']/method[@name='open' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='boolean']]"
        [Register("open", "(Ljava/lang/String;IIZ)Z", "GetOpen_Ljava_lang_String_IIZHandler:Device.Common.ISerialServiceInvoker, JarBinding")]
        bool Open(string p0, int p1, int p2, bool p3);

        // Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISerialService']/method[@name='read' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='byte[]'] and parameter[3][@type='int']]"
        [Register("read", "(Ljava/lang/String;[BI)I", "GetRead_Ljava_lang_String_arrayBIHandler:Device.Common.ISerialServiceInvoker, JarBinding")]
        int Read(string p0, byte[] p1, int p2);

        // Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISerialService']/method[@name='sendBreak' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register("sendBreak", "(Ljava/lang/String;)V", "GetSendBreak_Ljava_lang_String_Handler:Device.Common.ISerialServiceInvoker, JarBinding")]
        void SendBreak(string p0);

        // Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISerialService']/method[@name='write' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='byte[]'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
        [Register("write", "(Ljava/lang/String;[BII)Z", "GetWrite_Ljava_lang_String_arrayBIIHandler:Device.Common.ISerialServiceInvoker, JarBinding")]
        bool Write(string p0, byte[] p1, int p2, int p3);
    }
}
