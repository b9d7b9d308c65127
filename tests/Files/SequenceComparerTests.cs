using System.Linq;
using App.Files;
using Xunit;

namespace Tests.Files
{
    public class SequenceComparerTests
    {
        [Fact]
        public void OrdersByTheFirstDifferingPieceWithPrefixesFirst()
        {
            var names = new[]
            {
                new object[] { "img", 10 },
                new object[] { "img", 9, "b" },
                new object[] { "img" },
                new object[] { "img", 9 },
            };

            var sorted = names.OrderBy(n => n, new SequenceComparer<object>()).Select(n => string.Join("", n));

            Assert.Equal(new[] { "img", "img9", "img9b", "img10" }, sorted);
            Assert.Equal(0, new SequenceComparer<object>().Compare(new object[] { "a", 1 }, new object[] { "a", 1 }));
        }
    }
}
