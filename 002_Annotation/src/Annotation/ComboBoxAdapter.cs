/*
 * Feeds a ComboBox's item collection to its spinner, with an extra blank row at position 0, so
 * position p shows Items[p-1]. The closed view shows only the item text, in one of two layouts
 * chosen by the DrawFlags. The drop-down view adds a line below the text for each search column
 * whose ValueLookup result is not empty. Item and id are the position itself, which matches the
 * offset of one used by ComboBox.SelectedIndex.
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


namespace Annotation {
  public class ComboBoxAdapter : BaseAdapter {
    private DrawFlags displayType;

    private nornedex.Android.UI.ComboBox comboBox;

    private Collection<string> searchColumns;

    private ValueLookup lookup;

    public ComboBoxAdapter(nornedex.Android.UI.ComboBox comboBox, DrawFlags displayType, Collection<string> searchColumns, ValueLookup lookup) {
      this.comboBox = comboBox;
      this.displayType = displayType;
      this.searchColumns = searchColumns;
      this.lookup = lookup;
    }

    private void DebugLog(string text) {
      Log.Info("nisse", text);
    }

    public override int Count {
      get {
        // One more than Items so the blank row fits; an empty collection still gives one row.
        return this.comboBox.Items.Count + 1;
      }
    }

    public override Java.Lang.Object GetItem(int position) {
      return position;
    }

    public override long GetItemId(int position) {
      return position;
    }

    public override View GetDropDownView(int position, View convertView, ViewGroup parent) {
      View itemView = null;
      if (convertView != null) {
        itemView = convertView;
      }

      if (itemView == null) {
        itemView = (LayoutInflater.From(parent.Context).Inflate(2131361873, parent, false) as LinearLayout);
      }

      TextView textView = (itemView.FindViewById(2131230798) as TextView);
      // Row 0 is blank; for example, position 3 shows Items[2].
      textView.Text = position > 0 ? comboBox.Items[position - 1].ToString() : "";
      if (position > 0 && lookup != null && this.searchColumns != null) {
        // add search/filter columns to second/third lines of combo box items
        foreach (string currSearchColumn in this.searchColumns) {
          // Each non-empty lookup result goes on its own line, while null or empty results add
          // none, so drop-down rows can differ in height.
          string currSearchResult = lookup(comboBox.Items[(position - 1)], currSearchColumn);
          if (!string.IsNullOrEmpty(currSearchResult))
            textView.Text = textView.Text + "\n" + currSearchResult;
        }
      }
      return itemView;
    }

    public override View GetView(int position, View convertView, ViewGroup parent) {
      TextView itemView = null;
      if (convertView != null) {
        itemView = (TextView)convertView;
      }
      if (itemView == null) {
        int layoutId = 0;
        // Expanded picks one layout and any other flag picks the other; a reused convertView keeps
        // whichever layout it already had.
        layoutId =  displayType == DrawFlags.Expanded ? 2131361878 : 2131361874;
        itemView = LayoutInflater.From(parent.Context).Inflate(layoutId, parent, false) as TextView; 
      }

      itemView.Text = position > 0 ? comboBox.Items[position - 1].ToString() : "";
      return itemView;
    }
  }
}
