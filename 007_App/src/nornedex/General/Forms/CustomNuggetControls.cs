/*
 * Defines labels built on HostView that can put back a stored text. PrimaryNuggetLabel stores the
 * text through InitText, which also shows it, and Restore calls RestoreText to show it again.
 * SecondaryNuggetLabel shows nothing until a caller sets OriginalText and RestoreText then runs.
 * The constructors that take an AlertLevel cast it to int and pass it to HostView as defStyle,
 * which picks the font styling. Static methods map AlertLevel and SwitchState values to resource
 * ids, with a default id for any other value.
 */
using App;

namespace nornedex.General.Forms
{
    public class PrimaryNuggetLabel : HostView
    {
        public PrimaryNuggetLabel(global::Android.Content.Context context, global::Android.Util.IAttributeSet atts) : base(context, atts)
        {
        }
        
        public PrimaryNuggetLabel(global::Android.Content.Context context, string originalText, global::Android.Util.IAttributeSet atts, int defStyle) : base(context, atts, defStyle)
        {
            InitText(originalText);
        }
        
        /// <summary>
        /// The AlertLevel is passed as its numeric value, which HostView's switch reads as
        /// defStyle.
        /// </summary>
        public PrimaryNuggetLabel(global::Android.Content.Context context, string originalText, AlertLevel labelDisplayType) : this(context, originalText, (global::Android.Util.IAttributeSet) null, (int) labelDisplayType)
        {
            InitText(originalText);
        }
        
        public static int ResourceFromLabelDisplayType(AlertLevel displayType)
        {
            // Notice, Warning, Severe and Critical each have their own id; every other value gets
            // the default.
            switch (displayType)
            {
                case AlertLevel.Notice:
                    return 2131361831;
                case AlertLevel.Warning:
                    return 2131361832;
                case AlertLevel.Severe:
                    return 2131361827;
                case AlertLevel.Critical:
                    return 2131361845;
                default:
                    return 2131361830;
            }
        }

        public static int ResourceFromButtonDisplayType(SwitchState displayType)
        {
            // Only On gets its own id; every other state shares the default.
            switch (displayType)
            {
                case SwitchState.On:
                    return 2131361820;
                default:
                    return 2131361821;
            }
        }

        private string m_originalText;

        public void InitText(string originalText)
        {
            // Stored before the text is shown so that RestoreText can show the same text later.
            m_originalText = originalText;
            ViewHelpers.SetTextViewText(this, originalText);
        }
        
        protected override void RestoreText()
        {
            // After the two-argument constructor InitText has not run, so the field is null; null
            // is not "" and takes the first branch.
            if (m_originalText != "")
            {
                ViewHelpers.SetTextViewText(this, m_originalText);
            }
            else
            {
                Text = "";
            }
        }
        
        /// <summary>
        /// A public way in, since RestoreText is protected.
        /// </summary>
        public void Restore()
        {
            RestoreText();
        }
    }

    /// <summary>
    /// Adds no members; both constructors forward to PrimaryNuggetLabel unchanged.
    /// </summary>
    public class GradientPrimaryNuggetLabel : PrimaryNuggetLabel
    {
        public GradientPrimaryNuggetLabel(global::Android.Content.Context context, global::Android.Util.IAttributeSet atts) : base(context, atts)
        {
        }
        
        public GradientPrimaryNuggetLabel(global::Android.Content.Context context, string originalText, App.AlertLevel displayType) : base(context, originalText, displayType)
        {
        }
    }
	
    public class SecondaryNuggetLabel : HostView
    {
        public SecondaryNuggetLabel(global::Android.Content.Context context, global::Android.Util.IAttributeSet atts) : base(context, atts)
        {
        }
        
        /// <summary>
        /// Like PrimaryNuggetLabel, the AlertLevel reaches HostView's style switch as defStyle, but
        /// no text is stored here.
        /// </summary>
        public SecondaryNuggetLabel(global::Android.Content.Context context, AlertLevel labelDisplayType) : base(context, (global::Android.Util.IAttributeSet) null, (int) labelDisplayType)
        {
        }
        
        public static int ResourceFromLabelDisplayType(AlertLevel displayType)
        {
            // Only three levels have their own id; Critical gets the default here, unlike in
            // PrimaryNuggetLabel.
            switch (displayType)
            {
                case AlertLevel.Notice:
                    return 2131361871;
                case AlertLevel.Warning:
                    return 2131361872;
                case AlertLevel.Severe:
                    return 2131361869;
                default:
                    return 2131361870;
            }
        }
        
        private string m_originalText;

        protected override void RestoreText()
        {
            // Shows the stored text exactly as it is, null included if OriginalText was never set.
            Text = OriginalText;
        }

        /// <summary>
        /// Setting this does not change the text on screen; only RestoreText shows it.
        /// </summary>
        public string OriginalText
        {
            get { return m_originalText; }
            set { m_originalText = value; }
        }
    }
}
