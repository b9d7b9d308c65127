using Android.Widget;
using Annotation;
using nornedex.Android.UI;
using Xunit;

namespace Tests.Annotation
{
    public class ComboBoxTests
    {
        static string Text(Android.Views.View row) => ((TextView)row.FindViewById(2131230798)).Text;

        [Fact]
        public void The_items_follow_a_blank_row_and_the_selection_counts_from_the_first_item()
        {
            ActivityBase activity = new ActivityBase();
            ComboBox combo = new ComboBox(activity);
            combo.Items.Add("Oak");
            combo.Items.Add("Elm");
            combo.SetAdapter(DrawFlags.Standard, "name;sort=city;sort=", (item, column) => column == "city" && (string)item == "Oak" ? "North" : "");
            LinearLayout parent = new LinearLayout(activity);

            Assert.Equal(3, combo.Adapter.Count);
            Assert.Equal(-1, combo.SelectedIndex);
            combo.SelectedIndex = 1;
            Assert.Equal(2, combo.SelectedItemPosition);
            Assert.Equal("Elm", ((TextView)combo.Adapter.GetView(combo.SelectedItemPosition, null, parent)).Text);
            Assert.Equal("", ((TextView)combo.Adapter.GetView(0, null, parent)).Text);
            // Drop-down rows add a line for each sort column that the lookup has a value for.
            Assert.Equal("Oak\nNorth", Text(combo.Adapter.GetDropDownView(1, null, parent)));
            Assert.Equal("Elm", Text(combo.Adapter.GetDropDownView(2, null, parent)));
        }
    }
}
