/*
 * Builds a read-only panel of categories off the UI thread. The constructor queues LoadCategories
 * on the thread pool, which reads one setting and the category list from the application store. It
 * then hands each category to the UI thread one at a time, and the worker blocks after each
 * hand-off, so views are added in list order. AddCategoryViews appends a title label, a
 * description label and one row per field to MainView. The field reports an empty value and
 * ignores SetValue.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using nornedex.General.Utilities;
using nornedex.Android.UI;
using System.Threading;
using nornedex.General.Forms;
using System;
namespace App
{
    public class AsyncLoadPanel : PickerFieldBase
    {
        private CategoryList categories;
        /// <summary>
        /// Written on the worker thread before any category is posted, then read by
        /// AddCategoryViews for every row.
        /// </summary>
        private bool isSettingEnabled;
        /// <summary>
        /// The categories of the form are read on a pool thread, and each one is added to the panel
        /// as it arrives.
        /// </summary>
        public AsyncLoadPanel(ControlNode owner, System.Xml.XmlElement element)
            : base(owner, element, ViewHelpers.CreateLinearLayout(owner), true)
        {
            // With a null panel argument, nothing is hidden once loading ends.
            ThreadPool.QueueUserWorkItem(delegate { LoadCategories(null); });
        }
        private void LoadCategories(Android.Widget.LinearLayout panel)
        {
            string setting = nornedex.General.Forms.ConfiguredApplication.theApp.Store.GetSettingValue(this.Template.SourceId, StringDecoder.DecodeString(106299));
            // True only when the setting equals one of three decoded strings; any other value,
            // including null, gives false.
            this.isSettingEnabled = ((setting == StringDecoder.DecodeString(106314)) || (setting == StringDecoder.DecodeString(4833)) || (setting == StringDecoder.DecodeString(4830)));
            this.categories = nornedex.General.Forms.ConfiguredApplication.theApp.Store.GetCategories(this.Layout.Context.PrimaryName);
            // Starts unsignalled, so the worker waits until the UI thread has added one category's
            // views and called Set before it posts the next one.
            System.Threading.AutoResetEvent waitEvent = new System.Threading.AutoResetEvent(false);
            System.Collections.Generic.IEnumerator<Category> enumerator = this.categories.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    // Declared inside the loop, so each lambda captures the category of its own
                    // pass.
                    Category option = enumerator.Current;
                    ((Android.App.Activity) this.Activity).RunOnUiThread(() => 
                    {
                        this.AddCategoryViews(option);
                        waitEvent.Set();
                    }
                    );
                    // Holds the pool thread here until the matching UI callback has run, which
                    // keeps categories from being posted faster than they are drawn.
                    waitEvent.WaitOne();
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            if (panel != null)
            {
                ((Android.App.Activity) this.Activity).RunOnUiThread(() => 
                {
                    panel.Visibility = ViewStates.Gone;
                }
                );
            }
        }
        private void AddCategoryViews(Category option)
        {
            // A heading built from the title through a format string comes first, then the
            // description label. ConfigureTab attaches each one to MainView.
            ViewHelpers.ConfigureTab(ViewHelpers.CreatePrimaryLabel(this.Activity, string.Format(StringDecoder.DecodeString(106317), option.Title), AlertLevel.Warning), this.MainView);
            nornedex.General.Forms.SecondaryNuggetLabel label = ViewHelpers.CreateSecondaryLabel(this, AlertLevel.Notice);
            ViewHelpers.SetViewText(label, nornedex.General.Utilities.Misc.ToDisplayText(option.Description));
            ViewHelpers.ConfigureTab(label, this.MainView);
            System.Collections.Generic.IEnumerator<CategoryField> fields = option.Fields.GetEnumerator();
            try
            {
                while (fields.MoveNext())
                {
                    CategoryField field = fields.Current;
                    // One row per field, built from the store's record name for the field id, a
                    // per-field setting, the value as text and the units. The same
                    // isSettingEnabled flag is passed to every row.
                    ViewHelpers.ConfigureTab(ViewHelpers.CreateRowLayout(this, this.isSettingEnabled, nornedex.General.Forms.ConfiguredApplication.theApp.Store.GetRecordName(field.Id), nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetSettingValue(field.Id, StringDecoder.DecodeString(106344)), field.Value.ToString(), field.Units, null), this.MainView);
                }
            }
            finally
            {
                if (fields != null)
                {
                    fields.Dispose();
                }
            }
            // Requests a generation-0 collection after each category's views are built.
            System.GC.Collect(0);
        }
        public override void SetValue(string value)
        {
        }
        public override string GetValue()
        {
            // Always empty, because the panel holds no editable value.
            return "";
        }
        public override void LayoutItem(int top, int width)
        {
            // The minimum width is the given width less one margin on each side, so a width of 400
            // with a margin of 10 gives 380.
            ViewHelpers.SetMinimumWidth(this.MainView, width - (2 * App.Layout.Margin));
            this.arrangeCaptionedWidget(top, this.PrefixView, this.MainView, width, true);
        }
        internal void Rebind()
        {
            this.Rebind(this);
        }
        public override void OnBindComplete()
        {
        }
    }
}
