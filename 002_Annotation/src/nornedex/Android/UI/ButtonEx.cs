/*
 * A button with white text that exposes itself, its text and a settable name through the
 * ControlItem methods, and that can be disabled. Only the code-built constructor also sets a
 * background resource, so an inflated button keeps its XML background.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Annotation;
namespace nornedex.Android.UI {
  public class ButtonEx : Button, ControlItem {
    private string m_name;
    public ButtonEx(Context context) : base(context) {
      this.SetBackgroundResource(2130968633);
      this.SetTextColor(global::Android.Graphics.Color.White);
    }

    public ButtonEx(Context context, IAttributeSet atts) : base(context, atts) {
      this.SetTextColor(global::Android.Graphics.Color.White);
    }

    public string Name {
      get {
        return m_name;
      }
      set {
        m_name = value;
      }
    }

    public View GetControl () {
      return this;
    }

    /// <summary>
    /// Reads Text on each call, so it reflects later changes.
    /// </summary>
    public String GetText () {
      return Text;
    }

    public String GetName () {
      return Name;
    }

    public void Disable() {
      Enabled = false;
    }
  }
}
