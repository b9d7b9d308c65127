/*
 * Holds a numbered entry with a text label as a plain pair of read/write properties, with no
 * validation.
 */
namespace Annotation {
  public class CodeItem {
    private int number;

    private string label;

    public CodeItem() {
    }

    public int Number {
      get {
        return this.number;
      }

      set {
        this.number = value;
      }
    }

    public string Label {
      get {
        return this.label;
      }

      set {
        this.label = value;
      }
    }
  }
}
