using System.IO;
using App.Files;
using Xunit;

namespace Tests.Files
{
    public class ReportWriterTests
    {
        [Fact]
        public void SaveAndCloseWritesHeaderAndValueLinesToAssemblyInfo()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            var writer = new ReportWriter(dir);

            writer.AppendEntry("name", "a|b");
            writer.AppendEntry("version", "1.2");
            writer.SaveAndClose();

            string info = Path.Combine(dir, "assembly.info");
            Assert.Equal(new[] { "name|version|", "\"a|b\"|1.2|" }, File.ReadAllLines(info));

            writer.Files.DeleteFiles();
            Assert.False(File.Exists(info));
        }

        [Fact]
        public void MergeFromAddsEachNewPathOnce()
        {
            var list = new FileList("a");
            var other = new FileList("b");
            other.Add("a");
            other.Add("b");

            list.MergeFrom(other);
            list.MergeFrom(null);

            Assert.Equal(new[] { "a", "b" }, list);
        }
    }
}
