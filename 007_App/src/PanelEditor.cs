/*
 * Shows a radio layout inside a picker field and ties it to the parent's view as a tab during
 * construction. It holds no value of its own: SetValue ignores its input and GetValue always
 * returns an empty string. BuildXml adds an attribute when an existing one starts with a given
 * prefix.
 */
using System;
using System.Xml;
#pragma warning disable
namespace App {
    
    public class PanelEditor : PickerFieldBase {
        
        public PanelEditor(ControlNode node, XmlElement element) : 
                base(node, element, ViewHelpers.CreateRadioLayout(node), false) {
            RegisterFlags();
        }
        
        /// <summary>
        /// Ignores the value, so GetValue never returns what was set.
        /// </summary>
        public override void SetValue(string value) {
        }
        
        public void RegisterFlags() {
            ViewHelpers.ConfigureTab(this.MainView, parent.View);
        }
        
        /// <summary>
        /// Direct cast: throws if MainView is not a HostViewBase.
        /// </summary>
        public HostViewBase Panel {
            get {
                return ((HostViewBase)((object)this.MainView));
            }
        }
        
        public override string GetValue() {
            return "";
        }
        
        public override void LayoutItem(int position, int width) {
            arrangeCaptionedWidget(position, this.PrefixView, this.MainView, width, true);
        }
        
        internal void Rebind() {
            Rebind(((TabNode)(this)));
        }
        
        public override XmlElement BuildXml(System.Xml.XmlDocument document) {
            XmlElement result = base.BuildXml(document);
            if (result.GetAttribute(StringDecoder.DecodeString(3100), "").StartsWith(StringDecoder.DecodeString(69831))) {
                result.SetAttribute(StringDecoder.DecodeString(96518), StringDecoder.DecodeString(2359));
            }
            return result;
        }
    }
}
