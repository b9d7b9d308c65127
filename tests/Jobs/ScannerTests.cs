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
        public void ScanOpensTheScannerScreenAndWaitsForIt()
        {
            ActivityHost host = new ActivityHost();
            Activity form = host.Launch(typeof(Activity));
            Task<ScanStore> scan = new OverlayDialog(form).ScanAsync(ChoiceKind.Default, 2, new ScanStore("A1"), false, "", null);
            host.Loop();

            Assert.Equal(new[] { "Activity started Annotation.ScannerActivity" }, host.Started);
            Assert.False(scan.IsCompleted);
        }
    }
}
