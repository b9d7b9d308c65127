using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using App.Files;
using Xunit;

namespace Tests.Files
{
    public class FileActionsTests
    {
        class RecordingActivity : Activity
        {
            public readonly List<Intent> Started = new List<Intent>();

            public override void StartActivity(Intent intent) => Started.Add(intent);
        }

        [Fact]
        public void ShareFileOpensAnAddressThatIsNoFile()
        {
            var context = new RecordingActivity();

            Assert.True(FileActions.ShareFile(context, "https://example.org/doc"));

            var intent = Assert.Single(context.Started);
            Assert.Equal(Intent.ActionView, intent.Action);
            Assert.Equal("https://example.org/doc", intent.Data.ToString());
            Assert.Equal(ActivityFlags.ClearTop, intent.Flags);
        }

        [Theory]
        [InlineData("report.csv", "text/csv", "content://nornedex.android.lighttpd.provider/report.csv", "text/csv", null, ActivityFlags.ClearTop | ActivityFlags.GrantReadUriPermission)]
        [InlineData("report.dat", null, "content://nornedex.android.lighttpd.provider/report.dat", null, null, ActivityFlags.ClearTop)]
        [InlineData("update.apk", null, "content://nornedex.android.lighttpd.provider/update.apk", "application/vnd.android.package-archive", "com.android.packageinstaller", ActivityFlags.ClearTop | ActivityFlags.GrantReadUriPermission)]
        public void ShareFileOpensAFileThroughTheProvider(string name, string mimeType, string data, string type, string package, ActivityFlags flags)
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
            File.WriteAllText(path, "x");
            var context = new RecordingActivity();

            Assert.True(FileActions.ShareFile(context, path, false, mimeType));

            var intent = Assert.Single(context.Started);
            Assert.Equal(data, intent.Data.ToString());
            Assert.Equal(type, intent.Type);
            Assert.Equal(package, intent.Package);
            Assert.Equal(flags, intent.Flags);
        }
    }
}
