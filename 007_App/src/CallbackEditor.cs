/*
 * Keeps a network credential and, when the named handler fires, passes it with an empty string to
 * XmlSettingsReader.Register. AttachHandler has to run before the handler can fire.
 */
using System;
using System.Xml;
#pragma warning disable
namespace App {
    
    public class CallbackEditor : SelectableItemPanel {
        
        protected System.Net.NetworkCredential Target;
        
        public CallbackEditor(ControlNode node, XmlElement element) : 
                base(node, element) {
        }
        
        protected void AttachHandler(string name, System.Net.NetworkCredential target) {
            // Set before binding, since OnCompleted reads this field instead of receiving the
            // credential as an argument.
            Target = target;
            BindHandler(name, new System.EventHandler(OnCompleted));
            ConfigureLayout();
        }
        
        protected void OnCompleted(object sender, System.EventArgs e) {
            XmlSettingsReader.Register(Target, "");
        }
    }
}
