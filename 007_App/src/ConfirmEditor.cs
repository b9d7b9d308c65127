/*
 * Builds a selectable panel that binds a primary handler and a file-location source for the
 * receiving folder, then configures its layout. Each binding is skipped when its own boolean
 * attribute is true.
 */
using System;
using System.Xml;
#pragma warning disable
namespace App {
    
    public class ConfirmEditor : SelectableItemPanel {
        
        public ConfirmEditor(ControlNode node, XmlElement element, EventHandler primaryHandler, EventHandler locationHandler) : 
                base(node, element) {
            // Both attribute checks default to false, so an element without either attribute gets
            // both bindings.
            if (!GetBoolAttribute(StringDecoder.DecodeString(117902), false)) {
                BindHandler(StringDecoder.DecodeString(132706), primaryHandler);
            }
            if (!GetBoolAttribute(StringDecoder.DecodeString(117935), false)) {
                String name = ItemNames.GetReceivingFolder();
                FileLocation location = new FileLocation(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427505), name, nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427525));
                BindSource(StringDecoder.DecodeString(95838), location, locationHandler);
            }
            ConfigureLayout();
        }
        
        /// <summary>
        /// Shorthand with no handlers: the bindings still happen, but with null handlers.
        /// </summary>
        public ConfirmEditor(ControlNode node, XmlElement element) : 
                this(node, element, null, null) {
            ConfigureLayout();
        }
    }
}
