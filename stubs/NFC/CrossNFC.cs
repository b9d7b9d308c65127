// Stand-in for the NFC plug-in (Plugin.NFC) and the device's NFC reader: the stand-in device has no NFC reader, so no
// tag is ever discovered, read or written. It keeps the handlers, which no tag ever raises.
using System;
using System.Text;

namespace Plugin.NFC
{
    public enum NFCNdefTypeFormat
    {
        WellKnown = 1,
    }

    /// <summary>One NDEF record; the text it carries is its payload read as UTF-8.</summary>
    public class NFCNdefRecord
    {
        public NFCNdefTypeFormat TypeFormat { get; set; }
        public string MimeType { get; set; }
        public byte[] Payload { get; set; }
        public string Message => Payload == null ? null : Encoding.UTF8.GetString(Payload);
    }

    public interface ITagInfo
    {
        string SerialNumber { get; }
        NFCNdefRecord[] Records { get; set; }
    }

    public delegate void NdefMessageReceivedEventHandler(ITagInfo tagInfo);

    public delegate void NdefMessagePublishedEventHandler(ITagInfo tagInfo);

    public delegate void TagDiscoveredEventHandler(ITagInfo tagInfo, bool format);

    public static class NFCUtils
    {
        public static byte[] EncodeToByteArray(string text) => Encoding.UTF8.GetBytes(text);
    }

    public interface INFC
    {
        bool IsAvailable { get; }
        bool IsEnabled { get; }
        bool IsWritingTagSupported { get; }

        event NdefMessageReceivedEventHandler OnMessageReceived;
        event NdefMessagePublishedEventHandler OnMessagePublished;
        event TagDiscoveredEventHandler OnTagDiscovered;
        event EventHandler OnTagDisconnected;

        void StartListening();
        void StartPublishing(bool clearMessage);
        void StopPublishing();
        void PublishMessage(ITagInfo tagInfo);
    }

    /// <summary>The device's reader: there is none, so nothing is available and no tag is in range.</summary>
    class NoReader : INFC
    {
        public bool IsAvailable => false;
        public bool IsEnabled => false;
        public bool IsWritingTagSupported => false;

        public event NdefMessageReceivedEventHandler OnMessageReceived;
        public event NdefMessagePublishedEventHandler OnMessagePublished;
        public event TagDiscoveredEventHandler OnTagDiscovered;
        public event EventHandler OnTagDisconnected;

        public void StartListening()
        {
        }

        public void StartPublishing(bool clearMessage)
        {
        }

        public void StopPublishing()
        {
        }

        /// <summary>The message would wait for a tag to come in range, and none ever does.</summary>
        public void PublishMessage(ITagInfo tagInfo)
        {
        }
    }

    public static class CrossNFC
    {
        static readonly NoReader reader = new NoReader();

        public static INFC Current => reader;

        public static void Init(Android.App.Activity activity)
        {
        }

        /// <summary>An intent an NFC tag started: the device has no reader, so no intent carries a tag.</summary>
        public static void OnNewIntent(Android.Content.Intent intent)
        {
        }
    }
}
