using Android.Runtime;

namespace Device.Common {
	[Register ("device/common/HiJackData", DoNotGenerateAcw=true)]
	public class HiJackData : global::Java.Lang.Object {
	}
}
