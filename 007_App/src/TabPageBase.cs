/*
 * Base for tab pages: keeps the TabSpec given at construction for Spec and forwards element
 * lookups to Host, which must be assigned before FindElement is called.
 */
using Android.Runtime;
using System.Xml;
using Android.Views;
using Android.Widget;

using nornedex.General.Forms;

namespace App
{
    public class TabPageBase
    {
        public ControlNode Host;
        private Android.Widget.TabHost.TabSpec _tab;

        public TabPageBase(Android.Widget.TabHost.TabSpec tab)
        {
            this._tab = tab;
        }

        public Android.Widget.TabHost.TabSpec Spec
        {
            get
            {
                return _tab;
            }
        }

        public XmlElement FindElement(string name)
        {
            return Host.FindElement(name);
        }
    }
}
