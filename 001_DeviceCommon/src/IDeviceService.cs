/*
 * Makes a Java device-control interface, device/common/IDeviceService, callable from C# through
 * Xamarin.Android's JNI binding attributes. Each property accessor carries a Register attribute
 * that gives the Java method name, its JNI signature, and a connector naming a handler in
 * Device.Common.IDeviceServiceInvoker in the JarBinding assembly. The runtime uses the name and
 * signature to find the Java method, and uses the connector when Java calls into a managed
 * implementer. A property with both accessors maps to two separate Java methods, a getter and a
 * setter, and the interface holds no C# state of its own. Where the Java setter's shape doesn't
 * match its getter, the property stays read-only and the write is exposed as a plain method
 * further down.
 */
using Android.Runtime;
using Java.Interop;

namespace Device.Common {

	/// <summary>
	/// The first argument is the Java type in JNI slash form and must match the Java interface
	/// exactly, or the runtime can't link the two types. The empty second argument means no
	/// signature applies at the type level. The third argument names the invoker class that the
	/// runtime uses to wrap a Java object implementing this interface when no managed subclass
	/// exists. IInterface in the base list ties the type to Android's binder interface contract.
	/// IDisposable lets a holder release the wrapper's Java reference when it is done.
	/// </summary>
	[global::Android.Runtime.Register ("device/common/IDeviceService", "", "Device.Common.IDeviceServiceInvoker")]
	public interface IDeviceService : global::Android.OS.IInterface, global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {

		/// <summary>
		/// A read calls getAdbEnabled with signature ()Z, a Java boolean return. A write calls
		/// setAdbEnabled with (Z)V, which takes a boolean and returns void. The setter therefore
		/// reports no success or failure, so a caller that needs confirmation has to read the
		/// property back after setting it.
		/// </summary>
		bool AdbEnabled {
			// Each connector has the form handler-method:type, assembly. Renaming the invoker
			// class or the JarBinding assembly without updating every connector in this interface
			// would break the Java-to-managed path for all of these members, not just this one.
			[Register ("getAdbEnabled", "()Z", "GetGetAdbEnabledHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			// The Java name here must keep its exact case, because JNI lookup is case-sensitive.
			// For example, setAdbEnabled and setADBEnabled would resolve to different methods, and
			// the wrong one would fail at call time rather than at build time.
			[Register ("setAdbEnabled", "(Z)V", "GetSetAdbEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// The Java getter is isAirplaneModeOn, but the C# name drops the is prefix so that both
		/// accessors share one property. Read-only members further down, such as IsRestricted, keep
		/// the Is prefix because no Java setter is paired with them.
		/// </summary>
		bool AirplaneModeOn {
			[Register ("isAirplaneModeOn", "()Z", "GetIsAirplaneModeOnHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setAirplaneModeOn", "(Z)V", "GetSetAirplaneModeOn_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// This property is read-only because only a getter is registered. The JNI return type is a
		/// Java String reference, not a primitive, so the value arrives as text with no version
		/// format fixed by this interface. Code that splits or compares it numerically has to parse
		/// it itself.
		/// </summary>
		string AndroidImageVersion {
			[Register ("getAndroidImageVersion", "()Ljava/lang/String;", "GetGetAndroidImageVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// AndroidVersion and AndroidImageVersion are bound to two distinct Java getters. Nothing
		/// here says they return the same text, so one must not stand in for the other.
		/// </summary>
		string AndroidVersion {
			[Register ("getAndroidVersion", "()Ljava/lang/String;", "GetGetAndroidVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// Like AirplaneModeOn, the Java getter isAutoJoin loses its is prefix so it can pair with
		/// setAutoJoin. Both accessors use Z, the JNI code for a Java boolean.
		/// </summary>
		bool AutoJoin {
			[Register ("isAutoJoin", "()Z", "GetIsAutoJoinHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setAutoJoin", "(Z)V", "GetSetAutoJoin_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		int BackgroundScanTrigger {
			// The setter's connector ends in _I, which encodes the int parameter in the handler
			// name. Boolean setters end in _Z instead, so the two kinds of setter never collide on
			// handler names.
			[Register ("getBackgroundScanTrigger", "()I", "GetGetBackgroundScanTriggerHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setBackgroundScanTrigger", "(I)V", "GetSetBackgroundScanTrigger_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// The status comes back as a Java String rather than an int code. Comparisons against it
		/// have to be string comparisons, and no set of valid values is declared here.
		/// </summary>
		string BackupBatteryStatus {
			[Register ("getBackupBatteryStatus", "()Ljava/lang/String;", "GetGetBackupBatteryStatusHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The serial number is kept as text, so leading zeros or letters survive. Converting it to
		/// a number would lose them.
		/// </summary>
		string BatterySerialNumber {
			[Register ("getBatterySerialNumber", "()Ljava/lang/String;", "GetGetBatterySerialNumberHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		string BluetoothDriverVersion {
			[Register ("getBluetoothDriverVersion", "()Ljava/lang/String;", "GetGetBluetoothDriverVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The MAC address is returned as a String. Its separator and letter case are whatever the
		/// Java side produces, so comparisons should normalise both sides first.
		/// </summary>
		string BluetoothMacAddress {
			[Register ("getBluetoothMacAddress", "()Ljava/lang/String;", "GetGetBluetoothMacAddressHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// BluetoothStatus and BluetoothType are raw ints with no enum declared in this interface.
		/// Callers compare the numbers directly, and any meaning attached to a value lives outside
		/// this binding.
		/// </summary>
		int BluetoothStatus {
			[Register ("getBluetoothStatus", "()I", "GetGetBluetoothStatusHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		int BluetoothType {
			[Register ("getBluetoothType", "()I", "GetGetBluetoothTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This is one of several read-only image-version strings, alongside the Android, kernel,
		/// recovery and Xloader versions. Each maps to its own Java getter, and none of them can be
		/// set through this interface.
		/// </summary>
		string BootloaderImageVersion {
			[Register ("getBootloaderImageVersion", "()Ljava/lang/String;", "GetGetBootloaderImageVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		string BuildNumber {
			[Register ("getBuildNumber", "()Ljava/lang/String;", "GetGetBuildNumberHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// Here the Java getter uses a get prefix even though it returns a boolean, and the C# name
		/// keeps the capitalised CCX from getCCXSupporting. Renaming the property is safe only if
		/// both Register names stay exactly as they are.
		/// </summary>
		bool CCXSupporting {
			[Register ("getCCXSupporting", "()Z", "GetGetCCXSupportingHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setCCXSupporting", "(Z)V", "GetSetCCXSupporting_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// CameraType and CameraSecondType are separate int getters. The firmware version of a
		/// camera is fetched through the GetCameraFirmwareVersion method, which takes a String
		/// argument, not through these properties.
		/// </summary>
		int CameraSecondType {
			[Register ("getCameraSecondType", "()I", "GetGetCameraSecondTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		int CameraType {
			[Register ("getCameraType", "()I", "GetGetCameraTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// Despite the word Flag in its name, the JNI return is Ljava/lang/String;, not Z. Treat it
		/// as text, and don't cast it to bool.
		/// </summary>
		string ChargingBackupBatteryFromMainBatteryFlag {
			[Register ("getChargingBackupBatteryFromMainBatteryFlag", "()Ljava/lang/String;", "GetGetChargingBackupBatteryFromMainBatteryFlagHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// As with the backup-battery flag, this value comes back as a Java String. A boolean test
		/// has to interpret that text, because the binding does no conversion.
		/// </summary>
		string ChargingMainBatteryFromUsbFlag {
			[Register ("getChargingMainBatteryFromUsbFlag", "()Ljava/lang/String;", "GetGetChargingMainBatteryFromUsbFlagHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// CountryCode is read-only because the Java setCountryCode takes two arguments, a String
		/// and a boolean. A property setter can take only one value, so writes go through the
		/// SetCountryCode method instead.
		/// </summary>
		string CountryCode {
			[Register ("getCountryCode", "()Ljava/lang/String;", "GetGetCountryCodeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The warning level is returned as a String, not an int. A numeric threshold comparison
		/// needs an explicit parse, and that parse can throw if the text is not numeric.
		/// </summary>
		string CriticalBatteryWarningLevel {
			[Register ("getCriticalBatteryWarningLevel", "()Ljava/lang/String;", "GetGetCriticalBatteryWarningLevelHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The matching Java setter, setCustomerMfgStringData, returns a boolean (its signature is
		/// (Ljava/lang/String;)Z), so it is exposed as a method that reports success rather than as
		/// a property setter. The byte-array variant is likewise split into GetCustomerMfgData and
		/// SetCustomerMfgData.
		/// </summary>
		string CustomerMfgStringData {
			[Register ("getCustomerMfgStringData", "()Ljava/lang/String;", "GetGetCustomerMfgStringDataHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// DeviceName is read-only here; only getDeviceName is registered.
		/// </summary>
		string DeviceName {
			[Register ("getDeviceName", "()Ljava/lang/String;", "GetGetDeviceNameHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// DisplayType is a raw int with no enum in this interface.
		/// </summary>
		int DisplayType {
			[Register ("getDisplayType", "()I", "GetGetDisplayTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The getter uses the get prefix, getEnable11d, rather than is. The C# name mirrors the
		/// Java one, so Enable11d reads as a state, not as an action.
		/// </summary>
		bool Enable11d {
			[Register ("getEnable11d", "()Z", "GetGetEnable11dHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setEnable11d", "(Z)V", "GetSetEnable11d_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// This boolean covers all of the other sounds at once. The per-item state is read and
		/// written through GetEnabledOtherSounds(int) and SetEnabledOtherSounds(int, int), which
		/// take an int key instead.
		/// </summary>
		bool EnabledOtherSoundsAll {
			[Register ("isEnabledOtherSoundsAll", "()Z", "GetIsEnabledOtherSoundsAllHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setEnabledOtherSoundsAll", "(Z)V", "GetSetEnabledOtherSoundsAll_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// Both accessors map to a matching isEnabledScreenCapture / setEnabledScreenCapture pair
		/// with Z, so a read after a set goes back through Java rather than returning a cached C#
		/// value.
		/// </summary>
		bool EnabledScreenCapture {
			[Register ("isEnabledScreenCapture", "()Z", "GetIsEnabledScreenCaptureHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setEnabledScreenCapture", "(Z)V", "GetSetEnabledScreenCapture_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// This is the same is/set pairing as the screen-capture property, with the is prefix
		/// dropped in C#.
		/// </summary>
		bool EnabledStayAwake {
			[Register ("isEnabledStayAwake", "()Z", "GetIsEnabledStayAwakeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setEnabledStayAwake", "(Z)V", "GetSetEnabledStayAwake_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// The getter returns a String while the Java setExpansion3p3vPower takes a boolean. The
		/// types don't match, so no property setter exists, and writes go through
		/// SetExpansion3p3vPower(bool). A value read here can't be written back directly; it has to
		/// be mapped to true or false first.
		/// </summary>
		string Expansion3p3vPower {
			[Register ("getExpansion3p3vPower", "()Ljava/lang/String;", "GetGetExpansion3p3vPowerHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This has the same split as the 3.3 V rail: a String read and a bool write through
		/// SetExpansion5vPower.
		/// </summary>
		string Expansion5vPower {
			[Register ("getExpansion5vPower", "()Ljava/lang/String;", "GetGetExpansion5vPowerHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This has the same String-read, bool-write split, with writes through SetExpansionGpio.
		/// </summary>
		string ExpansionGpio {
			[Register ("getExpansionGpio", "()Ljava/lang/String;", "GetGetExpansionGpioHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// GPS power reads as a String but is written as a bool through SetGpsPower. SetGpsAlwaysOn
		/// and SetGpsAlwaysOff are further separate Java methods, so this getter is only one of
		/// three controls that touch GPS.
		/// </summary>
		string GpsPower {
			[Register ("getGpsPower", "()Ljava/lang/String;", "GetGetGpsPowerHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// GpsStatus and GpsType are distinct int getters. Neither has a setter, and the binding
		/// declares no enum for their values.
		/// </summary>
		int GpsStatus {
			[Register ("getGpsStatus", "()I", "GetGetGpsStatusHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		int GpsType {
			[Register ("getGpsType", "()I", "GetGetGpsTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The hardware revision is text, so any ordering between revisions has to be defined by
		/// the caller.
		/// </summary>
		string HardwareRevision {
			[Register ("getHardwareRevision", "()Ljava/lang/String;", "GetGetHardwareRevisionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The Is prefix stays because the Java setNonMarketAppsAllowed returns a boolean ((Z)Z),
		/// so it is bound as the method SetNonMarketAppsAllowed rather than as a setter.
		/// NonMarketAppsAllowedOption, further down, calls different Java methods, so reading one
		/// doesn't read the other.
		/// </summary>
		bool IsNonMarketAppsAllowed {
			[Register ("isNonMarketAppsAllowed", "()Z", "GetIsNonMarketAppsAllowedHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This is an overall flag. A check on one named restriction goes through
		/// HasUserRestriction(string), and a change goes through SetUserRestriction(string, bool).
		/// </summary>
		bool IsRestricted {
			[Register ("isRestricted", "()Z", "GetIsRestrictedHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This reports whether the rotation-lock toggle is shown. It is a separate Java getter
		/// from isRotationLocked, so visibility and lock state can differ.
		/// </summary>
		bool IsRotationLockToggleVisible {
			[Register ("isRotationLockToggleVisible", "()Z", "GetIsRotationLockToggleVisibleHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// There is no setter because the Java writer is named setRotationLock, not
		/// setRotationLocked, so the two names don't pair into one property. Writes go through
		/// SetRotationLock(bool).
		/// </summary>
		bool IsRotationLocked {
			[Register ("isRotationLocked", "()Z", "GetIsRotationLockedHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// IsVolumeFixed is read-only; only the Java getter isVolumeFixed is registered.
		/// </summary>
		bool IsVolumeFixed {
			[Register ("isVolumeFixed", "()Z", "GetIsVolumeFixedHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The Java setWifiApEnabled takes a WifiConfiguration plus a boolean and returns a
		/// boolean. With two arguments it can't be a property setter, so it is exposed as the
		/// SetWifiApEnabled method. WifiApState gives a separate int view of the same feature.
		/// </summary>
		bool IsWifiApEnabled {
			[Register ("isWifiApEnabled", "()Z", "GetIsWifiApEnabledHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// KernelImageVersion and KernelVersion call two different Java getters and may return
		/// different text.
		/// </summary>
		string KernelImageVersion {
			[Register ("getKernelImageVersion", "()Ljava/lang/String;", "GetGetKernelImageVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		string KernelVersion {
			[Register ("getKernelVersion", "()Ljava/lang/String;", "GetGetKernelVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// Both accessors use the get/set prefixes with Z, so the C# name matches the Java stem
		/// exactly.
		/// </summary>
		bool KeyboardBacklightEnabled {
			[Register ("getKeyboardBacklightEnabled", "()Z", "GetGetKeyboardBacklightEnabledHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setKeyboardBacklightEnabled", "(Z)V", "GetSetKeyboardBacklightEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// KeyboardType is a raw int. OnlyHardKeyboardEnabled is a separate boolean property, so
		/// the keyboard type reported here doesn't by itself imply that mode.
		/// </summary>
		int KeyboardType {
			[Register ("getKeyboardType", "()I", "GetGetKeyboardTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// As with the critical level, this returns a String. For example, comparing the text "5"
		/// with "15" as strings puts "15" first, so numeric parsing is needed before ordering the
		/// two levels.
		/// </summary>
		string LowBatteryWarningLevel {
			[Register ("getLowBatteryWarningLevel", "()Ljava/lang/String;", "GetGetLowBatteryWarningLevelHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The main battery status is text, like the backup battery status. The two are separate
		/// Java getters.
		/// </summary>
		string MainBatteryStatus {
			[Register ("getMainBatteryStatus", "()Ljava/lang/String;", "GetGetMainBatteryStatusHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// MajorNumber is a Java int returned unchanged as a C# int.
		/// </summary>
		int MajorNumber {
			[Register ("getMajorNumber", "()I", "GetGetMajorNumberHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The date comes back as a String, with no date format fixed by this interface. Parsing it
		/// into DateTime needs an explicit format, and the parse can fail.
		/// </summary>
		string ManufactureDate {
			[Register ("getManufactureDate", "()Ljava/lang/String;", "GetGetManufactureDateHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		string Manufacturer {
			[Register ("getManufacturer", "()Ljava/lang/String;", "GetGetManufacturerHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The Java setMockLocationApp returns a boolean ((Ljava/lang/String;)Z), so writes are the
		/// SetMockLocationApp method, which reports success. This getter stays read-only.
		/// </summary>
		string MockLocationApp {
			[Register ("getMockLocationApp", "()Ljava/lang/String;", "GetGetMockLocationAppHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// ModelName and ModelNumber are separate Java getters, and both return text.
		/// </summary>
		string ModelName {
			[Register ("getModelName", "()Ljava/lang/String;", "GetGetModelNameHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		string ModelNumber {
			[Register ("getModelNumber", "()Ljava/lang/String;", "GetGetModelNumberHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// MsrType and NandType are raw int type codes with no enum declared in this interface.
		/// </summary>
		int MsrType {
			[Register ("getMsrType", "()I", "GetGetMsrTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		int NandType {
			[Register ("getNandType", "()I", "GetGetNandTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This boolean has a matching get/set pair with Z, so a write takes effect through
		/// setNavigationBarHide and returns nothing.
		/// </summary>
		bool NavigationBarHide {
			[Register ("getNavigationBarHide", "()Z", "GetGetNavigationBarHideHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setNavigationBarHide", "(Z)V", "GetSetNavigationBarHide_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// The getter returns an int (()I), while the Java setNfcEnabled takes a boolean and
		/// returns an int ((Z)I). The mismatch keeps this property read-only, and writes go through
		/// SetNfcEnabled. NfcEnabledOption below is a separate boolean property bound to different
		/// Java methods.
		/// </summary>
		int NfcEnabled {
			[Register ("getNfcEnabled", "()I", "GetGetNfcEnabledHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The Java getter is isNfcEnabledOption and the setter is setNfcEnabledOption, so both
		/// accessors share this property. Its value is independent of the int returned by
		/// NfcEnabled.
		/// </summary>
		bool NfcEnabledOption {
			[Register ("isNfcEnabledOption", "()Z", "GetIsNfcEnabledOptionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setNfcEnabledOption", "(Z)V", "GetSetNfcEnabledOption_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// This calls isNonMarketAppsAllowedOption and setNonMarketAppsAllowedOption, not the Java
		/// methods behind IsNonMarketAppsAllowed, so setting this property doesn't go through that
		/// flag's setter.
		/// </summary>
		bool NonMarketAppsAllowedOption {
			[Register ("isNonMarketAppsAllowedOption", "()Z", "GetIsNonMarketAppsAllowedOptionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setNonMarketAppsAllowedOption", "(Z)V", "GetSetNonMarketAppsAllowedOption_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// This is the only String property that has both accessors. The getter and setter share
		/// the type Ljava/lang/String;, which is why they pair.
		/// </summary>
		string NtpServer {
			[Register ("getNtpServer", "()Ljava/lang/String;", "GetGetNtpServerHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			// The handler name ends in _Ljava_lang_String_, the String parameter type flattened
			// with underscores. This matches the _Z and _I suffixes used on the boolean and int
			// setters.
			[Register ("setNtpServer", "(Ljava/lang/String;)V", "GetSetNtpServer_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// OnlyHardKeyboardEnabled has a standard get/set boolean pair.
		/// </summary>
		bool OnlyHardKeyboardEnabled {
			[Register ("getOnlyHardKeyboardEnabled", "()Z", "GetGetOnlyHardKeyboardEnabledHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setOnlyHardKeyboardEnabled", "(Z)V", "GetSetOnlyHardKeyboardEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// PartNumber is read-only text.
		/// </summary>
		string PartNumber {
			[Register ("getPartNumber", "()Ljava/lang/String;", "GetGetPartNumberHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// PhoneStatus and PhoneType are distinct int getters, with no enum declared here.
		/// </summary>
		int PhoneStatus {
			[Register ("getPhoneStatus", "()I", "GetGetPhoneStatusHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		int PhoneType {
			[Register ("getPhoneType", "()I", "GetGetPhoneTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The processor information comes back as one String, and no field layout is defined for
		/// it here.
		/// </summary>
		string ProcessorInfo {
			[Register ("getProcessorInfo", "()Ljava/lang/String;", "GetGetProcessorInfoHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		string RecoveryImageVersion {
			[Register ("getRecoveryImageVersion", "()Ljava/lang/String;", "GetGetRecoveryImageVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The RFID firmware version and serial number are text. SAM details come through
		/// GetRfidSamInfo(int), which takes an int argument.
		/// </summary>
		string RfidFirmwareVersion {
			[Register ("getRfidFirmwareVersion", "()Ljava/lang/String;", "GetGetRfidFirmwareVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		string RfidSerialNumber {
			[Register ("getRfidSerialNumber", "()Ljava/lang/String;", "GetGetRfidSerialNumberHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// RfidType is a raw int type code.
		/// </summary>
		int RfidType {
			[Register ("getRfidType", "()I", "GetGetRfidTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This read-only int is bound to getRingerModeInternal. Per-stream volume goes through the
		/// int-keyed stream methods such as GetStreamVolume.
		/// </summary>
		int RingerModeInternal {
			[Register ("getRingerModeInternal", "()I", "GetGetRingerModeInternalHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This int has a get/set pair. As with BackgroundScanTrigger, no range check is applied in
		/// the binding.
		/// </summary>
		int RoamingTrigger {
			[Register ("getRoamingTrigger", "()I", "GetGetRoamingTriggerHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setRoamingTrigger", "(I)V", "GetSetRoamingTrigger_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// The orientation is a raw int. Whether all rotations are allowed is a separate query,
		/// AreAllRotationsAllowed().
		/// </summary>
		int RotationLockOrientation {
			[Register ("getRotationLockOrientation", "()I", "GetGetRotationLockOrientationHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The SDK version is returned as a String, not an int. A numeric comparison needs parsing:
		/// as text, "10" sorts before "9".
		/// </summary>
		string SDKVersion {
			[Register ("getSDKVersion", "()Ljava/lang/String;", "GetGetSDKVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// ScannerType is a per-device int. Per-index details come from GetScannerClass,
		/// GetScannerClassName and GetScannerName, which each take an int.
		/// </summary>
		int ScannerType {
			[Register ("getScannerType", "()I", "GetGetScannerTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The read is a raw int. The write is SetScreenBrightness(bool, int), which takes two
		/// arguments and so can't be a setter. To get a fraction, cast before dividing: with
		/// brightness 128 and maximum 255, 128 / 255 in int arithmetic is 0, while (double)128 /
		/// 255 is about 0.50.
		/// </summary>
		int ScreenBrightness {
			[Register ("getScreenBrightness", "()I", "GetGetScreenBrightnessHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// ScreenBrightnessMax is the read-only upper value to pair with ScreenBrightness. If it
		/// could be zero, a division by it would throw DivideByZeroException in int arithmetic.
		/// </summary>
		int ScreenBrightnessMax {
			[Register ("getScreenBrightnessMax", "()I", "GetGetScreenBrightnessMaxHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The Java setScreenOffTimeout returns a boolean ((I)Z), so writes go through
		/// SetScreenOffTimeout, which reports success. This property is read-only.
		/// </summary>
		int ScreenOffTimeout {
			[Register ("getScreenOffTimeout", "()I", "GetGetScreenOffTimeoutHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// SendDeauthBeforeConnect has a boolean get/set pair with void setter.
		/// </summary>
		bool SendDeauthBeforeConnect {
			[Register ("getSendDeauthBeforeConnect", "()Z", "GetGetSendDeauthBeforeConnectHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setSendDeauthBeforeConnect", "(Z)V", "GetSetSendDeauthBeforeConnect_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// Each sensor property from here on is its own read-only Java getter returning an int type
		/// code, with no enum declared.
		/// </summary>
		int SensorAccelerometerType {
			[Register ("getSensorAccelerometerType", "()I", "GetGetSensorAccelerometerTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// SensorCpuTemperatureType is an int type code like the other sensor getters.
		/// </summary>
		int SensorCpuTemperatureType {
			[Register ("getSensorCpuTemperatureType", "()I", "GetGetSensorCpuTemperatureTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// SensorGyroscopeType is an int type code.
		/// </summary>
		int SensorGyroscopeType {
			[Register ("getSensorGyroscopeType", "()I", "GetGetSensorGyroscopeTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// SensorLightType is an int type code.
		/// </summary>
		int SensorLightType {
			[Register ("getSensorLightType", "()I", "GetGetSensorLightTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// SensorMagneticFieldType is an int type code.
		/// </summary>
		int SensorMagneticFieldType {
			[Register ("getSensorMagneticFieldType", "()I", "GetGetSensorMagneticFieldTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// SensorPressureType is an int type code.
		/// </summary>
		int SensorPressureType {
			[Register ("getSensorPressureType", "()I", "GetGetSensorPressureTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// SensorProximityType is the last sensor getter and is also an int code.
		/// </summary>
		int SensorProximityType {
			[Register ("getSensorProximityType", "()I", "GetGetSensorProximityTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The device serial number is text and separate from BatterySerialNumber and
		/// RfidSerialNumber.
		/// </summary>
		string SerialNumber {
			[Register ("getSerialNumber", "()Ljava/lang/String;", "GetGetSerialNumberHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The mode reads as a String but is written as a bool through SetStyluspenMode, so a value
		/// read here has to be mapped to true or false before it can be written back.
		/// </summary>
		string StyluspenMode {
			[Register ("getStyluspenMode", "()Ljava/lang/String;", "GetGetStyluspenModeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// TouchFirmwareVersion is read-only text.
		/// </summary>
		string TouchFirmwareVersion {
			[Register ("getTouchFirmwareVersion", "()Ljava/lang/String;", "GetGetTouchFirmwareVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This int has a get/set pair. The interface puts no bounds on the value.
		/// </summary>
		int TouchSensitivityValue {
			[Register ("getTouchSensitivityValue", "()I", "GetGetTouchSensitivityValueHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setTouchSensitivityValue", "(I)V", "GetSetTouchSensitivityValue_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// TouchType is a raw int type code.
		/// </summary>
		int TouchType {
			[Register ("getTouchType", "()I", "GetGetTouchTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This int has a get/set pair and no bounds in the binding. VibrateOnTouchEnabled below is
		/// a separate boolean and is not derived from this value.
		/// </summary>
		int VibrateIntensity {
			[Register ("getVibrateIntensity", "()I", "GetGetVibrateIntensityHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setVibrateIntensity", "(I)V", "GetSetVibrateIntensity_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// VibrateOnTouchEnabled has a boolean get/set pair.
		/// </summary>
		bool VibrateOnTouchEnabled {
			[Register ("getVibrateOnTouchEnabled", "()Z", "GetGetVibrateOnTouchEnabledHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setVibrateOnTouchEnabled", "(Z)V", "GetSetVibrateOnTouchEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// The C# name keeps the capitalised WLAN from the Java getWLANPowerSaveMode and
		/// setWLANPowerSaveMode.
		/// </summary>
		bool WLANPowerSaveMode {
			[Register ("getWLANPowerSaveMode", "()Z", "GetGetWLANPowerSaveModeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setWLANPowerSaveMode", "(Z)V", "GetSetWLANPowerSaveMode_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// This read-only int is the access-point state. IsWifiApEnabled gives the boolean view
		/// through a different Java getter.
		/// </summary>
		int WifiApState {
			[Register ("getWifiApState", "()I", "GetGetWifiApStateHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// WifiConfigurationDataVersion, WifiDriverVersion and WifiFirmwareVersion are three
		/// distinct text getters.
		/// </summary>
		string WifiConfigurationDataVersion {
			[Register ("getWifiConfigurationDataVersion", "()Ljava/lang/String;", "GetGetWifiConfigurationDataVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		string WifiDriverVersion {
			[Register ("getWifiDriverVersion", "()Ljava/lang/String;", "GetGetWifiDriverVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		string WifiFirmwareVersion {
			[Register ("getWifiFirmwareVersion", "()Ljava/lang/String;", "GetGetWifiFirmwareVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The IP address is returned as text, so converting it to an IPAddress needs a parse that
		/// can fail.
		/// </summary>
		string WifiIpAddress {
			[Register ("getWifiIpAddress", "()Ljava/lang/String;", "GetGetWifiIpAddressHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// The Wi-Fi MAC address is separate from BluetoothMacAddress.
		/// </summary>
		string WifiMacAddress {
			[Register ("getWifiMacAddress", "()Ljava/lang/String;", "GetGetWifiMacAddressHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This int has a get/set pair. Unlike the radio's enabled state, this policy can be
		/// assigned directly.
		/// </summary>
		int WifiSleepPolicy {
			[Register ("getWifiSleepPolicy", "()I", "GetGetWifiSleepPolicyHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
			[Register ("setWifiSleepPolicy", "(I)V", "GetSetWifiSleepPolicy_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] set;
		}

		/// <summary>
		/// WifiState and WifiStatus are two different Java getters. Turning the radio on or off is
		/// done through SetWifiEnabled(bool), which returns a boolean.
		/// </summary>
		int WifiState {
			[Register ("getWifiState", "()I", "GetGetWifiStateHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// WifiStatus is its own int getter, so a value read here and a value read from WifiState
		/// need not agree.
		/// </summary>
		int WifiStatus {
			[Register ("getWifiStatus", "()I", "GetGetWifiStatusHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// WifiType is a raw int type code.
		/// </summary>
		int WifiType {
			[Register ("getWifiType", "()I", "GetGetWifiTypeHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}

		/// <summary>
		/// This is the last property. The members after it carry Register on the method itself,
		/// with the same name/signature/connector layout, and take positional p-numbered
		/// parameters.
		/// </summary>
		string XloaderImageVersion {
			[Register ("getXloaderImageVersion", "()Ljava/lang/String;", "GetGetXloaderImageVersionHandler:Device.Common.IDeviceServiceInvoker, JarBinding")] get;
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='adjustStreamVolume' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("adjustStreamVolume", "(III)V", "GetAdjustStreamVolume_IIIHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void AdjustStreamVolume (int p0, int p1, int p2);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='areAllRotationsAllowed' and count(parameter)=0]"
		[Register ("areAllRotationsAllowed", "()Z", "GetAreAllRotationsAllowedHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool AreAllRotationsAllowed ();


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='deletePackage' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='android.content.pm.IPackageDeleteObserver'] and parameter[3][@type='int']]"
		[Register ("deletePackage", "(Ljava/lang/String;Landroid/content/pm/IPackageDeleteObserver;I)V", "GetDeletePackage_Ljava_lang_String_Landroid_content_pm_IPackageDeleteObserver_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void DeletePackage (string p0, global::Android.Content.PM.IPackageDeleteObserver p1, int p2);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='get24GHzChannelList' and count(parameter)=0]"
		[Register ("get24GHzChannelList", "()[I", "GetGet24GHzChannelListHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		int[] Get24GHzChannelList ();


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='get5GHzChannelList' and count(parameter)=0]"
		[Register ("get5GHzChannelList", "()[I", "GetGet5GHzChannelListHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		int[] Get5GHzChannelList ();


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='getCameraFirmwareVersion' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getCameraFirmwareVersion", "(Ljava/lang/String;)Ljava/lang/String;", "GetGetCameraFirmwareVersion_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		string GetCameraFirmwareVersion (string p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='getCustomerMfgData' and count(parameter)=0]"
		[Register ("getCustomerMfgData", "()[B", "GetGetCustomerMfgDataHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		byte[] GetCustomerMfgData ();


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='getEnabledOtherSounds' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getEnabledOtherSounds", "(I)I", "GetGetEnabledOtherSounds_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		int GetEnabledOtherSounds (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='getLastAudibleStreamVolume' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getLastAudibleStreamVolume", "(I)I", "GetGetLastAudibleStreamVolume_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		int GetLastAudibleStreamVolume (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='getModuleName' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getModuleName", "(I)Ljava/lang/String;", "GetGetModuleName_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		string GetModuleName (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='getRfidSamInfo' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getRfidSamInfo", "(I)Ljava/lang/String;", "GetGetRfidSamInfo_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		string GetRfidSamInfo (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='getScannerClass' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getScannerClass", "(I)I", "GetGetScannerClass_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		int GetScannerClass (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='getScannerClassName' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getScannerClassName", "(I)Ljava/lang/String;", "GetGetScannerClassName_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		string GetScannerClassName (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='getScannerName' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getScannerName", "(I)Ljava/lang/String;", "GetGetScannerName_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		string GetScannerName (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='getStreamMaxVolume' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getStreamMaxVolume", "(I)I", "GetGetStreamMaxVolume_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		int GetStreamMaxVolume (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='getStreamVolume' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getStreamVolume", "(I)I", "GetGetStreamVolume_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		int GetStreamVolume (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='hasUserRestriction' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("hasUserRestriction", "(Ljava/lang/String;)Z", "GetHasUserRestriction_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool HasUserRestriction (string p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='isApplicationHidden' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("isApplicationHidden", "(Ljava/lang/String;)Z", "GetIsApplicationHidden_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool IsApplicationHidden (string p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='isStreamAffectedByRingerMode' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("isStreamAffectedByRingerMode", "(I)Z", "GetIsStreamAffectedByRingerMode_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool IsStreamAffectedByRingerMode (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='isStreamMute' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("isStreamMute", "(I)Z", "GetIsStreamMute_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool IsStreamMute (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='isUninstallBlocked' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("isUninstallBlocked", "(Ljava/lang/String;)Z", "GetIsUninstallBlocked_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool IsUninstallBlocked (string p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='lockNow' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("lockNow", "(Z)V", "GetLockNow_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void LockNow (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='reboot' and count(parameter)=3 and parameter[1][@type='boolean'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='boolean']]"
		[Register ("reboot", "(ZLjava/lang/String;Z)V", "GetReboot_ZLjava_lang_String_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void Reboot (bool p0, string p1, bool p2);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='set24GHzChannelList' and count(parameter)=1 and parameter[1][@type='int[]']]"
		[Register ("set24GHzChannelList", "([I)V", "GetSet24GHzChannelList_arrayIHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void Set24GHzChannelList (int[] p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='set5GHzChannelList' and count(parameter)=1 and parameter[1][@type='int[]']]"
		[Register ("set5GHzChannelList", "([I)V", "GetSet5GHzChannelList_arrayIHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void Set5GHzChannelList (int[] p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setApplicationEnabledSetting' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("setApplicationEnabledSetting", "(Ljava/lang/String;I)V", "GetSetApplicationEnabledSetting_Ljava_lang_String_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetApplicationEnabledSetting (string p0, int p1);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setApplicationHidden' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='boolean']]"
		[Register ("setApplicationHidden", "(Ljava/lang/String;Z)Z", "GetSetApplicationHidden_Ljava_lang_String_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool SetApplicationHidden (string p0, bool p1);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setCountryCode' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='boolean']]"
		[Register ("setCountryCode", "(Ljava/lang/String;Z)V", "GetSetCountryCode_Ljava_lang_String_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetCountryCode (string p0, bool p1);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setCustomerMfgData' and count(parameter)=1 and parameter[1][@type='byte[]']]"
		[Register ("setCustomerMfgData", "([B)Z", "GetSetCustomerMfgData_arrayBHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool SetCustomerMfgData (byte[] p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setCustomerMfgStringData' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setCustomerMfgStringData", "(Ljava/lang/String;)Z", "GetSetCustomerMfgStringData_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool SetCustomerMfgStringData (string p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setEnabledOtherSounds' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("setEnabledOtherSounds", "(II)V", "GetSetEnabledOtherSounds_IIHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetEnabledOtherSounds (int p0, int p1);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setExpansion3p3vPower' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setExpansion3p3vPower", "(Z)V", "GetSetExpansion3p3vPower_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetExpansion3p3vPower (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setExpansion5vPower' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setExpansion5vPower", "(Z)V", "GetSetExpansion5vPower_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetExpansion5vPower (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setExpansionGpio' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setExpansionGpio", "(Z)V", "GetSetExpansionGpio_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetExpansionGpio (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setGpsAlwaysOff' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setGpsAlwaysOff", "(Z)V", "GetSetGpsAlwaysOff_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetGpsAlwaysOff (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setGpsAlwaysOn' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setGpsAlwaysOn", "(Z)V", "GetSetGpsAlwaysOn_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetGpsAlwaysOn (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setGpsPower' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setGpsPower", "(Z)V", "GetSetGpsPower_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetGpsPower (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setMockLocationApp' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setMockLocationApp", "(Ljava/lang/String;)Z", "GetSetMockLocationApp_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool SetMockLocationApp (string p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setNfcEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setNfcEnabled", "(Z)I", "GetSetNfcEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		int SetNfcEnabled (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setNonMarketAppsAllowed' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setNonMarketAppsAllowed", "(Z)Z", "GetSetNonMarketAppsAllowed_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool SetNonMarketAppsAllowed (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setRotationLock' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setRotationLock", "(Z)V", "GetSetRotationLock_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetRotationLock (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setScreenBrightness' and count(parameter)=2 and parameter[1][@type='boolean'] and parameter[2][@type='int']]"
		[Register ("setScreenBrightness", "(ZI)V", "GetSetScreenBrightness_ZIHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetScreenBrightness (bool p0, int p1);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setScreenOffTimeout' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setScreenOffTimeout", "(I)Z", "GetSetScreenOffTimeout_IHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool SetScreenOffTimeout (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setStreamVolume' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("setStreamVolume", "(III)V", "GetSetStreamVolume_IIIHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetStreamVolume (int p0, int p1, int p2);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setStyluspenMode' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setStyluspenMode", "(Z)V", "GetSetStyluspenMode_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetStyluspenMode (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setUninstallBlocked' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='boolean']]"
		[Register ("setUninstallBlocked", "(Ljava/lang/String;Z)V", "GetSetUninstallBlocked_Ljava_lang_String_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetUninstallBlocked (string p0, bool p1);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setUserRestriction' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='boolean']]"
		[Register ("setUserRestriction", "(Ljava/lang/String;Z)V", "GetSetUserRestriction_Ljava_lang_String_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		void SetUserRestriction (string p0, bool p1);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setWifiApEnabled' and count(parameter)=2 and parameter[1][@type='android.net.wifi.WifiConfiguration'] and parameter[2][@type='boolean']]"
		[Register ("setWifiApEnabled", "(Landroid/net/wifi/WifiConfiguration;Z)Z", "GetSetWifiApEnabled_Landroid_net_wifi_WifiConfiguration_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool SetWifiApEnabled (global::Android.Net.Wifi.WifiConfiguration p0, bool p1);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='setWifiEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setWifiEnabled", "(Z)Z", "GetSetWifiEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool SetWifiEnabled (bool p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IDeviceService']/method[@name='writeBytesToSystemFile' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='byte[]']]"
		[Register ("writeBytesToSystemFile", "(Ljava/lang/String;[B)Z", "GetWriteBytesToSystemFile_Ljava_lang_String_arrayBHandler:Device.Common.IDeviceServiceInvoker, JarBinding")]
		bool WriteBytesToSystemFile (string p0, byte[] p1);
	}

}
