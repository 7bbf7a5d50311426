/*
 * Pins the fallback rules of the Models helpers. These are conversions that return a default on
 * null, DBNull or unparsable input, phone masking, zstd decompression, enum descriptions, string
 * checks, and the Chinese digit and weekday texts.
 */
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.Helpers;
using ZstdSharp;

namespace Models.Tests;

/// <summary>
/// Rules of the part's own helpers: ConvertHelper, MaskHelper, ZstdHelper and the extensions in ExtensionMethods.cs.
/// </summary>
public class HelperRulesTests
{
    /// <summary>
    /// Fractions are cut toward zero, so 12.9m gives 12 and -12.9m gives -12, not -13.
    /// </summary>
    public static IEnumerable<object[]> ToIntCases => new[]
    {
        new object[] { "42", 0, 42 },
        new object[] { null, 7, 7 },
        new object[] { DBNull.Value, 7, 7 },
        new object[] { "abc", 5, 5 },
        new object[] { 12.9m, 0, 12 },
        new object[] { -12.9m, 0, -12 },
        new object[] { 3.7f, 0, 3 },
    };

    [Theory]
    [MemberData(nameof(ToIntCases))]
    public void ToInt_parses_text_cuts_fractions_toward_zero_and_falls_back_to_default(object value, int defaultValue, int expected)
    {
        Assert.Equal(expected, ConvertHelper.ToInt(value, defaultValue));
    }

    [Fact]
    public void ToInt_throws_for_a_decimal_outside_the_int_range()
    {
        // 3 000 000 000 exceeds int.MaxValue, 2 147 483 647, so the conversion throws instead of
        // falling back.
        Assert.Throws<OverflowException>(() => ConvertHelper.ToInt(3_000_000_000m));
    }

    [Fact]
    public void Other_conversions_fall_back_to_their_default_for_null_dbnull_and_bad_text()
    {
        Assert.Equal(123L, ConvertHelper.ToLong("123"));
        // Text with a fraction does not parse as a long, so the default 9 comes back.
        Assert.Equal(9L, ConvertHelper.ToLong("1.5", 9));
        Assert.Equal(9L, ConvertHelper.ToLong(DBNull.Value, 9));
        Assert.Equal(12.5m, ConvertHelper.ToDecimal("12.5"));
        Assert.Equal(1m, ConvertHelper.ToDecimal(null, 1m));
        var fallback = new DateTime(1900, 1, 1);
        Assert.Equal(new DateTime(2024, 3, 5), ConvertHelper.ToDateTime("2024-03-05", fallback));
        Assert.Equal(fallback, ConvertHelper.ToDateTime("not a date", fallback));
        Assert.Equal(string.Empty, ConvertHelper.ToStr(DBNull.Value));
        Assert.Equal("8", ConvertHelper.ToStr(8));
    }

    [Fact]
    public void Extension_conversions_use_the_documented_defaults()
    {
        // Without an argument the extensions default to 0, 0L, 0m, 1 January 1900 and an empty
        // string.
        Assert.Equal(0, "x".ToInt());
        Assert.Equal(0L, ((object)null).ToLong());
        Assert.Equal(0m, "x".ToDecimal());
        Assert.Equal(new DateTime(1900, 1, 1), "x".ToDateTime());
        Assert.Equal(string.Empty, ((object)null).ToStr());
    }

    /// <summary>
    /// Input of seven or more characters keeps the first three and last four with four asterisks
    /// between, so seven characters grow to eleven. Six or fewer, blank or empty input comes back
    /// unchanged, and null becomes empty.
    /// </summary>
    [Theory]
    [InlineData("13812345678", "138****5678")]
    [InlineData("1234567", "123****4567")]
    [InlineData("123456", "123456")]
    [InlineData("   ", "   ")]
    [InlineData("", "")]
    [InlineData(null, "")]
    public void MaskPhone_keeps_three_leading_and_four_trailing_characters(string phone, string expected)
    {
        Assert.Equal(expected, MaskHelper.MaskPhone(phone));
    }

    [Fact]
    public void Zstd_decompress_restores_compressed_bytes()
    {
        // Text repeated 200 times is compressed with ZstdSharp's Compressor, so it must shrink and
        // round-trip through ZstdHelper.Decompress.
        var original = System.Text.Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("订单数据-order-data;", 200)));
        byte[] compressed;
        using (var compressor = new Compressor())
        {
            compressed = compressor.Wrap(original).ToArray();
        }

        Assert.True(compressed.Length < original.Length);
        Assert.Equal(original, ZstdHelper.Decompress(compressed));
    }

    [Fact]
    public void Zstd_decompress_rejects_data_that_is_not_zstd()
    {
        // Any exception type is accepted.
        Assert.ThrowsAny<Exception>(() => ZstdHelper.Decompress(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
    }

    [Fact]
    public void GetDescription_reads_the_description_or_falls_back_to_name_or_number()
    {
        Assert.Equal("催菜", RestaurantSettleFuncType.ReminderDish.GetDescription());
        Assert.Equal("催菜", RestaurantSettleFuncType.ReminderDish.GetDesc());
        Assert.Equal("None", RestaurantSettleFuncType.None.GetDescription());
        // None has no description, so its name is returned; 6 is no named member, so its number is
        // returned.
        Assert.Equal("6", ((RestaurantSettleFuncType)6).GetDescription());
    }

    [Fact]
    public void String_checks_and_date_text()
    {
        Assert.True(((string)null).IsEmpty());
        // IsEmpty does not treat whitespace as empty; IsBlank does.
        Assert.False(" ".IsEmpty());
        Assert.True(" ".IsBlank());
        Assert.Equal(string.Empty, ((string)null).SafeString());
        // The time of day is dropped.
        Assert.Equal("2024-03-05", new DateTime(2024, 3, 5, 18, 30, 0).ToDateString());
    }

    [Theory]
    [InlineData(0, "零")]
    [InlineData(9, "九")]
    [InlineData(10, "10")]
    [InlineData(-1, "-1")]
    public void ToChineseDigit_converts_single_digits_only(int number, string expected)
    {
        Assert.Equal(expected, CommonHelper.ToChineseDigit(number));
    }

    [Fact]
    public void ToChineseList_names_weekdays_with_zero_as_sunday_and_keeps_separators_for_unknown_numbers()
    {
        Assert.Equal("日、一、六", CommonHelper.ToChineseList(new List<int> { 0, 1, 6 }));
        // 9 is no weekday and gives an empty entry, yet both separators stay.
        Assert.Equal("一、、三", CommonHelper.ToChineseList(new List<int> { 1, 9, 3 }));
        Assert.Equal("二/四", CommonHelper.ToChineseList(new List<int> { 2, 4 }, "/"));
        Assert.Equal(string.Empty, CommonHelper.ToChineseList(new List<int>()));
    }
}
