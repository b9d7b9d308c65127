/*
 * A spinner whose entries live in an object collection and are drawn by ComboBoxAdapter, which
 * puts a blank row at position 0. SelectedIndex therefore converts between collection indexes and
 * spinner positions with an offset of one. SetAdapter builds the adapter from a display flag and a
 * search definition. ForceRefreshOtherwiseItWontDisplayNewlyAdded detaches and reattaches that
 * adapter so the spinner redraws from the current Items.
 */
using System;
using System.Collections.ObjectModel;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using Annotation;

namespace nornedex.Android.UI {
  public class ComboBox : Spinner {
    protected object m_genericTag;
    private Collection<object> m_items;
    public ComboBox (Context context)
      : base(context) {
      Init();
    }

    public ComboBox (Context context, IAttributeSet atts, int defStyle)
      : base(context, atts) {
      Init();
    }

    public ComboBox (Context context, IAttributeSet atts)
      : base(context, atts) {
      Init();
    }

    /// <summary>
    /// After this, Items is null until it is reassigned.
    /// </summary>
    public void FreeResources () {
      m_items = null;
      Adapter = null;
    }

    private void DebugLog (string text) {
      global::Android.Util.Log.Info("nisse", text);
      this.Prompt="banan";
    }

    private void Init () {
      m_items = new System.Collections.ObjectModel.Collection<object>();
      this.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent); 
    }

    public Collection<object> Items {
      get {
        return m_items;
      }
      set {
        m_items = value;
      }
    }

    public int SelectedIndex {
      get {
        // Position -1 (nothing selected) stays -1, the blank row at position 0 also gives -1, and
        // position 3 gives index 2.
        if (this.SelectedItemPosition == -1) {
          return -1;
        }
        return SelectedItemPosition-1;
      }
      set {
        // Setting -1 selects the blank row at position 0.
        this.SetSelection(value+1);
      }
    }

    public void SetAdapter (DrawFlags displayType, string searchDef, ValueLookup lookup) {
      Collection<string> searchColumns = null;
      // Only the ';'-separated parts starting with "sort=" count; for example, "sort=Name;x;sort="
      // yields just Name. With no such part, searchColumns stays null and the drop-down shows item
      // text only.
      if (!string.IsNullOrEmpty (searchDef)) {
        foreach (string columns in searchDef.Split (';')) {
          if (columns.StartsWith ("sort=")) {
            string currColumn = columns.Substring (5);
            if (!string.IsNullOrEmpty (currColumn)) {
              if (searchColumns == null)
                searchColumns = new Collection<string> ();
              searchColumns.Add (currColumn);
            }
          }
        }
      }
      Adapter = new ComboBoxAdapter (this, displayType, searchColumns, lookup);
      ((ComboBoxAdapter)Adapter).NotifyDataSetChanged ();
    }
    /// <summary>
    /// Clears and reassigns the same adapter, with layout requests around the swap, so the spinner
    /// rebuilds its views from the current Items.
    /// </summary>
    public void ForceRefreshOtherwiseItWontDisplayNewlyAdded () {
      this.Invalidate();
      var adapt = this.Adapter;
      Adapter = null;
      this.RequestLayout();
      Adapter = adapt;
      this.RequestLayout();
      this.Invalidate();
    }
  }
}
