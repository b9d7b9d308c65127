/*
 * Defines an empty base model and an editor model that pairs a ValueProvider with a TextBox
 * editor. Both are held in plain read/write properties with no checks, and the model declares a
 * Changed event.
 */
using System;

using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace Annotation {
  public class BaseModel {
    public BaseModel() {
    }
  }

  public class EditorModel : BaseModel {
    private ValueProvider provider;

    private nornedex.Android.UI.TextBox editor;

    public EditorModel() {
    }

    public event EventHandler Changed;

    public ValueProvider Provider {
      get {
        return this.provider;
      }

      set {
        this.provider = value;
      }
    }

    public nornedex.Android.UI.TextBox Editor {
      get {
        return this.editor;
      }

      set {
        this.editor = value;
      }
    }
  }
}
