using System.Text;

namespace DALLALIN.RMS.Print
{
    /// <summary>
    /// 打印机指令集（ESC/POS），按打印机品牌取得
    /// </summary>
    public class PosCommands
    {
        /// <summary>
        /// 初始化打印机 ESC @
        /// </summary>
        public byte[] Init { get; set; } = { 0x1B, 0x40 };

        /// <summary>
        /// 选择汉字模式 FS &amp;
        /// </summary>
        public byte[] ChineseMode { get; set; } = { 0x1C, 0x26 };

        /// <summary>
        /// 左对齐 ESC a 0
        /// </summary>
        public byte[] AlignLeft { get; set; } = { 0x1B, 0x61, 0x00 };

        /// <summary>
        /// 居中 ESC a 1
        /// </summary>
        public byte[] AlignCenter { get; set; } = { 0x1B, 0x61, 0x01 };

        /// <summary>
        /// 右对齐 ESC a 2
        /// </summary>
        public byte[] AlignRight { get; set; } = { 0x1B, 0x61, 0x02 };

        /// <summary>
        /// 加粗开 ESC E 1
        /// </summary>
        public byte[] BoldOn { get; set; } = { 0x1B, 0x45, 0x01 };

        /// <summary>
        /// 加粗关 ESC E 0
        /// </summary>
        public byte[] BoldOff { get; set; } = { 0x1B, 0x45, 0x00 };

        /// <summary>
        /// 倍高倍宽 GS ! 0x11
        /// </summary>
        public byte[] DoubleSize { get; set; } = { 0x1D, 0x21, 0x11 };

        /// <summary>
        /// 倍高 GS ! 0x01
        /// </summary>
        public byte[] DoubleHeight { get; set; } = { 0x1D, 0x21, 0x01 };

        /// <summary>
        /// 正常字号 GS ! 0
        /// </summary>
        public byte[] NormalSize { get; set; } = { 0x1D, 0x21, 0x00 };

        /// <summary>
        /// 换行 LF
        /// </summary>
        public byte[] NewLine { get; set; } = { 0x0A };

        /// <summary>
        /// 走纸并半切 GS V 66 n
        /// </summary>
        public byte[] Cut { get; set; } = { 0x1D, 0x56, 0x42, 0x00 };

        /// <summary>
        /// 蜂鸣 ESC B n t（n 次，每次 t*50ms）
        /// </summary>
        public byte[] Beep { get; set; } = { 0x1B, 0x42, 0x03, 0x02 };

        /// <summary>
        /// 开钱箱 ESC p m t1 t2
        /// </summary>
        public byte[] OpenCashBox { get; set; } = { 0x1B, 0x70, 0x00, 0x3C, 0xFF };

        /// <summary>
        /// 是否标签打印机（标签纸打印完只走纸到下一张，不切纸）
        /// </summary>
        public bool IsLabel { get; set; }

        /// <summary>
        /// 是否网络打印机
        /// </summary>
        public bool IsLan { get; set; }

        /// <summary>
        /// 标签纸定位到下一张 GS FF
        /// </summary>
        public byte[] LabelFeed { get; set; } = { 0x1D, 0x0C };

        /// <summary>
        /// 中文编码：GBK（936）
        /// </summary>
        public Encoding Encoding => EscPosCommandHelper.GbkEncoding;

        /// <summary>
        /// 按蜂鸣次数得到蜂鸣指令
        /// </summary>
        public byte[] GetBeep(int count)
        {
            if (count <= 0) return Array.Empty<byte>();
            if (count > 9) count = 9;
            return new byte[] { Beep[0], Beep[1], (byte)count, Beep.Length > 3 ? Beep[3] : (byte)0x02 };
        }

        /// <summary>
        /// 走纸 n 行 ESC d n
        /// </summary>
        public byte[] FeedLines(int lines)
        {
            if (lines <= 0) return Array.Empty<byte>();
            if (lines > 255) lines = 255;
            return new byte[] { 0x1B, 0x64, (byte)lines };
        }
    }
}
