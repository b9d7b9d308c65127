/*
 * Wraps a TimerView as a picker field. The constructor attaches the view to this field and sizes
 * it, SetValue writes text into the view, and GetValue returns the view's ElapsedText.
 */
using System.Xml;
using Android.Views;
using Android.Widget;
using nornedex.General.Utilities;
using nornedex.Android.UI;
namespace App
{
    public class LookupField : PickerFieldBase
    {
        public LookupField (ControlNode parent, System.Xml.XmlElement element) : base (parent, element, ViewHelpers.WrapPageContext(parent), true)
        {
            ((TimerView) this.MainView).Attach(this);
            setWidgetSize(this.MainView);
        }
        public override void SetValue(string value)
        {
            ViewHelpers.SetViewText(this.MainView, value);
        }
        public override string GetValue()
        {
            return ((TimerView) this.MainView).ElapsedText;
        }
    }
}
