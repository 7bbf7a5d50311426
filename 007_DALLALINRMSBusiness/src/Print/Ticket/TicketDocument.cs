/*
 * Holds a ticket as a list of abstract lines (text, separator, blank, columns) built with
 * chainable Add methods. It renders them either as plain text lines for preview or as an ESC/POS
 * byte stream for a given command set. Both renderings share Wrap and LayoutColumns, so a line
 * breaks the same way in preview and on paper. Width is counted in half-width units measured by
 * EscPosCommandHelper.GetTextWidth, double-size lines get half the width, and GetLineWidth maps
 * paper and printer type to that width.
 */
using System.Text;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

namespace DALLALIN.RMS.Print
{
    /// <summary>
    /// 小票行类型
    /// </summary>
    public enum TicketLineType
    {
        /// <summary>
        /// 文本
        /// </summary>
        Text = 0,
        /// <summary>
        /// 分隔线
        /// </summary>
        Separator = 1,
        /// <summary>
        /// 多列（按列宽比例排版）
        /// </summary>
        Columns = 2,
        /// <summary>
        /// 空行
        /// </summary>
        Blank = 3,
    }

    /// <summary>
    /// 小票的一行
    /// </summary>
    public class TicketLine
    {
        /// <summary>
        /// Defaults to Text, so lines added by AddTitle and AddText need not set it.
        /// </summary>
        public TicketLineType LineType { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// 0 左 1 中 2 右
        /// </summary>
        public int Align { get; set; }

        public bool Bold { get; set; }

        /// <summary>
        /// 0 正常 1 倍高 2 倍高倍宽
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// 多列内容
        /// </summary>
        public List<string> Columns { get; set; }

        /// <summary>
        /// 多列宽度比例（与 Columns 一一对应）
        /// </summary>
        public List<int> ColumnWeights { get; set; }
    }

    /// <summary>
    /// 一张小票的内容（与打印机无关），打印时按打印机的纸宽和指令集转成 ESC/POS 字节
    /// </summary>
    public class TicketDocument
    {
        public string Title { get; set; }

        public List<TicketLine> Lines { get; set; } = new List<TicketLine>();

        #region 组装
        public TicketDocument AddTitle(string text)
        {
            // Font size 2 is double height and width, so the title wraps at half the line width.
            Lines.Add(new TicketLine { Text = text, Align = 1, Bold = true, FontSize = 2 });
            return this;
        }

        public TicketDocument AddText(string text, int align = 0, bool bold = false, int fontSize = 0)
        {
            // Null text becomes empty, which prints an empty line rather than skipping it.
            Lines.Add(new TicketLine { Text = text ?? string.Empty, Align = align, Bold = bold, FontSize = fontSize });
            return this;
        }

        /// <summary>
        /// 名称：值，值为空时不加
        /// </summary>
        public TicketDocument AddField(string label, string value)
        {
            // A blank or whitespace value drops the whole line, label included.
            if (string.IsNullOrWhiteSpace(value)) return this;
            return AddText($"{label}：{value}");
        }

        public TicketDocument AddSeparator()
        {
            Lines.Add(new TicketLine { LineType = TicketLineType.Separator });
            return this;
        }

        public TicketDocument AddBlank()
        {
            Lines.Add(new TicketLine { LineType = TicketLineType.Blank });
            return this;
        }

        public TicketDocument AddColumns(List<string> columns, List<int> weights, bool bold = false)
        {
            // Weights are not checked here; LayoutColumns falls back to equal weights when the
            // counts differ.
            Lines.Add(new TicketLine { LineType = TicketLineType.Columns, Columns = columns, ColumnWeights = weights, Bold = bold });
            return this;
        }
        #endregion

        #region 纸宽
        /// <summary>
        /// 每行可打印的半角字符数
        /// </summary>
        public static int GetLineWidth(int paperType, int printerType)
        {
            // Label printers always get 32 whatever the paper type; unknown paper types get the 80
            // mm width.
            if (printerType == (int)PrinterType.Label) return 32;
            switch ((PrinterPaperType)paperType)
            {
                case PrinterPaperType.Paper76:
                    return 40;
                case PrinterPaperType.Paper80:
                default:
                    return 48;
            }
        }
        #endregion

        #region 文本排版
        /// <summary>
        /// 纯文本形式（预览、测试用）
        /// </summary>
        public List<string> ToTextLines(int lineWidth)
        {
            var result = new List<string>();
            foreach (var line in Lines)
            {
                // Double-size characters take two units each, so e.g. 48 becomes 24; double height
                // (1) keeps the full width.
                int width = line.FontSize == 2 ? lineWidth / 2 : lineWidth;
                switch (line.LineType)
                {
                    case TicketLineType.Separator:
                        // Separators always span the full width, regardless of FontSize.
                        result.Add(new string('-', lineWidth));
                        break;
                    case TicketLineType.Blank:
                        result.Add(string.Empty);
                        break;
                    case TicketLineType.Columns:
                        result.AddRange(LayoutColumns(line.Columns, line.ColumnWeights, width));
                        break;
                    default:
                        foreach (var part in Wrap(line.Text, width))
                        {
                            // In the text form, bold and font size affect only the width used.
                            result.Add(Pad(part, width, line.Align));
                        }
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// 按显示宽度折行
        /// </summary>
        public static List<string> Wrap(string text, int width)
        {
            var result = new List<string>();
            // Carriage returns are dropped and each newline starts a new output line; null or
            // empty input gives one empty line.
            text ??= string.Empty;
            foreach (var rawLine in text.Replace("\r", "").Split('\n'))
            {
                var sb = new StringBuilder();
                int current = 0;
                foreach (var ch in rawLine)
                {
                    int w = EscPosCommandHelper.GetTextWidth(ch.ToString());
                    // A character starts a new line when it would overflow, unless the line is
                    // still empty. A single character wider than width is therefore kept on its
                    // own line rather than breaking endlessly.
                    if (current + w > width && sb.Length > 0)
                    {
                        result.Add(sb.ToString());
                        sb.Clear();
                        current = 0;
                    }
                    sb.Append(ch);
                    current += w;
                }
                // The last segment is always added, so an empty line between two newlines is kept.
                result.Add(sb.ToString());
            }
            return result;
        }

        private static string Pad(string text, int width, int align)
        {
            int w = EscPosCommandHelper.GetTextWidth(text);
            int space = Math.Max(0, width - w);
            switch (align)
            {
                case 1:
                    // Centring puts half of the spare space on the left, rounded down; right
                    // alignment puts all of it on the left. The right side is never padded.
                    return new string(' ', space / 2) + text;
                case 2:
                    return new string(' ', space) + text;
                default:
                    return text;
            }
        }

        /// <summary>
        /// 多列排版：第一列左对齐可折行，其余列右对齐
        /// </summary>
        private static List<string> LayoutColumns(List<string> columns, List<int> weights, int width)
        {
            var result = new List<string>();
            if (columns == null || columns.Count == 0) return result;
            // Missing or mismatched weights mean equal columns.
            if (weights == null || weights.Count != columns.Count) weights = columns.Select(_ => 1).ToList();
            int total = weights.Sum();
            // Integer division rounds each width down and the remainder goes to the first column.
            // Width 40 with 4:1:1 gives 26, 6 and 6, which sum to 38, so the first becomes 28.
            var widths = weights.Select(w => width * w / total).ToList();
            widths[0] += width - widths.Sum();

            // Only the first column wraps. The other columns are right-aligned in their widths and
            // are not truncated.
            var firstParts = Wrap(columns[0], widths[0]);
            var sb = new StringBuilder();
            sb.Append(firstParts[0]).Append(new string(' ', Math.Max(0, widths[0] - EscPosCommandHelper.GetTextWidth(firstParts[0]))));
            for (int i = 1; i < columns.Count; i++)
            {
                var text = columns[i] ?? string.Empty;
                int w = EscPosCommandHelper.GetTextWidth(text);
                sb.Append(new string(' ', Math.Max(0, widths[i] - w))).Append(text);
            }
            // Trailing spaces are removed, which matters when the later columns are empty.
            // Continuation lines of the first column follow, left-aligned, with nothing in the
            // other columns.
            result.Add(sb.ToString().TrimEnd());
            for (int i = 1; i < firstParts.Count; i++)
            {
                result.Add(firstParts[i]);
            }
            return result;
        }
        #endregion

        #region ESC/POS
        /// <summary>
        /// 转成打印机指令
        /// </summary>
        /// <param name="commands">打印机指令集</param>
        /// <param name="lineWidth">每行半角字符数</param>
        /// <param name="beepCount">蜂鸣次数</param>
        /// <param name="openCashBox">是否开钱箱</param>
        /// <param name="bottomBlankCount">底部空白行数</param>
        public byte[] ToEscPos(PosCommands commands, int lineWidth, int beepCount = 0, bool openCashBox = false, int bottomBlankCount = 0)
        {
            var encoding = commands.Encoding;
            using var ms = new MemoryStream();
            void Write(byte[] bytes)
            {
                // Null or empty command bytes are skipped, so a command set can leave out features
                // it lacks.
                if (bytes != null && bytes.Length > 0) ms.Write(bytes, 0, bytes.Length);
            }
            void WriteText(string text)
            {
                Write(encoding.GetBytes(text ?? string.Empty));
                Write(commands.NewLine);
            }

            Write(commands.Init);
            Write(commands.ChineseMode);
            // The cash drawer command goes out before any content.
            if (openCashBox) Write(commands.OpenCashBox);

            foreach (var line in Lines)
            {
                switch (line.LineType)
                {
                    case TicketLineType.Separator:
                        Write(commands.AlignLeft);
                        WriteText(new string('-', lineWidth));
                        // continue skips the size and bold handling below; separators and blanks
                        // rely on the reset done after the previous line.
                        continue;
                    case TicketLineType.Blank:
                        Write(commands.NewLine);
                        continue;
                }

                int width = line.FontSize == 2 ? lineWidth / 2 : lineWidth;
                // Size and bold are set for each line and reset after it, so one line's style
                // never carries into the next.
                Write(line.FontSize == 2 ? commands.DoubleSize : line.FontSize == 1 ? commands.DoubleHeight : commands.NormalSize);
                Write(line.Bold ? commands.BoldOn : commands.BoldOff);
                if (line.LineType == TicketLineType.Columns)
                {
                    // Columns are laid out with spaces, so the printer alignment stays left.
                    Write(commands.AlignLeft);
                    foreach (var text in LayoutColumns(line.Columns, line.ColumnWeights, width))
                    {
                        WriteText(text);
                    }
                }
                else
                {
                    Write(line.Align == 1 ? commands.AlignCenter : line.Align == 2 ? commands.AlignRight : commands.AlignLeft);
                    foreach (var text in Wrap(line.Text, width))
                    {
                        WriteText(text);
                    }
                }
                Write(commands.NormalSize);
                Write(commands.BoldOff);
            }

            Write(commands.AlignLeft);
            // At least 3 lines are fed, plus the requested blank count capped at 20, e.g. 30
            // requested gives 23.
            Write(commands.FeedLines(Math.Min(bottomBlankCount, 20) + 3));
            // Label printers advance to the next label instead of cutting.
            if (commands.IsLabel)
            {
                Write(commands.LabelFeed);
            }
            else
            {
                Write(commands.Cut);
            }
            // The beep is sent last, after the cut.
            Write(commands.GetBeep(beepCount));
            return ms.ToArray();
        }
        #endregion
    }
}
