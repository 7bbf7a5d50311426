/*
 * Supplies the GBK encoding used for receipt text and a per-brand ESC/POS command set.
 * GetCommandByPrinterBrand always returns a PosCommands carrying the LAN and label flags. Only the
 * Unknown brand also fills the cut and font-size byte sequences; other brands keep PosCommands'
 * own defaults. GetTextWidth measures printed width as a GBK byte count.
 */
using System.Text;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

namespace DALLALIN.RMS.Print
{
    /// <summary>
    /// ESC/POS 指令帮助类
    /// </summary>
    public static class EscPosCommandHelper
    {
        /// <summary>
        /// This is Lazy so the code-page provider is registered once, on first use, before code
        /// page 936 is requested. On .NET Core only a few encodings are available until that
        /// provider is registered.
        /// </summary>
        private static readonly Lazy<Encoding> gbk = new Lazy<Encoding>(() =>
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(936);
        });

        /// <summary>
        /// GBK 编码（中文小票打印机的默认字符集）
        /// </summary>
        public static Encoding GbkEncoding => gbk.Value;

        /// <summary>
        /// 根据打印机品牌取得打印指令集
        /// </summary>
        /// <param name="brandType">打印机品牌</param>
        /// <param name="isLan">1 网络打印机 0 其他</param>
        /// <param name="isLabel">是否标签打印</param>
        /// <returns></returns>
        public static PosCommands GetCommandByPrinterBrand(PrinterBrandType brandType, int isLan, bool isLabel)
        {
            var commands = new PosCommands
            {
                IsLan = isLan == 1,
                IsLabel = isLabel,
            };
            switch (brandType)
            {
                case PrinterBrandType.Unknown:
                    // 品牌未知：只用最基本的指令，切纸用全切 GS V 0（所有 ESC/POS 机型都支持）
                    commands.Cut = new byte[] { 0x1D, 0x56, 0x00 };
                    commands.DoubleSize = new byte[] { 0x1C, 0x21, 0x0C, 0x1B, 0x21, 0x30 };
                    commands.NormalSize = new byte[] { 0x1C, 0x21, 0x00, 0x1B, 0x21, 0x00 };
                    break;
                // Any brand other than Unknown returns the object with only IsLan and IsLabel set.
                default:
                    break;
            }
            return commands;
        }

        /// <summary>
        /// 文字按 GBK 编码后的显示宽度（全角 2，半角 1）
        /// </summary>
        public static int GetTextWidth(string text)
        {
            // Null or empty text has width 0. Otherwise GBK stores full-width characters in two
            // bytes and ASCII in one. For example, two Chinese characters plus "A" give 2*2+1 = 5
            // columns.
            if (string.IsNullOrEmpty(text)) return 0;
            return GbkEncoding.GetByteCount(text);
        }
    }
}
