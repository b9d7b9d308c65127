extern alias calc;
using System.Collections.Generic;
using App;
using Xunit;
using ListSetting = calc::App.ListSetting;

namespace Tests.Calculations
{
    public class DocumentSettingTests
    {
        [Fact]
        public void ListSettingRefreshAsksTheDocumentForItsKey()
        {
            var asked = new List<string>();
            FormattedGetter getter = (doc, key, min, max, rest) =>
            {
                asked.Add(key + "/" + min + "/" + max + "/" + rest);
                return "Blue";
            };
            var setting = new ListSetting(null, getter, "list:colour:dark", 2, 4);
            setting.SetInputText("Red");

            ItemParser.ApplyRange(setting, false, true, 0, 0);

            Assert.Equal("Blue", setting.GetInputText());
            Assert.Equal(new[] { "colour/2/4/dark" }, asked);
            Assert.Equal(-1, ItemParser.GetIntValue(setting));
        }

        [Fact]
        public void FormatSettingKeepsTypedTextAndRecomputesWhenCleared()
        {
            var setting = new FormatSetting(null, (doc, formula) => "<" + formula + ">", "$code");

            setting.SetInputText("typed");
            Assert.Equal("typed", setting.GetInputText());

            setting.SetInputText("");
            Assert.Equal("<$code>", setting.GetInputText());
        }
    }
}
