using Android.Views;

namespace nornedex.Android.UI
{
    /// <summary>A control of a button panel, found by its name.</summary>
    public interface ControlItem
    {
        View GetControl();

        string GetText();

        string GetName();

        void Disable();
    }
}
