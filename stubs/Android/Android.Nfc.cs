// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Nfc
{
    /// <summary>
    /// The device's NFC reader: declared so that the namespace the parts import stands; they reach NFC through the
    /// plug-in (stubs/NFC) and call nothing here.
    /// </summary>
    public sealed class NfcAdapter : Java.Lang.Object
    {
    }
}
