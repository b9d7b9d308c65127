/*
 * Concrete element type that adds nothing to ElementBase.
 */
namespace App {
    public class SimpleElement : ElementBase {
    }
}
