/*
 * Places an indexed picker grid, with its column count read from XML and defaulting to 1, inside
 * the parent view and sizes it to fill the parent below its top. Finishing a bind clears the
 * grid's items before the base handling runs.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using System.Xml;

using Mono.Data.Sqlite;

using nornedex.Android.UI;
using App.Configuration;

namespace App
{
    public class InputElement : DocumentField
    {
        public PageGrid view;

        public InputElement(ControlNode node,
            XmlElement element)
            :
            base(node, element)
        {
            int columns = XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(173045), 1);
            view = ViewHelpers.CreateIndexedPicker(node.OwnerForm.Host, columns, this);
            ViewHelpers.ConfigureTab((View)view, parent.View);
        }

        public override void LayoutItem(int top, int width)
        {
            // Height is what is left of the parent below top, minus 1, three spacings and the
            // bottom margin. For example, a parent of 800, top 100, spacing 8 and bottom margin 10
            // gives 800 − 100 − 1 − 24 − 10 = 665.
            int height = parent.View.Height - top - 1 - 3 * App.Layout.Spacing - App.Layout.BottomMargin;
            // Width loses one margin on each side, matching the left offset set next.
            ViewHelpers.SetSize((View)view, width - 2 * App.Layout.Margin, height);
            ViewHelpers.SetPosition((View)view, App.Layout.Margin, top);
        }

        public override int Width
        {
            get
            {
                return view.Bottom;
            }
        }

        public override int Height
        {
            get
            {
                return view.Top;
            }
        }

        public override void OnBindComplete()
        {
            if (view != null)
            {
                view.ClearItems();
            }
            base.OnBindComplete();
        }

    }

}
