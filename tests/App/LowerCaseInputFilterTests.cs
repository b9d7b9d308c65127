using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using App;
using nornedex.Android.UI;
using Xunit;

namespace Tests.App
{
    /// <summary>The filter that a text field set to lower case puts on its text box.</summary>
    public class LowerCaseInputFilterTests
    {
        [Fact]
        public void Typed_capitals_are_lowered_with_their_styling_kept_and_lower_case_text_is_taken_as_it_is()
        {
            TextBox box = new TextBox(new LocationTabActivity());
            box.SetFilters(new IInputFilter[] { new LowerCaseInputFilter() });
            SpannableString typed = new SpannableString("Main ST");
            StyleSpan bold = new StyleSpan(TypefaceStyle.Bold);
            typed.SetSpan(bold, 5, 7, SpanTypes.ExclusiveExclusive);

            box.TextFormatted = typed;
            Assert.Equal("main st", box.Text);
            ISpanned shown = (ISpanned)box.TextFormatted;
            Assert.Equal(5, shown.GetSpanStart(bold));
            Assert.Equal(7, shown.GetSpanEnd(bold));

            Java.Lang.String lower = new Java.Lang.String("main st");
            box.TextFormatted = lower;
            Assert.Same(lower, box.TextFormatted);
        }
    }
}
