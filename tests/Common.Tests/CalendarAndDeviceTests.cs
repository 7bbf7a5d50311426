/*
 * Checks the common library's helpers by calling them with fixed dates, bytes and strings and
 * asserting exact results, so the expected values define their behaviour. The helpers covered are
 * lunar dates, festivals and solar terms, solar holidays and week names, and duration text. The
 * tests also cover on-screen keyboard strings, scale serial frame parsing, image header sizes and
 * local image paths, cancellation reasons, and a JSON converter for long ids. The keyboard test
 * swaps a static send hook and restores it in a finally block, so no other test sees the swap.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Json;
using DALLALIN.RMS.Common.Tasks;
using Newtonsoft.Json;

namespace Common.Tests
{
    public class CalendarAndDeviceTests
    {
        [Fact]
        public void Lunar_dates_and_festivals()
        {
            // The lunar year 2024 begins on 2024-02-10, so that date renders as the first day of
            // the first month under the year's stem-branch name, and the same day is reported as
            // the Spring Festival.
            Assert.Equal("甲辰年正月初一", DateTimeUtil.GetChinaDate(new DateTime(2024, 2, 10)));
            Assert.Equal("春节", DateTimeUtil.GetChinaHoliday(new DateTime(2024, 2, 10)));
            // 2024 年腊月只有 29 天：廿九即除夕
            Assert.Equal("腊月廿九", DateTimeUtil.GetChinaMonth(new DateTime(2025, 1, 28)) + DateTimeUtil.GetChinaDay(new DateTime(2025, 1, 28)));
            // GetChinaHoliday has to find the eve from the real length of the twelfth month rather
            // than from a fixed thirtieth day.
            Assert.Equal("除夕", DateTimeUtil.GetChinaHoliday(new DateTime(2025, 1, 28)));
            // 闰月不算节日
            Assert.Equal("闰四月", DateTimeUtil.GetChinaMonth(new DateTime(2020, 5, 23)));
            // DateTimeCoreUtil is held to the same results as DateTimeUtil; 2023-06-22 is the
            // fifth day of the fifth lunar month, the Dragon Boat Festival.
            Assert.Equal("端午节", DateTimeCoreUtil.GetChinaHoliday(new DateTime(2023, 6, 22)));
            // 2020-05-27 is the fifth day of the leap fourth month that began on 2020-05-23, so
            // the empty result shows the festival lookup checks the leap flag and not just the
            // month and day.
            Assert.Equal(string.Empty, DateTimeUtil.GetChinaHoliday(new DateTime(2020, 5, 27)));
        }

        [Fact]
        public void Solar_terms_fall_on_the_beijing_day_the_sun_crosses_15_degrees()
        {
            Assert.Equal("立春", DateTimeUtil.GetSolarTerm(new DateTime(2024, 2, 4)));
            // Start of Spring falls on 4 February in 2024 but on 3 February in 2025, and the
            // following day returns empty: a term is named only on the single day it begins, so a
            // fixed-date table could not pass both years.
            Assert.Equal("立春", DateTimeUtil.GetSolarTerm(new DateTime(2025, 2, 3)));
            Assert.Equal(string.Empty, DateTimeUtil.GetSolarTerm(new DateTime(2025, 2, 4)));
            // The winter solstice check goes through DateTimeCoreUtil so that both classes are
            // covered.
            Assert.Equal("冬至", DateTimeCoreUtil.GetSolarTerm(new DateTime(2024, 12, 21)));
        }

        [Fact]
        public void Solar_holidays_and_week_names()
        {
            Assert.Equal("国庆节", DateTimeUtil.GetHoliday(new DateTime(2024, 10, 1)));
            // Mother's Day is the second Sunday of May: 2024-05-12 matches, while 2024-05-05, the
            // first Sunday, must return empty, so the rule counts Sundays instead of matching any
            // Sunday.
            Assert.Equal("母亲节", DateTimeUtil.GetHoliday(new DateTime(2024, 5, 12)));
            Assert.Equal(string.Empty, DateTimeUtil.GetHoliday(new DateTime(2024, 5, 5)));
            // 2024-05-01 was a Wednesday; the second argument picks the wording, 2 giving the
            // short 周 form and 1 the 星期 form.
            Assert.Equal("周三", DateTimeUtil.GetCurrentWeekName(new DateTime(2024, 5, 1), 2));
            Assert.Equal("星期三", DateTimeUtil.GetCurrentWeekName(new DateTime(2024, 5, 1), 1));
            // Digits in the comma list name weekdays with 0 as Sunday and 1 as Monday; 9 names no
            // weekday and is dropped, and the output keeps the input order.
            Assert.Equal(new[] { "周一", "周日" }, DateTimeUtil.GetWeekenDayNames("1,0,9"));
        }

        [Fact]
        public void Durations_show_in_chinese_units_or_as_a_clock()
        {
            var begin = new DateTime(2024, 1, 1, 8, 0, 0);
            // The span is split into whole days first: 26 h 5 min is 1 day plus 2 h 5 min, written
            // in Chinese units.
            Assert.Equal("1天2小时5分钟", DateTimeCoreUtil.GetTimeDifferenceFormatted(begin, begin.AddHours(26).AddMinutes(5)));
            // With a third argument of 0 the same span is shown as a clock whose hour field is not
            // wrapped at 24, hence 26:05:00.
            Assert.Equal("26:05:00", DateTimeCoreUtil.GetTimeDifferenceFormatted(begin, begin.AddHours(26).AddMinutes(5), 0));
            // ToHourMin reads its receiver as seconds, so 5400 s is 1 h 30 min. With true, a zero
            // minute part is dropped and 3600 gives only hours; with false, a zero hour part is
            // still written and 1800 gives 0 hours 30 minutes.
            Assert.Equal("1小时30分钟", 5400.ToHourMin(true));
            Assert.Equal("1小时", 3600.ToHourMin(true));
            Assert.Equal("0小时30分钟", 1800.ToHourMin(false));
        }

        [Fact]
        public async Task Screen_keyboard_keys_go_to_the_window_sender_in_sendkeys_form()
        {
            var sent = new List<string>();
            // KeyboardHelper sends through a static delegate; pointing it at the list captures
            // each key string, and the finally block resets it to null so later code does not
            // write into this list.
            KeyboardHelper.WinFormSendKey = sent.Add;
            try
            {
                // In SendKeys syntax +, ( and ) are control characters, so literal text must wrap
                // each one in braces, giving a{+}{(}b{)}.
                await KeyboardHelper.SetString("a+(b)");
                // The delete key is sent as a backspace, per the expected {BACKSPACE}.
                await KeyboardHelper.SendDel();
                await KeyboardHelper.SendEnter();
                await KeyboardHelper.SendNum7();
            }
            finally
            {
                KeyboardHelper.WinFormSendKey = null;
            }
            Assert.Equal(new[] { "a{+}{(}b{)}", "{BACKSPACE}", "{ENTER}", "7" }, sent);
            // The enum value matches the Windows virtual-key code for Escape.
            Assert.Equal(0x1B, (int)KeyboardHelper.VirtualKeyCode.Escape);
        }

        [Fact]
        public void Scale_reader_finds_frames_split_across_reads_and_keeps_the_rest()
        {
            // 顶尖 PS1X：噪声 + 完整帧 + 下一帧的前半
            var frame = new byte[] { 0x01, 0x02, 0x30, 0x30, 0x31, 0x2E, 0x32, 0x33, 0x34, 0x30, 0x30, 0x30, 0x30, 0x03, 0x04 };
            // The input is one stray leading byte, then the complete frame, then the first three
            // bytes of a following frame that a read boundary cut off.
            var data = new byte[] { 0x55 }.Append(frame).Append(new byte[] { 0x01, 0x02, 0x30 });
            var rests = new List<byte[]>();
            // The callback gets only the leftover bytes that do not yet form a frame;
            // Assert.Single shows it is called once, so a caller can put this tail in front of the
            // next read.
            SteelyardReadUtil.PS1XReader(data, rests.Add);
            Assert.Single(rests);
            Assert.Equal(new byte[] { 0x01, 0x02, 0x30 }, rests[0]);

            // 大华 30Ab：行以 0A 0D 结尾，未结束的行等待后续数据
            var dh = new List<byte[]>();
            // Everything through the first line ending is a finished line; the two bytes after it
            // have no ending and are the only chunk handed back.
            SteelyardReadUtil.DHReader(new byte[] { 0x20, 0x31, 0x0A, 0x0D, 0x20, 0x32 }, dh.Add);
            Assert.Equal(new byte[] { 0x20, 0x32 }, Assert.Single(dh));
        }

        [Fact]
        public async Task Image_size_is_read_from_the_header_and_urls_map_to_one_local_file()
        {
            // Both arrays hold only signature and header bytes and no image data, so GetImageSize
            // must take the dimensions from the header without decoding a picture.
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0x07, 0x80, 0, 0, 0x04, 0x38 };
            Assert.Equal(new System.Drawing.Size(1920, 1080), await ImageUtil.GetImageSize(png));
            var jpeg = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 4, 0, 0, 0xFF, 0xC0, 0, 11, 8, 0x01, 0xE0, 0x02, 0x80, 3, 0, 0 };
            Assert.Equal(new System.Drawing.Size(640, 480), await ImageUtil.GetImageSize(jpeg));
            // Sixteen zero bytes match neither signature, and the failure surfaces as the
            // library's MessageException rather than as an empty size.
            await Assert.ThrowsAsync<DALLALIN.RMS.Common.Exceptions.MessageException>(() => ImageUtil.GetImageSize(new byte[16]));

            // The query string is not part of the local name and the extension is lower-cased, so
            // both URLs resolve to the same cached file ending in .jpg.
            var a = ImageUtil.GetLocalImgFullName("https://img.example.com/dish/1.JPG?x-oss-process=resize");
            Assert.Equal(a, ImageUtil.GetLocalImgFullName("https://img.example.com/dish/1.JPG"));
            Assert.EndsWith(".jpg", a);
            // A bare file name is simply joined to LocalImageDirectory.
            Assert.Equal(Path.Combine(ImageUtil.LocalImageDirectory, "x.png"), ImageUtil.GetLocalImgFullName("x.png"));
        }

        [Fact]
        public void Cancellation_keeps_the_first_reason_and_a_timeout_reports_itself()
        {
            // A one-minute timeout keeps this source from expiring while the test runs, so its
            // reason comes only from the manual calls.
            using var manual = new CancellationSourceWithReason(TimeSpan.FromMinutes(1));
            Assert.Null(manual.Reason);
            manual.Cancel("M");
            // The second Cancel leaves the reason untouched, because only the first reason is
            // kept.
            manual.Cancel("later");
            Assert.Equal("M", manual.Reason);

            using var timed = new CancellationSourceWithReason(TimeSpan.FromMilliseconds(10));
            // The 10 ms timeout cancels the token on its own. The 5 s bound on the wait keeps the
            // test from hanging, and the recorded reason is then the class's TimeoutReason.
            Assert.True(timed.Token.WaitHandle.WaitOne(TimeSpan.FromSeconds(5)));
            Assert.Equal(CancellationSourceWithReason.TimeoutReason, timed.Reason);
        }

        [Fact]
        public void Long_ids_travel_as_strings()
        {
            var settings = new JsonSerializerSettings { Converters = { new LongJsonConverter() } };
            // 9007199254740993 is 2^53 + 1, past the integers a JavaScript number holds exactly,
            // so the converter writes longs as JSON strings and reads them back without loss.
            Assert.Equal("{\"Id\":\"9007199254740993\"}", JsonConvert.SerializeObject(new { Id = 9007199254740993L }, settings));
            Assert.Equal(9007199254740993L, JsonConvert.DeserializeObject<Dictionary<string, long>>("{\"Id\":\"9007199254740993\"}", settings)["Id"]);
            // Reading also accepts a plain JSON number, so payloads with numeric ids still parse.
            Assert.Equal(12L, JsonConvert.DeserializeObject<Dictionary<string, long>>("{\"Id\":12}", settings)["Id"]);
        }
    }
}
