using Android.Runtime;


namespace Device.Common
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='device.common']/interface[@name='ISamService']"
	[Register("device/common/ISamService", "", "Device.Common.ISamServiceInvoker")]
	public partial interface ISamService : global::Android.OS.IInterface
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISamService']/method[@name='samClosePort' and count(parameter)=0]"
		[Register("samClosePort", "()I", "GetSamClosePortHandler:Device.Common.ISamServiceInvoker, JarBinding")]
		int SamClosePort();
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISamService']/method[@name='samGetPowerStatus' and count(parameter)=0]"
		[Register("samGetPowerStatus", "()Z", "GetSamGetPowerStatusHandler:Device.Common.ISamServiceInvoker, JarBinding")]
		bool SamGetPowerStatus();
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISamService']/method[@name='samOpenPort' and count(parameter)=0]"
		[Register("samOpenPort", "()I", "GetSamOpenPortHandler:Device.Common.ISamServiceInvoker, JarBinding")]
		int SamOpenPort();
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISamService']/method[@name='samSetPowerOn' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register("samSetPowerOn", "(Z)I", "GetSamSetPowerOn_ZHandler:Device.Common.ISamServiceInvoker, JarBinding")]
		int SamSetPowerOn(bool p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISamService']/method[@name='sam_CommandApdu' and count(parameter)=4 and parameter[1][@type='byte[]'] and parameter[2][@type='int'] and parameter[3][@type='byte[]'] and parameter[4][@type='int']]"
		[Register("sam_CommandApdu", "([BI[BI)I", "GetSam_CommandApdu_arrayBIarrayBIHandler:Device.Common.ISamServiceInvoker, JarBinding")]
		int Sam_CommandApdu(byte[] p0, int p1, byte[] p2, int p3);
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISamService']/method[@name='sam_CommandAtr' and count(parameter)=0]"
		[Register("sam_CommandAtr", "()I", "GetSam_CommandAtrHandler:Device.Common.ISamServiceInvoker, JarBinding")]
		int Sam_CommandAtr();
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISamService']/method[@name='sam_CommandPowerdown' and count(parameter)=0]"
		[Register("sam_CommandPowerdown", "()I", "GetSam_CommandPowerdownHandler:Device.Common.ISamServiceInvoker, JarBinding")]
		int Sam_CommandPowerdown();
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISamService']/method[@name='sam_direct_command' and count(parameter)=5 and parameter[1][@type='byte'] and parameter[2][@type='byte[]'] and parameter[3][@type='int'] and parameter[4][@type='byte[]'] and parameter[5][@type='int']]"
		[Register("sam_direct_command", "(B[BI[BI)I", "GetSam_direct_command_BarrayBIarrayBIHandler:Device.Common.ISamServiceInvoker, JarBinding")]
		int Sam_direct_command(sbyte p0, byte[] p1, int p2, byte[] p3, int p4);
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ISamService']/method[@name='sam_get_atr_response' and count(parameter)=1 and parameter[1][@type='byte[]']]"
		[Register("sam_get_atr_response", "([B)I", "GetSam_get_atr_response_arrayBHandler:Device.Common.ISamServiceInvoker, JarBinding")]
		int Sam_get_atr_response(byte[] p0);
	}
}
