/*
 * Defines a settings page activity that builds its form from configuration and, on its done event,
 * stores a stage and a value in preferences and closes, plus a JPEG compressor for image bytes.
 * PageActivity runs Initialise either from its parameterized constructor or, when Android creates
 * it, from OnCreate after the SetupLayout hook. ImageCompressor holds size and quality limits.
 * Compress decodes the bytes to a bitmap, then either lowers JPEG quality step by step until the
 * output fits a kilobyte limit, re-encodes once at a fixed quality, or returns the input
 * unchanged.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using nornedex.General.Forms;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using static Android.Graphics.Bitmap;

namespace App
{
    /// <summary>
    /// Android delivers these configuration changes to the running activity instead of destroying
    /// and recreating it, so the initialised form survives rotation or a locale switch.
    /// </summary>
    [Activity(
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Locale)]
    public class PageActivity : SettingsActivity
    {
        public PageActivity(string sessionId, string applicationName, string applicationId, XmlElement applicationXml,
              int minRecordsPerPage, int maxRecordsPerPage)
          : base(sessionId, applicationName, applicationId, false, minRecordsPerPage, maxRecordsPerPage)
        {
            this.Initialise();
        }

        /// <summary>
        /// The parameterless constructor must survive linking because Android instantiates the
        /// activity through it; setup then happens in OnCreate.
        /// </summary>
        [PreserveAttribute]
        public PageActivity() { }

        void Initialise()
        {
            // Expects the bridge's first child to be a FormSection, whose own first child must be
            // a ControlNode.
            var section = (FormSection)Bridge.Children[0];
            var categories = ConfigSource.SelectElement(
                string.Format(StringDecoder.DecodeString(93383), StringDecoder.DecodeString(93424)));

            // The category element's attributes are adjusted only when the configuration contains
            // it.
            if (categories != null)
            {
                categories.SetAttribute(StringDecoder.DecodeString(93455), StringDecoder.DecodeString(93474));
                categories.SetAttribute(StringDecoder.DecodeString(93499), StringDecoder.DecodeString(2359));
            }

            var controlNode = section.Children[0] as ControlNode;
            // At least two matching nodes must exist, since both Item(0) and Item(1) are parsed.
            TabNode firstTemplate = controlNode.ParseElement((XmlElement)GetNodes(StringDecoder.DecodeString(93546)).Item(0));
            TabNode secondTemplate = controlNode.ParseElement((XmlElement)GetNodes(StringDecoder.DecodeString(93546)).Item(1));

            RegisterEvent(ConfiguredApplication.Instance.GetResourceString(2131427464), new EventHandler(this.OnDoneClicked));

            // Arrange comes before Refresh so the refresh draws the section in its new
            // arrangement.
            section.Arrange();
            section.Refresh();
        }

        private void OnDoneClicked(object sender, EventArgs e)
        {
            // Preferences are written before FinishActivity so the stage and value are set by the
            // time this page closes.
            Preferences.Kind = ScoringStage.Stage2;
            Preferences.Value = ParseInt(StringDecoder.DecodeString(74733));
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232),
                StringDecoder.DecodeString(93599) + ParseInt(StringDecoder.DecodeString(74733)).ToString());
            ViewHelpers.FinishActivity(this);
        }

        /// <summary>
        /// Returning false turns off up navigation for this page.
        /// </summary>
        protected override bool AllowsUpNavigation
        {
            get { return false; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // SetupLayout runs before Initialise, so subclasses can prepare the layout from the
            // intent parameters before the form is built.
            SetupLayout(ViewHelpers.GetIntentParameters(this));
            Initialise();
        }

        protected virtual void SetupLayout(Hashtable parameters)
        {
        }
    }

    public class ImageCompressor
    {
        private int maxWidth;
        private int maxHeight;
        private int jpegQuality;
        private int maxSizeKb;
        private bool enabled;
        private int qualityStep;
        private int minimumQuality;
        private int maxAttempts;
        private bool showProgress;

        public ImageCompressor(int maxWidth, int maxHeight,
            int jpegQuality, int maxSizeKb, bool enabled,
            int qualityStep, int minimumQuality, int maxAttempts, bool showProgress)
        {
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;
            // A quality of -1 means no fixed re-encoding; it is stored as 100, which
            // NeedsCompression and Compress treat as leaving quality alone.
            this.jpegQuality = (jpegQuality == -1 ? 100 : jpegQuality);
            this.maxSizeKb = maxSizeKb;
            this.enabled = enabled;
            this.qualityStep = qualityStep;
            this.minimumQuality = minimumQuality;
            this.maxAttempts = maxAttempts;
            this.showProgress = showProgress;
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public int MaxSizeKb
        {
            get { return maxSizeKb; }
            set { maxSizeKb = value; }
        }

        public int JpegQuality
        {
            get { return jpegQuality; }
            // Unlike the constructor, this setter does not map -1 to 100.
            set { jpegQuality = value; }
        }

        public int MaxHeight
        {
            get { return maxHeight; }
            set { maxHeight = value; }
        }

        public int MaxWidth
        {
            get { return maxWidth; }
            set { maxWidth = value; }
        }

        public byte[] Compress(LocationActivity activity, byte[] imageToCompress)
        {
            using (Bitmap bmp = ViewHelpers.DecodeBitmapWithOptions(imageToCompress, this))
            {
                if (bmp != null)
                {
                    // A positive size limit takes precedence over the fixed quality branch below.
                    if (maxSizeKb > 0)
                    {
                        var len = bmp.ByteCount / 1024;
                        int quality = 100;
                        Toast.MakeText(activity, StringDecoder.DecodeString(93690) + len.ToString(), ToastLength.Short).Show();

                        // A step or minimum of zero or less falls back to 20. With a step of 30
                        // and a minimum of 20, quality goes 100, 70, 40, 20, because Math.Max
                        // raises 10 to the minimum.
                        int reductionStep = (qualityStep > 0 ? qualityStep : 20);
                        int lowestQuality = (minimumQuality <= 0 ? 20 : minimumQuality);

                        MemoryStream memory = new MemoryStream();
                        bool compress = bmp.Compress(CompressFormat.Jpeg, 100, memory);

                        // The first check uses the decoded bitmap's byte count. If that already
                        // fits, the quality-100 encoding is returned. The loop also stops once
                        // quality reaches the minimum, even if the output is still too large.
                        while (len > maxSizeKb && quality > lowestQuality)
                        {
                            memory = new MemoryStream();

                            quality = Math.Max(quality - reductionStep, lowestQuality);
                            compress = bmp.Compress(CompressFormat.Jpeg, quality, memory);

                            len = (int)(memory.Length / 1024);
                            Toast.MakeText(activity, StringDecoder.DecodeString(93690) + len.ToString()
                                + StringDecoder.DecodeString(93733) + quality.ToString(), ToastLength.Short).Show();
                        }

                        return memory.ToArray();
                    }
                    // Only a quality strictly between 0 and 100 triggers a single re-encode.
                    if (jpegQuality > 0 && jpegQuality < 100)
                    {
                        MemoryStream memory = new MemoryStream();
                        bool result = bmp.Compress(CompressFormat.Jpeg, jpegQuality, memory);
                        return memory.ToArray();
                    }
                }
            }

            //Fall back method if nothing else works
            return imageToCompress;
        }

        public bool NeedsCompression
        {
            get
            {
                // Returns false only when both dimensions are zero or less, quality is 100 and
                // there is no positive size limit. Any other setting reports that compression is
                // needed.
                if (maxWidth <= 0)
                {
                    if (maxHeight <= 0 && jpegQuality == 100)
                        return maxSizeKb > 0;
                }

                return true;
            }
        }

        public int MaxAttempts
        {
            get { return maxAttempts; }
            set { maxAttempts = value; }
        }

        public bool ShowProgress
        {
            get { return showProgress; }
            set { showProgress = value; }
        }
    }
}
