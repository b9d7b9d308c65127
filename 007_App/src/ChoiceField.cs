/*
 * Wraps a TimeSpanEditor as a picker field. The constructor binds the editor to this field and
 * sizes it, SetValue writes text into the view, and GetValue reads back the editor's ValueText.
 */
using System.Xml;
using Android.Views;
using Android.Widget;
using nornedex.General.Utilities;
using nornedex.Android.UI;
namespace App
{
    public class ChoiceField : PickerFieldBase
    {
        public ChoiceField (ControlNode parent, System.Xml.XmlElement element) : base (parent, element, ViewHelpers.WrapHostContext(parent), true)
        {
            ((TimeSpanEditor) this.MainView).Bind(this);
            setWidgetSize(this.MainView);
        }
        public override void SetValue(string value)
        {
            ViewHelpers.SetViewText(this.MainView, value);
        }
        public override string GetValue()
        {
            return ((TimeSpanEditor) this.MainView).ValueText;
        }
    }
}
