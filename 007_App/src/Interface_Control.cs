/*
 * Declares interfaces through which form and combo hosts expose a ComboBoxEx, a selected id and a
 * main view.
 */
using nornedex.General.Forms;

namespace App
{
    public interface IFormHost
    {
        int SelectedId();
        ComboBoxEx GetComboBoxEx();
        Android.Views.View MainControl();
    }
    public interface IComboHost
    {
        void Reset();
        ComboBoxEx GetComboBox();
    }
}
