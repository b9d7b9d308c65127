using Android.Runtime;

namespace Device.Common {
	[Register ("device/common/MsrResult", DoNotGenerateAcw=true)]
	public class MsrResult : global::Java.Lang.Object {
	}
}
