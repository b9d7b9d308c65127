using System;
using System.Linq;
using Annotation;
using App;
using nornedex.General.Forms;
using Storage;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// A record made on a create screen handed back to the combo box that asked for it (ComboBoxEx.SetNewEntry,
    /// as the screen's result handler calls it).
    /// </summary>
    public class ComboBoxExTests
    {
        [Fact]
        public void A_new_record_goes_in_before_the_last_entry_and_is_selected_only_when_asked()
        {
            ComboBoxEx combo = new ComboBoxEx(new LocationTabActivity());
            combo.Items.Add(new ConfigEntry(1, "Ford"));
            combo.Items.Add(new ConfigEntry(2, "Vauxhall"));
            combo.Items.Add(new ConfigEntry(-1, "New..."));
            combo.SetAdapter(DrawFlags.Standard, null, null);
            combo.SelectedIndex = 1;
            int raised = 0;
            combo.CreateNewHandler += (sender, e) => raised++;

            combo.SetNewEntry(0, Guid.NewGuid(), "Skoda", false, false);
            Assert.Equal(new[] { "Ford", "Vauxhall", "Skoda", "New..." }, combo.Items.Select(item => item.ToString()));
            Assert.Equal(2, combo.SelectedId());
            Assert.Equal(1, raised);

            Guid seat = Guid.NewGuid();
            combo.SetNewEntry(0, seat, "Seat", true, false);
            Assert.Equal(new[] { "Ford", "Vauxhall", "Skoda", "Seat", "New..." }, combo.Items.Select(item => item.ToString()));
            Assert.Equal(3, combo.SelectedIndex);
            Assert.Equal(seat, combo.SelectedGuid());
            Assert.Equal(2, raised);
        }
    }
}
