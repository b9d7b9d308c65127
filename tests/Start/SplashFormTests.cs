using System.IO;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using nornedex.Android;
using nornedex.General.Utilities;
using Xunit;

namespace Tests.Start
{
    public class SplashFormTests
    {
        [Fact]
        public void LaunchShowsTheLogoThenTheErrorOfTheHiddenConfigFolderAndFinishes()
        {
            ActivityHost host = new ActivityHost();
            Activity splash = host.Launch(typeof(SplashForm));
            host.Loop();

            ViewGroup content = (ViewGroup)((ViewGroup)splash.Window.DecorView).GetChildAt(0);
            Assert.NotNull(Assert.IsType<ImageView>(content.GetChildAt(0)).Drawable);
            string[] toasts = Toast.Shown.ToArray();
            int validating = System.Array.IndexOf(toasts, "Validating configuration");
            Assert.True(validating >= 0);
            Assert.Contains(toasts.Skip(validating + 1), t => t.StartsWith("Error initialising database - System.InvalidOperationException: hidden string"));
            Assert.True(Directory.Exists(Misc.GetCurrentDirectory()));
            string sentinel = Path.Combine(Misc.GetCurrentDirectory(), typeof(SplashForm).Assembly.GetName().Version + ".dat");
            Assert.False(File.Exists(sentinel));
            Assert.True(splash.IsFinishing);
            Assert.Contains("I/Sync: In OnDestroy", Android.Util.Log.Lines.ToArray());
            Assert.Empty(host.Started);
        }
    }
}
