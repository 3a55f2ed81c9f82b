/*
 * Checks that PatchTextParser leaves ZPL commands and Latin text alone but turns Hebrew into
 * reversed ^FH hex escapes. Also checks that LocalizationHelper gives the text for a known key,
 * the key itself for an unknown one, and the same text as a property of DataNotifyable.
 */
using DeliveryMaster.Controls;
using Xunit;

namespace DeliveryMaster.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void PatchTextParserKeepsLatinText()
        {
            Assert.Equal("^FH^FDAvi Cohen, 12 Main St.^FS", PatchTextParser.ParseText("^FH^FDAvi Cohen, 12 Main St.^FS"));
        }

        [Fact]
        public void PatchTextParserEscapesHebrewInVisualOrder()
        {
            // "אבי כהן" is printed left to right as "ןהכ יבא", each letter as its windows-1255 code.
            Assert.Equal("^FH^FD_EF_E4_EB _E9_E1_E0 12^FS", PatchTextParser.ParseText("^FH^FD\u05D0\u05D1\u05D9 \u05DB\u05D4\u05DF 12^FS"));
        }

        [Fact]
        public void LocalizationHelperAnswersTheTextOrTheKey()
        {
            Assert.Equal("Do you want to proceed?", LocalizationHelper.Instance["ProceedMsg"]);
            Assert.Equal("NoSuchKey", LocalizationHelper.Instance["NoSuchKey"]);
            Assert.Equal("Do you want to proceed?", LocalizationHelper.Instance.DataNotifyable.GetType().GetProperty("ProceedMsg").GetValue(LocalizationHelper.Instance.DataNotifyable, null));
        }
    }
}
