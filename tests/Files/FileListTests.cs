using App.Files;
using Xunit;

namespace Tests.Files
{
    public class FileListTests
    {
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
