/*
 * Abstract base that holds an ElementList of layer definitions, null until assigned.
 */
namespace App {
    public abstract class ElementBase {
        private ElementList elements;

        public ElementList Elements {
            get {
                return this.elements;
            }
            set {
                this.elements = value;
            }
        }
    }
}
