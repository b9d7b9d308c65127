/*
 * Element that also holds a single SimpleElement in Inner, null until set.
 */
namespace App {
    public class WrappedElement : ElementBase {
        private SimpleElement inner;

        public SimpleElement Inner {
            get {
                return this.inner;
            }
            set {
                this.inner = value;
            }
        }
    }
}
