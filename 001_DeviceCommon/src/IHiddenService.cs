using Android.Runtime;

namespace Device.Common {
	// Metadata.xml XPath interface reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']"
	[Register ("device/common/IHiddenService", "", "Device.Common.IHiddenServiceInvoker")]
	public interface IHiddenService : global::Android.OS.IInterface {
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='checkPassword' and count(parameter)=3 and parameter[1][@type='byte[]'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
		[Register ("checkPassword", "([BILjava/lang/String;)Z", "GetCheckPassword_arrayBILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		bool CheckPassword (byte[] p0, int p1, string p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='clearFieldMDB' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("clearFieldMDB", "(I)I", "GetClearFieldMDB_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		int ClearFieldMDB (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='clearRegionMDB' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("clearRegionMDB", "(II)I", "GetClearRegionMDB_IIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		int ClearRegionMDB (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='deleteCustomBootScreenLogoBmp' and count(parameter)=0]"
		[Register ("deleteCustomBootScreenLogoBmp", "()V", "GetDeleteCustomBootScreenLogoBmpHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void DeleteCustomBootScreenLogoBmp ();

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getBoolean' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='boolean'] and parameter[3][@type='int'] and parameter[4][@type='java.lang.String']]"
		[Register ("getBoolean", "(Ljava/lang/String;ZILjava/lang/String;)Z", "GetGetBoolean_Ljava_lang_String_ZILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		bool GetBoolean (string p0, bool p1, int p2, string p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getCpuScalingAvailableFreqs' and count(parameter)=0]"
		[Register ("getCpuScalingAvailableFreqs", "()[I", "GetGetCpuScalingAvailableFreqsHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		int[] GetCpuScalingAvailableFreqs ();

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getCpuScalingCurFreq' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getCpuScalingCurFreq", "(I)I", "GetGetCpuScalingCurFreq_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		int GetCpuScalingCurFreq (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getHashPassword' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[Register ("getHashPassword", "(ILjava/lang/String;)[B", "GetGetHashPassword_ILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		byte[] GetHashPassword (int p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getLong' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='long'] and parameter[3][@type='int'] and parameter[4][@type='java.lang.String']]"
		[Register ("getLong", "(Ljava/lang/String;JILjava/lang/String;)J", "GetGetLong_Ljava_lang_String_JILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		long GetLong (string p0, long p1, int p2, string p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getModuleName' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getModuleName", "(I)Ljava/lang/String;", "GetGetModuleName_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		string GetModuleName (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getModuleType' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getModuleType", "(I)J", "GetGetModuleType_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		long GetModuleType (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getSecureSettings' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getSecureSettings", "(Ljava/lang/String;)Ljava/lang/String;", "GetGetSecureSettings_Ljava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		string GetSecureSettings (string p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getString' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='int'] and parameter[4][@type='java.lang.String']]"
		[Register ("getString", "(Ljava/lang/String;Ljava/lang/String;ILjava/lang/String;)Ljava/lang/String;", "GetGetString_Ljava_lang_String_Ljava_lang_String_ILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		string GetString (string p0, string p1, int p2, string p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getSystemProperty' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("getSystemProperty", "(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;", "GetGetSystemProperty_Ljava_lang_String_Ljava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		string GetSystemProperty (string p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='havePassword' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[Register ("havePassword", "(ILjava/lang/String;)Z", "GetHavePassword_ILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		bool HavePassword (int p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='isEnabledWakeupSource' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("isEnabledWakeupSource", "(I)Z", "GetIsEnabledWakeupSource_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		bool IsEnabledWakeupSource (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='loadKeyValues' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("loadKeyValues", "(Ljava/lang/String;)Ljava/util/Map;", "GetLoadKeyValues_Ljava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		global::System.Collections.IDictionary LoadKeyValues (string p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='lockNow' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("lockNow", "(Z)V", "GetLockNow_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void LockNow (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='pulseExtendLED' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("pulseExtendLED", "(III)V", "GetPulseExtendLED_IIIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void PulseExtendLED (int p0, int p1, int p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='pulseLED' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("pulseLED", "(I)V", "GetPulseLED_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void PulseLED (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='putSecureSettings' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("putSecureSettings", "(Ljava/lang/String;Ljava/lang/String;)V", "GetPutSecureSettings_Ljava_lang_String_Ljava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void PutSecureSettings (string p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='readBytesMDB' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("readBytesMDB", "(II)[B", "GetReadBytesMDB_IIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		byte[] ReadBytesMDB (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='readFieldMDB' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("readFieldMDB", "(I)Ljava/lang/String;", "GetReadFieldMDB_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		string ReadFieldMDB (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='readIntegerMDB' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("readIntegerMDB", "(I)I", "GetReadIntegerMDB_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		int ReadIntegerMDB (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='readLineSystem' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("readLineSystem", "(Ljava/lang/String;)Ljava/lang/String;", "GetReadLineSystem_Ljava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		string ReadLineSystem (string p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='readStringMDB' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("readStringMDB", "(II)Ljava/lang/String;", "GetReadStringMDB_IIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		string ReadStringMDB (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='reboot' and count(parameter)=3 and parameter[1][@type='boolean'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='boolean']]"
		[Register ("reboot", "(ZLjava/lang/String;Z)V", "GetReboot_ZLjava_lang_String_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void Reboot (bool p0, string p1, bool p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='removeUser' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("removeUser", "(I)V", "GetRemoveUser_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void RemoveUser (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='runCommand' and count(parameter)=1 and parameter[1][@type='java.lang.String[]']]"
		[Register ("runCommand", "([Ljava/lang/String;)V", "GetRunCommand_arrayLjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void RunCommand (string[] p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setAlwaysAllowUsbDebugging' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setAlwaysAllowUsbDebugging", "(Z)V", "GetSetAlwaysAllowUsbDebugging_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetAlwaysAllowUsbDebugging (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setBoolean' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='boolean'] and parameter[3][@type='int'] and parameter[4][@type='java.lang.String']]"
		[Register ("setBoolean", "(Ljava/lang/String;ZILjava/lang/String;)V", "GetSetBoolean_Ljava_lang_String_ZILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetBoolean (string p0, bool p1, int p2, string p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setBrightnessExtendLED' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("setBrightnessExtendLED", "(III)V", "GetSetBrightnessExtendLED_IIIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetBrightnessExtendLED (int p0, int p1, int p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setBrightnessLED' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("setBrightnessLED", "(II)V", "GetSetBrightnessLED_IIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetBrightnessLED (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setColorLED' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("setColorLED", "(II)V", "GetSetColorLED_IIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetColorLED (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setCpuScalingMinFreq' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setCpuScalingMinFreq", "(I)Z", "GetSetCpuScalingMinFreq_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		bool SetCpuScalingMinFreq (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setCustomBootScreenLogoBmp' and count(parameter)=2 and parameter[1][@type='byte[]'] and parameter[2][@type='int']]"
		[Register ("setCustomBootScreenLogoBmp", "([BI)Z", "GetSetCustomBootScreenLogoBmp_arrayBIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		bool SetCustomBootScreenLogoBmp (byte[] p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setCustomBootScreenLogoBmpRange' and count(parameter)=3 and parameter[1][@type='byte[]'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("setCustomBootScreenLogoBmpRange", "([BII)Z", "GetSetCustomBootScreenLogoBmpRange_arrayBIIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		bool SetCustomBootScreenLogoBmpRange (byte[] p0, int p1, int p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setEnabledWakeupSource' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='boolean']]"
		[Register ("setEnabledWakeupSource", "(IZ)V", "GetSetEnabledWakeupSource_IZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetEnabledWakeupSource (int p0, bool p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setFlashingLED' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='int']]"
		[Register ("setFlashingLED", "(IIIII)V", "GetSetFlashingLED_IIIIIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetFlashingLED (int p0, int p1, int p2, int p3, int p4);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setLightLockedLED' and count(parameter)=6 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='int'] and parameter[6][@type='int']]"
		[Register ("setLightLockedLED", "(IIIIII)V", "GetSetLightLockedLED_IIIIIIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetLightLockedLED (int p0, int p1, int p2, int p3, int p4, int p5);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setLong' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='long'] and parameter[3][@type='int'] and parameter[4][@type='java.lang.String']]"
		[Register ("setLong", "(Ljava/lang/String;JILjava/lang/String;)V", "GetSetLong_Ljava_lang_String_JILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetLong (string p0, long p1, int p2, string p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setModuleType' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='long']]"
		[Register ("setModuleType", "(IJ)I", "GetSetModuleType_IJHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		int SetModuleType (int p0, long p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setPassword' and count(parameter)=3 and parameter[1][@type='byte[]'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
		[Register ("setPassword", "([BILjava/lang/String;)V", "GetSetPassword_arrayBILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetPassword (byte[] p0, int p1, string p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setStayOnWhilePluggedInForProduction' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setStayOnWhilePluggedInForProduction", "(Z)V", "GetSetStayOnWhilePluggedInForProduction_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetStayOnWhilePluggedInForProduction (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setString' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='int'] and parameter[4][@type='java.lang.String']]"
		[Register ("setString", "(Ljava/lang/String;Ljava/lang/String;ILjava/lang/String;)V", "GetSetString_Ljava_lang_String_Ljava_lang_String_ILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetString (string p0, string p1, int p2, string p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='setSystemProperty' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("setSystemProperty", "(Ljava/lang/String;Ljava/lang/String;)V", "GetSetSystemProperty_Ljava_lang_String_Ljava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void SetSystemProperty (string p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='stopFlashingLED' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("stopFlashingLED", "(I)V", "GetStopFlashingLED_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void StopFlashingLED (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='storeKeyValuesToFile' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Map']]"
		[Register ("storeKeyValuesToFile", "(Ljava/lang/String;Ljava/util/Map;)Z", "GetStoreKeyValuesToFile_Ljava_lang_String_Ljava_util_Map_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		bool StoreKeyValuesToFile (string p0, global::System.Collections.IDictionary p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='toggleBrightness' and count(parameter)=0]"
		[Register ("toggleBrightness", "()V", "GetToggleBrightnessHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void ToggleBrightness ();

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='turnOffLED' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("turnOffLED", "(I)V", "GetTurnOffLED_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void TurnOffLED (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='turnOnKeyboardBacklight' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("turnOnKeyboardBacklight", "(Z)V", "GetTurnOnKeyboardBacklight_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void TurnOnKeyboardBacklight (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='writeBytesMDB' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='byte[]']]"
		[Register ("writeBytesMDB", "(I[B)I", "GetWriteBytesMDB_IarrayBHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		int WriteBytesMDB (int p0, byte[] p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='writeFieldMDB' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[Register ("writeFieldMDB", "(ILjava/lang/String;)I", "GetWriteFieldMDB_ILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		int WriteFieldMDB (int p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='writeIntegerMDB' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("writeIntegerMDB", "(II)I", "GetWriteIntegerMDB_IIHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		int WriteIntegerMDB (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='writeLineSystem' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("writeLineSystem", "(Ljava/lang/String;Ljava/lang/String;)V", "GetWriteLineSystem_Ljava_lang_String_Ljava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		void WriteLineSystem (string p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='writeStringMDB' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[Register ("writeStringMDB", "(ILjava/lang/String;)I", "GetWriteStringMDB_ILjava_lang_String_Handler:Device.Common.IHiddenServiceInvoker, JarBinding")]
		int WriteStringMDB (int p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getCpuScalingMinFreq' and count(parameter)=0]"
		int CpuScalingMinFreq {
			// The property is read-only here, even though SetCpuScalingMinFreq exists as a method
			// on this interface. The pair is not exposed as get/set because the Java setter
			// returns a boolean ("(I)Z") instead of void. Writes must go through that method and
			// should check its result.
			[Register ("getCpuScalingMinFreq", "()I", "GetGetCpuScalingMinFreqHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getHwRevName' and count(parameter)=0]"
		string HwRevName {
			// "()Ljava/lang/String;" binds a no-argument Java getter returning a string. The C#
			// name drops the "get" prefix, but the first Register argument must keep it. If the
			// two disagree, the method is not found when first called.
			[Register ("getHwRevName", "()Ljava/lang/String;", "GetGetHwRevNameHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getHwRevision' and count(parameter)=0]"
		int HwRevision {
			// This returns an int ("()I"), separate from HwRevName above. The two are distinct
			// Java calls with no shared state on this side. Code that needs both values consistent
			// has to read them together.
			[Register ("getHwRevision", "()I", "GetGetHwRevisionHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getKeyboardVisibility' and count(parameter)=0]"
		bool KeyboardVisibility {
			// The getter binds to "getKeyboardVisibility" with signature "()Z". The matching
			// setter below binds to a different Java method. The C# property pairs them only by
			// name; nothing here ties their behaviour together.
			[Register ("getKeyboardVisibility", "()Z", "GetGetKeyboardVisibilityHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
			// The setter signature is "(Z)V": one boolean argument, void return. Changing the
			// parameter type in Java without updating this string breaks the binding at runtime.
			[Register ("setKeyboardVisibility", "(Z)V", "GetSetKeyboardVisibility_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getMajorNumberOfBaseModel' and count(parameter)=0]"
		int MajorNumberOfBaseModel {
			// This is an int getter ("()I") with no setter. The handler string names a static
			// connector on IHiddenServiceInvoker. Renaming that connector without editing this
			// attribute breaks Java-to-managed dispatch.
			[Register ("getMajorNumberOfBaseModel", "()I", "GetGetMajorNumberOfBaseModelHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getModelName' and count(parameter)=0]"
		string ModelName {
			// "()Ljava/lang/String;" maps the Java string result to a managed string. The property
			// has only a getter, so it cannot be assigned from C#.
			[Register ("getModelName", "()Ljava/lang/String;", "GetGetModelNameHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getProcessorName' and count(parameter)=0]"
		string ProcessorName {
			// This is a read-only string getter bound by the exact Java name "getProcessorName".
			// The C# property name itself carries no binding weight; the attribute does.
			[Register ("getProcessorName", "()Ljava/lang/String;", "GetGetProcessorNameHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='isEnabledSaveLogcat' and count(parameter)=0]"
		bool EnabledSaveLogcat {
			// The Java getter uses the "is" prefix, while the C# property drops it and is named
			// EnabledSaveLogcat. The attribute's first argument must stay "isEnabledSaveLogcat",
			// whatever the managed name is.
			[Register ("isEnabledSaveLogcat", "()Z", "GetIsEnabledSaveLogcatHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
			// The setter binds to "setEnabledSaveLogcat" with "(Z)V". The getter and setter names
			// follow different Java prefixes, so each must be kept in step with the Java interface
			// on its own.
			[Register ("setEnabledSaveLogcat", "(Z)V", "GetSetEnabledSaveLogcat_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='isEnabledShowKernelLog' and count(parameter)=0]"
		bool EnabledShowKernelLog {
			// This is a boolean getter with the Java "is" prefix, as above. The signature "()Z"
			// must match the Java return type exactly for JNI lookup to succeed.
			[Register ("isEnabledShowKernelLog", "()Z", "GetIsEnabledShowKernelLogHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
			// The setter takes one boolean and returns void. Its handler connector is separate
			// from the getter's, so both names must exist on the invoker.
			[Register ("setEnabledShowKernelLog", "(Z)V", "GetSetEnabledShowKernelLog_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='isEnabledSuspendNotification' and count(parameter)=0]"
		bool EnabledSuspendNotification {
			// The getter is registered as "isEnabledSuspendNotification" returning boolean. The
			// managed property name omits the "is" prefix, as the other Enabled properties do.
			[Register ("isEnabledSuspendNotification", "()Z", "GetIsEnabledSuspendNotificationHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
			// "(Z)V" is the JNI form of void setEnabledSuspendNotification(boolean). A mismatch
			// here surfaces only when the setter is first invoked.
			[Register ("setEnabledSuspendNotification", "(Z)V", "GetSetEnabledSuspendNotification_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getShowSoftKeyboard' and count(parameter)=0]"
		bool ShowSoftKeyboard {
			// This getter uses a "get" prefix even though it returns a boolean ("()Z"). The Java
			// name is kept as is, not normalised to "is".
			[Register ("getShowSoftKeyboard", "()Z", "GetGetShowSoftKeyboardHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
			// The setter is bound to "setShowSoftKeyboard(boolean)". This property overlaps in
			// subject with KeyboardVisibility but binds to different Java methods.
			[Register ("setShowSoftKeyboard", "(Z)V", "GetSetShowSoftKeyboard_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getTouchSensitivityValue' and count(parameter)=0]"
		int TouchSensitivityValue {
			// This is an int getter ("()I"). Any range the value must stay in is not enforced on
			// this side; the int is passed straight through JNI.
			[Register ("getTouchSensitivityValue", "()I", "GetGetTouchSensitivityValueHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
			// The setter signature "(I)V" passes a 32-bit int unchanged. This side does no
			// validation or clamping before the call.
			[Register ("setTouchSensitivityValue", "(I)V", "GetSetTouchSensitivityValue_IHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='isUsingConsoleSerialPort' and count(parameter)=0]"
		bool UsingConsoleSerialPort {
			// The getter binds to "isUsingConsoleSerialPort" returning boolean. The managed name
			// drops "is" but keeps "Using".
			[Register ("isUsingConsoleSerialPort", "()Z", "GetIsUsingConsoleSerialPortHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
			// "(Z)V" binds the setter. The getter and setter go through separate handler
			// connectors on IHiddenServiceInvoker.
			[Register ("setUsingConsoleSerialPort", "(Z)V", "GetSetUsingConsoleSerialPort_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiddenService']/method[@name='getVibrateOnTouchEnabled' and count(parameter)=0]"
		bool VibrateOnTouchEnabled {
			// This boolean getter uses the "get" prefix ("()Z"). The attribute must keep that Java
			// spelling.
			[Register ("getVibrateOnTouchEnabled", "()Z", "GetGetVibrateOnTouchEnabledHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			get;
			// The setter is "setVibrateOnTouchEnabled(boolean)", which returns void. Like every
			// setter here, no result comes back, so a failed write cannot be detected through this
			// call.
			[Register ("setVibrateOnTouchEnabled", "(Z)V", "GetSetVibrateOnTouchEnabled_ZHandler:Device.Common.IHiddenServiceInvoker, JarBinding")]
			set;
		}
	}
}
