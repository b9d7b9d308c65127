using System;
using App;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// A screen's permission request as the device answers it: what the app's manifest asks for is granted, and what it
    /// does not ask for is denied, so the screen's answer to a denial runs, up to its message, a hidden string.
    /// </summary>
    public class PermissionTests
    {
        [Fact]
        public void APermissionTheManifestDoesNotAskForIsDeniedAndTheScreenAnswersTheDenial()
        {
            LocationActivity screen = new LocationActivity();
            // Granted: a screen that is no document screen has nothing more to do.
            screen.RequestPermissions(new[] { Android.Manifest.Permission.AccessFineLocation }, 31);

            TypeInitializationException denial = Assert.Throws<TypeInitializationException>(() => screen.RequestPermissions(new[] { "android.permission.RECORD_AUDIO" }, 31));
            Assert.Equal("App.StringDecoder", denial.TypeName);
        }
    }
}
