/*
 * Abstract base for template printing. A derived class turns a template and a print model into
 * BasePrintData (positioned rows of text, images or codes). This class draws that data onto a
 * white GDI+ bitmap and converts the bitmap into ESC/POS raster commands. Callers set the paper
 * first (SetPaperType or SetPaperWidth fix BitmapWidth and BitmapHeight), then call GetPrintData,
 * which records the template in BaseTicket before BuildPrintData runs. PrintDataToBitmap then
 * serves preview and PrintDataToByte serves printing. Lookup helpers let templates name model
 * values by property name, [Description] text or dotted path.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Reflection;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Print.Tool
{
    /// <summary>
    /// 模板打印工具基类：模板 + 打印模型 → 打印数据 → 图片 / 打印机指令（图片以光栅位图 GS v 0 发送）
    /// </summary>
    public abstract class BaseTool
    {
        /// <summary>
        /// 打印机分辨率：每毫米点数（203dpi）
        /// </summary>
        protected const int DotsPerMm = 8;

        /// <summary>
        /// 默认字号（像素）
        /// </summary>
        protected const int DefaultFontSize = 24;

        /// <summary>
        /// 打印字体
        /// </summary>
        protected const string FontName = "SimHei";

        /// <summary>
        /// Shared by all tools for the life of the process; an image source that does not answer
        /// within 10 seconds fails the load instead of holding up the print.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// 画布宽（点）
        /// </summary>
        public int BitmapWidth { get; protected set; } = 576;

        /// <summary>
        /// 画布高（点，小票为 0：按内容计算）
        /// </summary>
        public int BitmapHeight { get; protected set; }

        /// <summary>
        /// 当前模板
        /// </summary>
        public BaseTicket BaseTicket { get; set; }

        /// <summary>
        /// 打印机
        /// </summary>
        public BiPrinterInfo PrinterInfo { get; set; }

        /// <summary>
        /// 打印机指令集
        /// </summary>
        public PosCommands PosCommands { get; set; }

        #region 纸张

        /// <summary>
        /// 按打印纸规格设置画布：76mm 纸 512 点、其余小票纸（100~199）576 点、标签纸（200~299）40×30mm
        /// </summary>
        public virtual void SetPaperType(PrinterPaperType paperType)
        {
            // Values from 200 to 299 are treated as label paper of 40×30 mm, i.e. 320×240 dots at
            // 8 per mm. Every other value is receipt paper with height 0, so the height follows
            // the content.
            var value = (int)paperType;
            if (value >= 200 && value < 300)
            {
                SetPaperWidth(40, 30);
                return;
            }
            BitmapHeight = 0;
            BitmapWidth = paperType == PrinterPaperType.Paper76 ? 512 : 576;
        }

        /// <summary>
        /// 按纸张宽高（毫米）设置画布
        /// </summary>
        public virtual void SetPaperWidth(int widthMm, int heightMm)
        {
            // The width is at least one millimetre; a height of 0 mm means the height is not
            // fixed, as for receipts.
            BitmapWidth = Math.Max(1, widthMm) * DotsPerMm;
            BitmapHeight = Math.Max(0, heightMm) * DotsPerMm;
        }

        #endregion

        #region 打印数据

        /// <summary>
        /// 模板与打印模型合成打印数据（模型为空时打印模板中的数据，预览用）
        /// </summary>
        public BasePrintData GetPrintData<T>(T ticket, object model = null) where T : BaseTicket
        {
            // The model may be null (preview); the template may not.
            if (ticket == null)
            {
                throw new ArgumentNullException(nameof(ticket));
            }
            // Kept so derived code and later calls can read the current template.
            BaseTicket = ticket;
            return BuildPrintData(ticket, model);
        }

        /// <summary>
        /// 由模板与打印模型生成打印数据
        /// </summary>
        protected abstract BasePrintData BuildPrintData(BaseTicket ticket, object model);

        /// <summary>
        /// 取打印模型中的字段值：属性名（不区分大小写）、[Description] 说明，或以“.”分隔的路径；字段为空或模型为空时返回 null
        /// </summary>
        protected static object GetFieldValue(object model, string field)
        {
            // Walks one property per path segment, e.g. "Order.TableName" reads Order and then its
            // TableName. A missing property or a null value part way returns null.
            if (model == null || string.IsNullOrWhiteSpace(field))
            {
                return null;
            }
            object current = model;
            foreach (var name in field.Trim().Split('.'))
            {
                if (current == null)
                {
                    return null;
                }
                // At each level the name is matched against the runtime type of the current value.
                var property = FindProperty(current.GetType(), name.Trim());
                if (property == null)
                {
                    return null;
                }
                current = property.GetValue(current);
            }
            return current;
        }

        /// <summary>
        /// 模型是否有该字段
        /// </summary>
        protected static bool HasField(object model, string field)
        {
            if (model == null || string.IsNullOrWhiteSpace(field))
            {
                return false;
            }
            var type = model.GetType();
            foreach (var name in field.Trim().Split('.'))
            {
                // Only declared property types are checked and no values are read, so a field
                // counts as present even when its value is null.
                var property = FindProperty(type, name.Trim());
                if (property == null)
                {
                    return false;
                }
                type = property.PropertyType;
            }
            return true;
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            // A property name match ignores case and takes precedence; [Description] text must
            // match exactly.
            return properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? properties.FirstOrDefault(p => string.Equals(p.GetCustomAttribute<DescriptionAttribute>()?.Description, name, StringComparison.Ordinal));
        }

        /// <summary>
        /// 字段值转成打印文字（金额去掉多余的 0，时间到秒）
        /// </summary>
        protected static string FormatValue(object value)
        {
            // The string case comes before the IEnumerable case, so strings are not split into
            // characters. Decimals and doubles keep up to four decimals with trailing zeros
            // removed, e.g. 12.50 prints "12.5" and 3.0 prints "3". List items are formatted
            // recursively and joined with "、".
            return value switch
            {
                null => string.Empty,
                string s => s,
                decimal d => d.ToString("0.####"),
                double d => d.ToString("0.####"),
                DateTime t => t.ToString("yyyy-MM-dd HH:mm:ss"),
                Enum e => e.GetDescription(),
                IEnumerable list when value is not string => string.Join("、", list.Cast<object>().Select(FormatValue)),
                _ => value.ToString()
            };
        }

        /// <summary>
        /// 取数据：模型有该字段时取模型的值，否则取模板中的数据
        /// </summary>
        protected static string ResolveData(object model, string field, string data)
        {
            // When the model declares the field, its value wins even if null, which prints empty
            // instead of falling back. The template's data is used only when the model lacks the
            // field or is null.
            return HasField(model, field) ? FormatValue(GetFieldValue(model, field)) : data ?? string.Empty;
        }

        /// <summary>
        /// 拼打印文字：IsVisibleTitle 为 0 时标题在前；前缀逐个加在最前面（最后一个前缀在最左边）；后缀依次加在后面
        /// </summary>
        protected static string BuildText(string title, int isVisibleTitle, string data, IEnumerable<string> pres, IEnumerable<string> suffixs = null)
        {
            // The title is included only when isVisibleTitle is 0.
            var text = isVisibleTitle == 0 ? (title ?? string.Empty) + data : data;
            if (pres != null)
            {
                foreach (var pre in pres)
                {
                    // Each prefix goes in front of the text so far: title "T", data "x" and
                    // prefixes "A" then "B" give "BATx".
                    text = pre + text;
                }
            }
            if (suffixs != null)
            {
                foreach (var suffix in suffixs)
                {
                    text += suffix;
                }
            }
            return text ?? string.Empty;
        }

        #endregion

        #region 图片

        /// <summary>
        /// 打印数据画成图片（PNG）
        /// </summary>
        /// <param name="printData">打印数据</param>
        /// <param name="zoom">放大倍数（小于 1 按 1）</param>
        public async Task<Bitmap> PrintDataToBitmap(BasePrintData printData, int zoom)
        {
            if (printData == null)
            {
                throw new ArgumentNullException(nameof(printData));
            }
            zoom = Math.Max(1, zoom);
            var images = new Dictionary<LabelPrintRowData, Image>();
            // Images are loaded before drawing starts, so no await happens while the Graphics is
            // in use. Rows whose image fails to load are simply not drawn.
            foreach (var row in printData.Rows.Where(r => r.IsImage))
            {
                var image = await LoadImageAsync(string.IsNullOrWhiteSpace(row.ImgUrl) ? row.Data : row.ImgUrl);
                if (image != null)
                {
                    // Keyed by row reference so the drawing loop finds each row's own image.
                    images[row] = image;
                }
            }
            try
            {
                // The canvas is enlarged by zoom while ScaleTransform keeps row coordinates in
                // unzoomed units; sizes below 1 become 1.
                var width = Math.Max(1, printData.Width) * zoom;
                var height = Math.Max(1, printData.Height) * zoom;
                using var canvas = new Bitmap(width, height);
                using (var g = Graphics.FromImage(canvas))
                {
                    g.Clear(Color.White);
                    // No anti-aliasing and one-bit text keep pixels pure black or white, so the
                    // 128 threshold in ToRasterCommands reproduces them exactly.
                    g.SmoothingMode = SmoothingMode.None;
                    g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    g.ScaleTransform(zoom, zoom);
                    foreach (var row in printData.Rows)
                    {
                        if (row.IsImage)
                        {
                            if (images.TryGetValue(row, out var image))
                            {
                                DrawImage(g, row, image);
                            }
                        }
                        else if (row.IsBarcode)
                        {
                            DrawBarcode(g, row);
                        }
                        else if (row.IsQrcode)
                        {
                            DrawQrcode(g, row);
                        }
                        else
                        {
                            DrawText(g, row);
                        }
                    }
                }
                // 以 PNG 返回（RawFormat 为 Png，调用方按原格式保存即为 PNG）；流随图片存活
                var stream = new MemoryStream();
                canvas.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                return new Bitmap(stream);
            }
            finally
            {
                // Source images are disposed here even if drawing throws; only the returned bitmap
                // outlives the call.
                foreach (var image in images.Values)
                {
                    image.Dispose();
                }
            }
        }

        /// <summary>
        /// 读取图片：data:image 的 base64、http(s) 地址或本地文件；读取失败返回 null
        /// </summary>
        private static async Task<Image> LoadImageAsync(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return null;
            }
            try
            {
                byte[] bytes;
                // A data URI is decoded from the text after the first comma. A string that is
                // neither a URL nor an existing file is decoded as raw base64.
                if (source.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                {
                    var comma = source.IndexOf(',');
                    bytes = Convert.FromBase64String(source.Substring(comma + 1));
                }
                else if (source.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || source.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    bytes = await httpClient.GetByteArrayAsync(source);
                }
                else if (File.Exists(source))
                {
                    bytes = await File.ReadAllBytesAsync(source);
                }
                else
                {
                    bytes = Convert.FromBase64String(source);
                }
                using var ms = new MemoryStream(bytes);
                using var image = Image.FromStream(ms);
                // Copying into a new Bitmap detaches the image from the memory stream disposed on
                // return, since GDI+ needs the source stream open for an image loaded from it.
                return new Bitmap(image);
            }
            catch (Exception ex)
            {
                // Any failure, such as bad base64 or a network error, is logged and yields null.
                LogUtil.Error($"打印图片读取失败:{source}", ex);
                return null;
            }
        }

        private static void DrawImage(Graphics g, LabelPrintRowData row, Image image)
        {
            // Row width and height override the image size independently, so setting only one of
            // them stretches the image.
            var width = row.Width > 0 ? row.Width : image.Width;
            var height = row.Height > 0 ? row.Height : image.Height;
            if (width <= 0 || height <= 0)
            {
                return;
            }
            g.DrawImage(image, new Rectangle(row.X, row.Y, width, height));
        }

        /// <summary>
        /// 行的字体
        /// </summary>
        protected static Font CreateFont(LabelPrintRowData row)
        {
            // The size is in pixels, which are printer dots at zoom 1; 0 or less falls back to 24.
            var size = row.FontSize > 0 ? row.FontSize : DefaultFontSize;
            return new Font(FontName, size, row.IsBold == 1 ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// 行的文字格式（对齐、垂直位置、超宽换行或截断）
        /// </summary>
        protected static StringFormat CreateFormat(LabelPrintRowData row)
        {
            var format = new StringFormat
            {
                Alignment = row.Align == 1 ? StringAlignment.Center : row.Align == 2 ? StringAlignment.Far : StringAlignment.Near,
                LineAlignment = row.PrintLocation == 1 ? StringAlignment.Center : row.PrintLocation == 2 ? StringAlignment.Far : StringAlignment.Near,
            };
            // ExceedWidth 1 keeps the text on one line and cuts it at a character boundary;
            // otherwise text wraps inside the row width.
            if (row.ExceedWidth == 1)
            {
                format.FormatFlags |= StringFormatFlags.NoWrap;
                format.Trimming = StringTrimming.Character;
            }
            return format;
        }

        private static void DrawText(Graphics g, LabelPrintRowData row)
        {
            if (string.IsNullOrEmpty(row.PrintText) || row.Width <= 0)
            {
                return;
            }
            using var font = CreateFont(row);
            using var format = CreateFormat(row);
            // With no row height, the height is measured from the text wrapped at the row width.
            var height = row.Height > 0 ? row.Height : (int)Math.Ceiling(g.MeasureString(row.PrintText, font, row.Width, format).Height);
            var rect = new RectangleF(row.X, row.Y, row.Width, height);
            var color = Color.Black;
            if (!string.IsNullOrWhiteSpace(row.FontColor))
            {
                try
                {
                    // A colour that cannot be parsed falls back to black.
                    color = ColorTranslator.FromHtml(row.FontColor.Trim());
                }
                catch (Exception)
                {
                    color = Color.Black;
                }
            }
            // Reverse colour fills the box black and forces white text, overriding FontColor.
            if (row.IsReverseColor == 1)
            {
                g.FillRectangle(Brushes.Black, rect);
                color = Color.White;
            }
            using var brush = new SolidBrush(color);
            g.DrawString(row.PrintText, font, brush, rect, format);
        }

        private static void DrawBarcode(Graphics g, LabelPrintRowData row)
        {
            // The encoder's result is treated as alternating bar and space widths, starting with a
            // bar.
            var modules = Code128.Encode(row.Data);
            if (modules.Count == 0 || row.Width <= 0)
            {
                return;
            }
            var total = modules.Sum();
            // Each unit gets a whole number of dots, at least 1. A total of 101 units in a 300-dot
            // row gives 2 dots each, a 202-dot code and a 49-dot left offset to centre it.
            var moduleWidth = Math.Max(1, row.Width / total);
            var barcodeWidth = total * moduleWidth;
            var x = row.X + Math.Max(0, (row.Width - barcodeWidth) / 2);
            // The default bar height is 60 dots.
            var height = row.Height > 0 ? row.Height : 60;
            var black = true;
            foreach (var module in modules)
            {
                var w = module * moduleWidth;
                if (black)
                {
                    g.FillRectangle(Brushes.Black, x, row.Y, w, height);
                }
                x += w;
                black = !black;
            }
        }

        /// <summary>
        /// 二维码：画出定位框与内容文字（二维码编码需要条码库，未随本程序提供）
        /// </summary>
        private static void DrawQrcode(Graphics g, LabelPrintRowData row)
        {
            // Uses the smaller of width and height, with 120 dots for any side the row leaves
            // unset.
            var size = Math.Min(row.Width > 0 ? row.Width : 120, row.Height > 0 ? row.Height : 120);
            if (size <= 0)
            {
                return;
            }
            var x = row.X + Math.Max(0, ((row.Width > 0 ? row.Width : size) - size) / 2);
            using var pen = new Pen(Color.Black, 2);
            g.DrawRectangle(pen, x, row.Y, size - 1, size - 1);
            // Corner squares are a fifth of the side, at least 6 dots, placed top-left, top-right
            // and bottom-left; the data text is centred in the band between them.
            var finder = Math.Max(6, size / 5);
            foreach (var (fx, fy) in new[] { (x, row.Y), (x + size - finder, row.Y), (x, row.Y + size - finder) })
            {
                g.FillRectangle(Brushes.Black, fx, fy, finder, finder);
            }
            using var font = new Font(FontName, Math.Max(8, size / 10), FontStyle.Regular, GraphicsUnit.Pixel);
            using var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            g.DrawString(row.Data ?? string.Empty, font, Brushes.Black, new RectangleF(x + 2, row.Y + finder, size - 4, size - 2 * finder), format);
        }

        #endregion

        #region 打印指令

        /// <summary>
        /// 打印数据转打印机指令：初始化、光栅位图（GS v 0）、走纸 extendLines 行，标签打印机定位到下一张，否则切纸
        /// </summary>
        /// <param name="printData">打印数据</param>
        /// <param name="printMode">位图打印模式（GS v 0 的 m：0 正常，1 倍宽，2 倍高，3 四倍）</param>
        /// <param name="extendLines">底部空白行数</param>
        public async Task<List<byte[]>> PrintDataToByte(BasePrintData printData, int printMode, int extendLines)
        {
            // Without a configured command set, a default one is used.
            var commands = PosCommands ?? new PosCommands();
            var result = new List<byte[]> { commands.Init };
            // Drawn at zoom 1, so one pixel is one printer dot.
            using (var bitmap = await PrintDataToBitmap(printData, 1))
            {
                result.AddRange(ToRasterCommands(bitmap, printMode));
            }
            // An empty feed result is not added.
            var feed = commands.FeedLines(extendLines);
            if (feed.Length > 0)
            {
                result.Add(feed);
            }
            // Labels advance to the next label; receipts are cut.
            result.Add(commands.IsLabel ? commands.LabelFeed : commands.Cut);
            return result;
        }

        /// <summary>
        /// 位图转 GS v 0 光栅指令，每段最多 256 行（亮度低于 128 的点打印）
        /// </summary>
        private static List<byte[]> ToRasterCommands(Bitmap bitmap, int printMode)
        {
            // A mode outside 0–3 is clamped into that range.
            var mode = (byte)Math.Clamp(printMode, 0, 3);
            // Rows are padded to whole bytes: 576 dots need 72 bytes and 100 dots need 13.
            var bytesPerRow = (bitmap.Width + 7) / 8;
            var result = new List<byte[]>();
            // Tall images are split into bands of at most 256 rows, each with its own header, e.g.
            // 600 rows become 256, 256 and 88.
            const int bandHeight = 256;
            for (var top = 0; top < bitmap.Height; top += bandHeight)
            {
                var rows = Math.Min(bandHeight, bitmap.Height - top);
                var command = new byte[8 + bytesPerRow * rows];
                // ESC/POS GS v 0 header: the command bytes, the mode, then the byte width and the
                // row count, each written low byte first.
                command[0] = 0x1D;
                command[1] = 0x76;
                command[2] = 0x30;
                command[3] = mode;
                command[4] = (byte)(bytesPerRow & 0xFF);
                command[5] = (byte)(bytesPerRow >> 8);
                command[6] = (byte)(rows & 0xFF);
                command[7] = (byte)(rows >> 8);
                for (var y = 0; y < rows; y++)
                {
                    for (var x = 0; x < bitmap.Width; x++)
                    {
                        var pixel = bitmap.GetPixel(x, top + y);
                        // Weighted brightness of the pixel; fully transparent pixels never print.
                        var luminance = (pixel.R * 299 + pixel.G * 587 + pixel.B * 114) / 1000;
                        if (pixel.A > 0 && luminance < 128)
                        {
                            // Each byte holds eight horizontal dots, with the leftmost dot in the
                            // highest bit.
                            command[8 + y * bytesPerRow + x / 8] |= (byte)(0x80 >> (x % 8));
                        }
                    }
                }
                result.Add(command);
            }
            return result;
        }

        #endregion
    }
}
