/*
 * Turns a stored print record's content into a preview image, returned as an SVG data URL.
 * GetPrintRecordImageBase64 looks up the printer to get its line width. ParseDocument rebuilds a
 * TicketDocument from JSON, or else from plain text under a title. RenderSvg then lays the lines
 * out with fixed pixel metrics. The SVG markup is built as text and base64-encoded from UTF-8,
 * with no image library involved.
 */
using System.Net;
using System.Text;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Print;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services.Print
{
    /// <summary>
    /// 打印预览：把打印记录的内容画成小票图片
    /// </summary>
    public class PrintPreviewService : PrintBaseService
    {
        /// <summary>
        /// 每个半角字符的宽度（像素）
        /// </summary>
        private const int CharWidth = 12;

        /// <summary>
        /// 行高（像素）
        /// </summary>
        private const int LineHeight = 30;

        /// <summary>
        /// 打印记录内容的预览图（data URL，可直接作为 img 的 src）
        /// </summary>
        /// <param name="printContent">打印记录的打印内容</param>
        /// <param name="printerId">打印机Id（按它的纸宽排版，没有时按80mm）</param>
        /// <param name="ticketType">小票类型（内容不是小票格式时作为标题）</param>
        public static async Task<string> GetPrintRecordImageBase64(string printContent, long printerId, PrintTicketType ticketType)
        {
            BiPrinterInfo printer = null;
            // A printerId of 0 or less skips the lookup. An unknown id also leaves printer null,
            // and both cases fall back to a 48-column line width.
            if (printerId > 0)
            {
                printer = await Db.Queryable<BiPrinterInfo>().FirstAsync(x => x.PrinterId == printerId);
            }
            var lineWidth = printer == null ? 48 : TicketDocument.GetLineWidth(printer.PaperType, printer.PrinterType);
            var document = ParseDocument(printContent, ticketType);
            var svg = RenderSvg(document, lineWidth);
            // The data URL prefix lets the result be used directly as an image source.
            return "data:image/svg+xml;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(svg));
        }

        private static TicketDocument ParseDocument(string printContent, PrintTicketType ticketType)
        {
            // Only content whose first non-blank character is '{' is tried as JSON. A parse
            // failure is logged as a warning, and a parsed document with no lines is also treated
            // as plain text.
            if (!string.IsNullOrWhiteSpace(printContent) && printContent.TrimStart().StartsWith("{"))
            {
                try
                {
                    var document = JsonConvert.DeserializeObject<TicketDocument>(printContent);
                    if (document?.Lines?.Count > 0) return document;
                }
                catch (Exception ex)
                {
                    LogUtil.Warn("打印内容不是小票格式：" + ex.Message);
                }
            }
            // 不是小票格式：按文本逐行显示
            var result = new TicketDocument();
            // In the fallback, the ticket type's description becomes the title, followed by a
            // separator line.
            result.AddTitle(ticketType.GetDescription());
            result.AddSeparator();
            // '\r' is removed first so CRLF and LF content split into the same lines. Null or
            // empty content gives one empty text line under the title.
            foreach (var line in (printContent ?? string.Empty).Replace("\r", "").Split('\n'))
            {
                result.AddText(line);
            }
            return result;
        }

        /// <summary>
        /// 按行画成 SVG（等宽字体，倍宽的行字号加倍）
        /// </summary>
        private static string RenderSvg(TicketDocument document, int lineWidth)
        {
            var rows = new List<(string text, int align, bool bold, int fontSize)>();
            foreach (var line in document.Lines)
            {
                // Each line is wrapped as a one-line document, so every wrapped row still knows
                // its source line's alignment, bold flag and font size.
                var single = new TicketDocument { Lines = new List<TicketLine> { line } };
                int width = line.FontSize == 2 ? lineWidth / 2 : lineWidth;
                foreach (var text in single.ToTextLines(lineWidth))
                {
                    // Blank rows become empty. Text lines are trimmed and keep their alignment.
                    // Other line types keep their inner spacing and are drawn left-aligned (align
                    // 0).
                    rows.Add((text.Trim() == string.Empty ? string.Empty : (line.LineType == TicketLineType.Text ? text.Trim() : text), line.LineType == TicketLineType.Text ? line.Align : 0, line.Bold, line.FontSize));
                }
            }

            int padding = 16;
            // For example, a lineWidth of 48 gives 48*12 + 2*16 = 608 pixels.
            int imageWidth = lineWidth * CharWidth + padding * 2;
            int y = padding;
            var body = new StringBuilder();
            foreach (var (text, align, bold, fontSize) in rows)
            {
                int scale = fontSize == 2 ? 2 : 1;
                // Any fontSize of 1 or more takes a double row height of 60, but only fontSize 2
                // doubles the font to 40. For example, a normal first row moves y from 16 to 46
                // and draws its baseline at 38.
                int height = fontSize >= 1 ? LineHeight * 2 : LineHeight;
                y += height;
                string anchor = align == 1 ? "middle" : align == 2 ? "end" : "start";
                // Align 1 centres at half the width, align 2 right-aligns at the right padding,
                // and every other value is left-aligned at the left padding.
                int x = align == 1 ? imageWidth / 2 : align == 2 ? imageWidth - padding : padding;
                // The text is HTML-encoded so characters like < and & cannot break the SVG markup.
                // xml:space="preserve" keeps the spaces used for column padding.
                body.Append($"<text x=\"{x}\" y=\"{y - 8}\" text-anchor=\"{anchor}\" font-size=\"{20 * scale}\"{(bold ? " font-weight=\"bold\"" : string.Empty)} xml:space=\"preserve\">{WebUtility.HtmlEncode(text)}</text>");
            }
            // The height is the last row's bottom plus the bottom padding, so it grows with the
            // number of rows.
            int imageHeight = y + padding;
            return $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{imageWidth}\" height=\"{imageHeight}\" viewBox=\"0 0 {imageWidth} {imageHeight}\">"
                + $"<rect width=\"100%\" height=\"100%\" fill=\"#ffffff\"/>"
                + $"<g font-family=\"'SimSun','NSimSun','Courier New',monospace\" fill=\"#000000\">{body}</g></svg>";
        }
    }
}
