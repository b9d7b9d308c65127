/*
 * Pairs an XML element with an event handler in a mutable holder. The constructor routes both
 * values through the public setters, and the class only stores and returns them, with no check for
 * null.
 */
using System;
using System.Xml;

namespace App {
    public class ElementBinding {
        private System.Xml.XmlElement element;
        private System.EventHandler handler;
        public ElementBinding(System.Xml.XmlElement element, System.EventHandler handler) {
            Element = element;
            Handler = handler;
        }
        public System.Xml.XmlElement Element {
            get {
                return element;
            }
            set {
                element = value;
            }
        }
        public System.EventHandler Handler {
            get {
                return handler;
            }
            set {
                handler = value;
            }
        }
    }
}
