using Android.Runtime;

namespace Device.Common {
	// Metadata.xml XPath interface reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']"
	[Register ("device/common/IHiJackService", "", "Device.Common.IHiJackServiceInvoker")]
	public interface IHiJackService : global::Android.OS.IInterface {
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='changeKCMapFile' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='byte[]']]"
		[Register ("changeKCMapFile", "(Ljava/lang/String;[B)I", "GetChangeKCMapFile_Ljava_lang_String_arrayBHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
		int ChangeKCMapFile (string p0, byte[] p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='changeTrayIcon' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='boolean'] and parameter[4][@type='boolean']]"
		[Register ("changeTrayIcon", "(IIZZ)V", "GetChangeTrayIcon_IIZZHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
		void ChangeTrayIcon (int p0, int p1, bool p2, bool p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='getAllHiJackData' and count(parameter)=0]"
		[Register ("getAllHiJackData", "()[Ldevice/common/HiJackData;", "GetGetAllHiJackDataHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
		global::Device.Common.HiJackData[] GetAllHiJackData ();

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='getHijackingKeys' and count(parameter)=0]"
		[Register ("getHijackingKeys", "()[Ldevice/common/HijackingKeys;", "GetGetHijackingKeysHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
		global::Device.Common.HijackingKeys[] GetHijackingKeys ();

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='hijackingKey' and count(parameter)=2 and parameter[1][@type='android.view.KeyEvent'] and parameter[2][@type='boolean']]"
		[Register ("hijackingKey", "(Landroid/view/KeyEvent;Z)I", "GetHijackingKey_Landroid_view_KeyEvent_ZHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
		int HijackingKey (global::Android.Views.KeyEvent p0, bool p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='removeKCMapFile' and count(parameter)=0]"
		[Register ("removeKCMapFile", "()Z", "GetRemoveKCMapFileHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
		bool RemoveKCMapFile ();

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='setAllHiJackData' and count(parameter)=1 and parameter[1][@type='device.common.HiJackData[]']]"
		[Register ("setAllHiJackData", "([Ldevice/common/HiJackData;)I", "GetSetAllHiJackData_arrayLdevice_common_HiJackData_Handler:Device.Common.IHiJackServiceInvoker, JarBinding")]
		int SetAllHiJackData (global::Device.Common.HiJackData[] p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='useUnifiedKeycode' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("useUnifiedKeycode", "(Z)V", "GetUseUnifiedKeycode_ZHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
		void UseUnifiedKeycode (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='getCurrentKCMapFile' and count(parameter)=0]"
		string CurrentKCMapFile {
			// The getter is bound by JNI name and signature rather than by the C# property name.
			// The signature "()Ljava/lang/String;" means no arguments and a Java string result.
			// Renaming the Java method or changing its return type breaks the lookup at runtime,
			// not at build time.
			[Register ("getCurrentKCMapFile", "()Ljava/lang/String;", "GetGetCurrentKCMapFileHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='isUsingUnifiedKeycode' and count(parameter)=0]"
		bool IsUsingUnifiedKeycode {
			// The signature "()Z" maps to a Java boolean. The Java name keeps its "is" prefix even
			// though the C# property also starts with "Is". Only the first argument must match the
			// Java side exactly.
			[Register ("isUsingUnifiedKeycode", "()Z", "GetIsUsingUnifiedKeycodeHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='getRestrictInputMode' and count(parameter)=0]"
		bool RestrictInputMode {
			// This getter and the setter below bind to two separate Java methods,
			// "getRestrictInputMode" and "setRestrictInputMode". Each side resolves on its own, so
			// one can fail at runtime while the other still works.
			[Register ("getRestrictInputMode", "()Z", "GetGetRestrictInputModeHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
			get;
			// The setter's signature "(Z)V" takes a boolean and returns nothing. The handler name
			// must match a connector method on the invoker type in the JarBinding assembly, or the
			// setter cannot be dispatched.
			[Register ("setRestrictInputMode", "(Z)V", "GetSetRestrictInputMode_ZHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='getTestMode' and count(parameter)=0]"
		int TestMode {
			// There is no setter here, so the Java side exposes only "getTestMode" returning an
			// int ("()I"). Adding a C# setter needs a matching Java method and its own Register
			// entry.
			[Register ("getTestMode", "()I", "GetGetTestModeHandler:Device.Common.IHiJackServiceInvoker, JarBinding")]
			get;
		}
	}
}
