/*
 * Pins down the common library's conversion, number formatting, date display, list splitting,
 * masking and small text helpers by asserting exact outputs for typical and malformed inputs.
 */
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;

namespace Common.Tests
{
    public class ConvertTests
    {
        [Fact]
        public void Conversions_fall_back_to_the_default_on_bad_input()
        {
            Assert.Equal(7, TryConvertUtil.ToInt("x", 7));
            Assert.Equal(0, ((object)null).ToInt());
            // A numeric string with a fraction is truncated, not rounded: 3.9 gives 3.
            Assert.Equal(3, "3.9".ToInt());
            Assert.Equal(1.5m, TryConvertUtil.ToDecimal("", 1.5m));
            // Thousands separators are accepted when parsing decimals.
            Assert.Equal(12345.67m, "12,345.67".ToDecimal());
            Assert.Equal(5L, "abc".ToLong(5L));
            Assert.Equal(string.Empty, DBNull.Value.ToStr());
            // An unparseable date yields DateTime.MinValue instead of an exception.
            Assert.Equal(DateTime.MinValue, "not a date".ToDateTime());
            Assert.True("1".ToBool());
            Assert.False("no".ToBool());
        }

        [Fact]
        public void Amount_and_count_formatting()
        {
            // 2.345 rounds to 2.35, so the midpoint goes away from zero; banker's rounding would
            // give 2.34.
            Assert.Equal(2.35m, 2.345m.ToFixed(2));
            Assert.Equal("1.50", 1.5m.ToFixedStr(2));
            // ToFixedStr pads to the given number of places, while DecimalToStr and ToFixDishNum
            // strip trailing zeros.
            Assert.Equal("12.5", 12.50m.DecimalToStr());
            Assert.Equal("3", CommonUtil.ToFixDishNum(3.000m));
        }

        [Fact]
        public void Unset_dates_show_as_empty()
        {
            // 1900-01-01 counts as an unset date and is shown as empty.
            Assert.Equal(string.Empty, new DateTime(1900, 1, 1).ToDateTimeStringFilterNullDate());
            Assert.Equal("2024-05-06 07:08:09", new DateTime(2024, 5, 6, 7, 8, 9).ToDateTimeStringFilterNullDate());
            Assert.Equal("2024-05-06 23:59:59", new DateTime(2024, 5, 6, 7, 8, 9).ToDateMaxString());
        }

        [Fact]
        public void Block_list_splits_rows_and_keeps_the_remainder()
        {
            // Five items in blocks of two give sizes 2, 2 and 1, with the leftover 5 alone in the
            // last block.
            var blocks = Enumerable.Range(1, 5).GetBlockList(2);
            Assert.Equal(new[] { 2, 2, 1 }, blocks.Select(b => b.Count));
            Assert.Equal(5, blocks[2][0]);
            Assert.True(((List<int>)null).IsNullOrEmpty());
        }

        [Fact]
        public void Masking_keeps_head_and_tail()
        {
            Assert.Equal("138****5678", CommonUtil.HideMoblie("13812345678"));
            Assert.Equal("138****5678", CommonUtil.MaskPhoneNumber("13812345678"));
            // Of ten digits, the middle four are replaced by stars, leaving three at each end.
            Assert.Equal("123****890", CommonUtil.HideMiddleByPercentage("1234567890", 0.2, 4));
            Assert.True(RegexUtil.IsValidChineseMobile("13812345678"));
            // Only the second digit differs from the valid number, so validation checks more than
            // the leading 1.
            Assert.False(RegexUtil.IsValidChineseMobile("12812345678"));
        }

        [Fact]
        public void Pinyin_initials_and_colors()
        {
            Assert.Equal("ZS2", CommonUtil.ToFirstChineseSpell("张三2"));
            Assert.Equal((255, 136, 0), CommonUtil.HtmlColorToRgb("#ff8800"));
            // A string that is not a color yields black instead of an error.
            Assert.Equal((0, 0, 0), CommonUtil.HtmlColorToRgb("xyz"));
        }
    }
}
