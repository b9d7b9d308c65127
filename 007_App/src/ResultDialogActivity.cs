/*
 * A dialog-styled activity builds a form from layout XML, lets the user edit its upload fields and
 * hands their values back as an XML element through the application's generic cache. Layout and
 * size come either from constructor arguments or from intent parameters that SetupLayout reads
 * during OnCreate. BuildForm then loads the first form section, adds a close button when needed,
 * pre-fills fields and styles the header. The result is built and published on every pause and
 * again when the close button is clicked. As an IResultDocument, most members return fixed values,
 * while Substitute and GetXml do real work.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using nornedex.General;

using Android.App; 
using Android.Content;
using Android.OS; 
using Android.Runtime; 
using Android.Util; 
using Android.Webkit; 
using Android.Widget; 
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content.PM;
using Color = Android.Graphics.Color;
using static Android.Views.ViewGroup;
using Android.Support.V4.Content;
using nornedex.General.Forms;
using Android.Support.V4.View;
using System.Runtime.InteropServices;
using App;
using Android.Support.V7.App;

namespace App
{
    /// <summary>
    /// Listing these configuration changes lets Android deliver rotation, screen-size and keyboard
    /// changes without recreating the activity, so OnCreate and BuildForm do not run again on
    /// rotation.
    /// </summary>
    [Activity(Theme = "@style/magic5Dialog", ConfigurationChanges=Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class ResultDialogActivity:SettingsActivity,IValueSource,IResultDocument {

        /// <summary>
        /// Direct-construction path: the layout is parsed and the form is built at once. The
        /// parameterless constructor instead leaves both to OnCreate.
        /// </summary>
        public ResultDialogActivity(string layoutName,string caption,int width,int height,string layoutXml,int initialPageIndex) : base(layoutName,null,caption,true,width,height) {
            if(!string.IsNullOrEmpty(layoutXml)) {
                layoutDocument=new XmlDocument();
                layoutDocument.LoadXml(layoutXml);
            }

            pageIndex=initialPageIndex;
            BuildForm(); 
        }

        /// <summary>
        /// Preserve keeps this constructor through linking so the Android runtime can instantiate
        /// the activity from an intent.
        /// </summary>
        [Android.Runtime.PreserveAttribute()]
        public ResultDialogActivity() {
        }

        /// <summary>
        /// Like Width and Height, this stays at -1 until the constructor or SetupLayout assigns it.
        /// </summary>
        public int PageIndex {
            get { return pageIndex; }
        }

        public int Width {
            get { return width; }
        }

        public int Height {
            get { return height; }
        }

        private void BuildForm() {
            FormSection w=(FormSection)Bridge.Children[0];
            
            w.Load(layoutDocument.DocumentElement,false);

            // The generic result is initialised with null and then read back. The cached document,
            // or null, becomes resultDocument, which BuildResult later needs to create elements.
            // Both SetProperty calls record its XML, or a fixed placeholder when it is null.
            nornedex.General.Forms.ConfiguredApplication.theApp.GenericCache.InitialiseGenericResult(null);
            SetProperty(StringDecoder.DecodeString(3232)
                ,string.Format(StringDecoder.DecodeString(90565),
                    nornedex.General.Forms.ConfiguredApplication.theApp.GenericCache.GenericResult==null?StringDecoder.DecodeString(90602):nornedex.General.Forms.ConfiguredApplication.theApp.GenericCache.GenericResult.OuterXml));
            resultDocument=nornedex.General.Forms.ConfiguredApplication.theApp.GenericCache.GenericResult;

            SetProperty(StringDecoder.DecodeString(3232),
                string.Format(StringDecoder.DecodeString(90611),resultDocument==null?StringDecoder.DecodeString(90602):resultDocument.OuterXml));

            // The close button is added by default. It is left out only when a layout exists and
            // either of the two XPath selections matches at least one node.
            bool b=true;
            if(layoutDocument!=null && (layoutDocument.SelectNodes(StringDecoder.DecodeString(90684)).Count>0 || layoutDocument.SelectNodes(StringDecoder.DecodeString(90824)).Count>0)) {
                b=false;
            }
            if(b) {
                // The button is attached to the last child of the section, with OnCloseClicked as
                // its handler.
                XmlElement e=GetConfigElement(StringDecoder.DecodeString(90966));
                e.SetAttribute(StringDecoder.DecodeString(68316),StringDecoder.DecodeString(90979));
                ((ControlNode)w.Children[w.Children.Count-1]).AddButtonElement(e,new  EventHandler(OnCloseClicked));
            }      

            // Pre-fill pass: each upload field with a non-empty value in the read attribute gets
            // that value. A missing attribute reads as null and is skipped.
            foreach(ConfigurableNode section in w.Children) {
                foreach(ConfigurableNode child in ((ControlNode)section).Children) {
                    if((TabNode)child is UploadFieldBase) {
                        UploadFieldBase field=(UploadFieldBase)child;
                        string value=field.ReadAttribute(StringDecoder.DecodeString(65227),null);
                        if(!string.IsNullOrEmpty(value)) {
                            field.SetValue(value);
                        }
                    }                    
                }
            }

            // Arrange and Refresh run after every control and value is in place, so the drawn form
            // includes the close button and the pre-filled values.
            w.Arrange();
            w.Refresh();
            
            // The header is found by a tag equal to BaseUrl. Its parent gets a background colour
            // only if it has none, and a text header is set to 20sp in the yellow colour.
            View headerView=ViewHelpers.FindViewByTag(this.Window.DecorView,BaseUrl);
            if(headerView!=null) {
                ViewHelpers.SetBackgroundColorIfEmpty(headerView.Parent as View,new Color(headerView.Resources.GetColor(Resource.Color.Magic5BlueColour)));
                if(headerView is TextView) {
                    ((TextView)headerView).SetTextSize(ComplexUnitType.Sp,20.0f);
                    ((TextView)headerView).SetTextColor(new Color(((TextView)headerView).Resources.GetColor(Resource.Color.Magic5YellowColour)));
                }
            }            
        }

        /// <summary>
        /// Runtime path: intent parameters must be loaded before BuildForm. Validation runs only
        /// when validatePages is positive, so the -1 default skips it.
        /// </summary>
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            SetupLayout(ViewHelpers.GetIntentParameters(this));            
            BuildForm();
			if(validatePages>0) {
                bool b=nornedex.General.Forms.ConfiguredApplication.theApp.ValidatePages(this,validatePages,null);
            }
        }

        /// <summary>
        /// Publishing on every pause means leaving by back, home or another activity still hands
        /// values back. A close click publishes once in its handler and again on the pause that
        /// follows.
        /// </summary>
        protected override void OnPause() {
            base.OnPause();
            ReturnResult();            
        }
        
        protected override bool AllowsUpNavigation {
			get { return true;}
		}

        /// <summary>
        /// The built element goes to the cache as the popup result. Cached items owned by the empty
        /// Guid are then flushed.
        /// </summary>
        protected void ReturnResult() {
            System.Xml.XmlElement w=BuildResult();
            nornedex.General.Forms.ConfiguredApplication.theApp.GenericCache.SetPopupResult(w);
            
            nornedex.General.Forms.ConfiguredApplication.Instance.FlushByOwner(System.Guid.Empty);
        }

        protected override void OnActivityResult(int requestCode,Android.App.Result resultCode, Android.Content.Intent data) {
            base.OnActivityResult(requestCode,resultCode,data);
            HandleActivityResult(requestCode,resultCode);
        }

        private void HandleActivityResult(int requestCode,Android.App.Result resultCode) {
        }

        /// <summary>
        /// When parameters is not null, the four integers are unboxed directly, so each key must be
        /// present and hold a boxed int. A null table leaves the -1 defaults in place.
        /// </summary>
        protected virtual void SetupLayout(Hashtable parameters) {
			if(parameters!=null) {
                string layoutXml=(string)parameters[StringDecoder.DecodeString(90988)];
                if(!string.IsNullOrEmpty(layoutXml)) {
                    layoutDocument=new System.Xml.XmlDocument();
                    layoutDocument.LoadXml(layoutXml);
                }
                validatePages=(int)parameters[StringDecoder.DecodeString(91019)];
                pageIndex=(int)parameters[StringDecoder.DecodeString(91078)];
                height=(int)parameters[StringDecoder.DecodeString(63562)];
                width=(int)parameters[StringDecoder.DecodeString(91101)];
                               
            }
		}
                
        private void OnCloseClicked(object sender,System.EventArgs e) {
			ReturnResult();
            ViewHelpers.FinishActivity(this,Android.App.Result.Ok);
        }

        /// <summary>
        /// The wrapper and every child are created from resultDocument, so they belong to the same
        /// document and can be appended. For example, a section with two upload fields and one
        /// TextPreference2 produces a wrapper with two children.
        /// </summary>
        private XmlElement BuildResult() {
            SetProperty(StringDecoder.DecodeString(3232),
                string.Format(StringDecoder.DecodeString(91122),resultDocument==null?StringDecoder.DecodeString(90602):resultDocument.OuterXml));
            XmlElement w=resultDocument.CreateElement(StringDecoder.DecodeString(90554));
            foreach(ConfigurableNode section in ((FormSection)Bridge.Children[0]).Children) {
                foreach(ConfigurableNode child in ((ControlNode)section).Children) {                
                    TabNode node=(TabNode)child;
                    if(node is UploadFieldBase && !(node is TextPreference2)) {
                        UploadFieldBase field=(UploadFieldBase)node;
                        XmlElement element=field.BuildXml(resultDocument);
                        w.AppendChild(element);
                    }
                }
            }
            return w;
        }

        /// <summary>
        /// Each property access wraps a method in a new delegate; nothing is cached between calls.
        /// </summary>
        FormattedGetter IValueSource.Formatted { 
            get { return new FormattedGetter(GetDisplayText); } 
        }
        TextGetter IValueSource.Text { 
            get { return new TextGetter(GetDisplayText); } 
        }
        DecimalSubItemGetter IValueSource.DecimalSubItem { 
            get { return new DecimalSubItemGetter(GetPrice); } 
        }
        IntSubItemGetter IValueSource.IntSubItem { 
            get { return new IntSubItemGetter(CalculateTotal); } 
        }
        FormatGetter IValueSource.Format { 
            get { return new FormatGetter(ExpandTemplate); } 
        }
        DecimalGetter IValueSource.Decimal { 
            get { return new DecimalGetter(GetDecimalValue); } 
        }
        IntGetter IValueSource.Int { 
            get { return new IntGetter(GetIntValue); } 
        }
        /// <summary>
        /// This and most following IResultDocument members return fixed values: null, -1, the empty
        /// Guid or an empty string.
        /// </summary>
        object IResultDocument.GetValue(int index,string key,int row) {
            return null;
        }
        int IResultDocument.GetInstanceCount() {
            return -1;
        }
        int IResultDocument.GetPageCount() {
            return -1;
        }
        System.String IResultDocument.Localize(string name) {
            return null;
        }
        System.Guid IResultDocument.GetDocumentId() {
            return Guid.Empty;
        }

        /// <summary>
        /// defaultValue is not used; the text is resolved through ReadString.
        /// </summary>
        System.String IResultDocument.Substitute(System.String text,System.String defaultValue) {
            return ReadString(text);
        }
        System.String IResultDocument.FormatText(System.String key) {
            return "";
            
        }
        System.String IResultDocument.FormatText(System.String key, int index) {
            return "";
        }
        /// <summary>
        /// This returns the cached document captured in BuildForm, not the element built by
        /// BuildResult.
        /// </summary>
        XmlDocument IResultDocument.GetXml() {
            return resultDocument;
        }
        private XmlDocument resultDocument;
        private XmlDocument layoutDocument;   
        private NumberSetting numberSetting;
        private PanelEditor panelEditor; 

        /// <summary>
        /// -1 marks each value as unset. For validatePages, any value of zero or less means no
        /// validation in OnCreate.
        /// </summary>
        private int validatePages=-1;
		private int pageIndex=-1;
        private int width=-1;
        private int height=-1;
	}
}
