using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Annotation;
using App;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// A field's camera scan as the app runs it: the overlay opens 002's scanner screen over the
    /// form and waits for it to end.
    /// </summary>
    public class ScannerTests
    {
        [Fact]
        public void Leaving_the_scanner_with_yes_hands_the_days_codes_back_to_the_field()
        {
            ActivityHost host = new ActivityHost();
            Activity form = host.Launch(typeof(Activity));
            ScanStore day = new ScanStore("A1");
            Task<ScanStore> scan = new OverlayDialog(form).ScanAsync(2, day, false, "", null);
            host.Loop();
            Assert.Equal(new[] { "Activity started Annotation.ScannerActivity" }, host.Started);
            Assert.False(scan.IsCompleted);

            // Back on the screen asks first; the positive button ends the scan.
            host.PressKey(Android.Views.Keycode.Back);
            AlertDialog confirm;
            lock (Dialog.Showing)
            {
                confirm = (AlertDialog)Dialog.Showing.Last(d => d.Context is ScannerActivity);
            }
            confirm.Tap(-1);
            host.Loop();

            Assert.True(scan.IsCompleted);
            Assert.Same(day, scan.Result);
        }
    }
}
