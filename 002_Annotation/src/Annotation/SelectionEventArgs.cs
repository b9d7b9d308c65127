/*
 * Carries a single selected-or-not flag as event data, set through a plain property after
 * construction.
 */
using System;

using Android.Content;
using Android.Database;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using nornedex.Android.UI;

namespace Annotation {
  public class SelectionEventArgs : EventArgs {
    private bool selected;

    public SelectionEventArgs() {
    }

    public bool Selected {
      get {
        return this.selected;
      }
      set {
        this.selected = value;
      }
    }
  }
}
