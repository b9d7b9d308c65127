using Android.Runtime;

namespace Device.Common {
	[Register ("device/common/HijackingKeys", DoNotGenerateAcw=true)]
	public class HijackingKeys : global::Java.Lang.Object {
	}
}
