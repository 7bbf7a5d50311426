using System.Collections;
using System.Drawing;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Print.Tool
{
    /// <summary>
    /// 小票打印工具：小票模板自上而下逐行排版（行内单元格按宽度占比分配纸宽），高度按内容计算
    /// </summary>
    public class PrintTool : BaseTool
    {
        /// <summary>
        /// 行间距（点）
        /// </summary>
        private const int RowSpacing = 4;

        /// <summary>
        /// 条码默认高度（点）
        /// </summary>
        private const int DefaultCodeHeight = 80;

        /// <summary>
        /// 二维码默认大小（点）
        /// </summary>
        private const int DefaultQrcodeSize = 160;

        /// <summary>
        /// 小票模板与打印模型合成打印数据：单元格数据取模型中 Field 字段的值；有子行且 Field 指向列表时子行按列表逐项重复
        /// </summary>
        protected override BasePrintData BuildPrintData(BaseTicket ticket, object model)
        {
            if (ticket is not Ticket posTicket)
            {
                throw new ArgumentException("小票打印需要小票模板", nameof(ticket));
            }
            var printData = new BasePrintData { Width = BitmapWidth };
            var y = 0;
            using (var measureBitmap = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(measureBitmap))
            {
                foreach (var row in posTicket.Rows ?? new List<TicketRow>())
                {
                    y = LayoutRow(g, printData, row, model, y);
                }
            }
            printData.Height = BitmapHeight > 0 ? BitmapHeight : Math.Max(1, y);
            return printData;
        }

        /// <summary>
        /// 排一行（及其子行），返回下一行的纵坐标
        /// </summary>
        private int LayoutRow(Graphics g, BasePrintData printData, TicketRow row, object model, int y)
        {
            var cells = row.Cells ?? new List<TicketCell>();
            if (cells.Count > 0)
            {
                var totalWeight = cells.Sum(c => c.Width > 0 ? c.Width : 1);
                var x = 0;
                var rowHeight = 0;
                var rowItems = new List<LabelPrintRowData>();
                for (var i = 0; i < cells.Count; i++)
                {
                    var cell = cells[i];
                    var weight = cell.Width > 0 ? cell.Width : 1;
                    var width = i == cells.Count - 1 ? printData.Width - x : printData.Width * weight / totalWeight;
                    var item = BuildCell(cell, model, x, y, width);
                    item.Height = MeasureHeight(g, item, cell);
                    rowHeight = Math.Max(rowHeight, item.Height);
                    rowItems.Add(item);
                    x += width;
                }
                foreach (var item in rowItems)
                {
                    item.Height = rowHeight;
                }
                printData.Rows.AddRange(rowItems);
                y += rowHeight + RowSpacing;
            }

            var childRows = row.ChildRows ?? new List<TicketRow>();
            if (childRows.Count == 0)
            {
                return y;
            }
            var list = GetFieldValue(model, row.Field) as IEnumerable;
            if (list != null && list is not string)
            {
                foreach (var element in list)
                {
                    foreach (var child in childRows)
                    {
                        y = LayoutRow(g, printData, child, element, y);
                    }
                }
            }
            else
            {
                foreach (var child in childRows)
                {
                    y = LayoutRow(g, printData, child, model, y);
                }
            }
            return y;
        }

        /// <summary>
        /// 单元格转打印行
        /// </summary>
        private static LabelPrintRowData BuildCell(TicketCell cell, object model, int x, int y, int width)
        {
            var style = cell.Style ?? new LabelTicketStyle();
            var data = ResolveData(model, cell.Field, cell.Data);
            var pres = (cell.Pres ?? new List<TicketCellPre>()).Select(p => ResolveData(model, p.Field, p.Data));
            var suffixs = (cell.Suffixs ?? new List<TicketCellPre>()).Select(p => ResolveData(model, p.Field, p.Data));
            var text = cell.CellType == TicketCellType.Line
                ? new string('-', Math.Max(1, width / Math.Max(1, (style.FontSize > 0 ? style.FontSize : DefaultFontSize) / 2)))
                : BuildText(cell.Title, cell.IsVisibleTitle, data, pres, suffixs);
            return new LabelPrintRowData
            {
                Align = style.Align,
                FontColor = style.FontColor,
                FontSize = style.FontSize,
                IsBold = style.IsBold,
                IsReverseColor = style.IsReverseColor,
                ImgUrl = cell.ImgUrl,
                Title = cell.Title,
                X = x,
                Y = y,
                Width = width,
                IsImage = cell.CellType == TicketCellType.Image,
                IsBarcode = cell.CellType == TicketCellType.Barcode,
                IsQrcode = cell.CellType == TicketCellType.Qrcode,
                ExceedWidth = cell.CellType == TicketCellType.Line ? 1 : 0,
                Data = data,
                PrintText = text,
            };
        }

        /// <summary>
        /// 单元格高度：图片/条码/二维码取设置高度或默认值，文字按字体与宽度测量（自动换行）
        /// </summary>
        private static int MeasureHeight(Graphics g, LabelPrintRowData item, TicketCell cell)
        {
            if (item.IsImage || item.IsBarcode)
            {
                return cell.Height > 0 ? cell.Height : DefaultCodeHeight;
            }
            if (item.IsQrcode)
            {
                return cell.Height > 0 ? cell.Height : Math.Min(DefaultQrcodeSize, item.Width);
            }
            using var font = CreateFont(item);
            if (string.IsNullOrEmpty(item.PrintText))
            {
                return 0;
            }
            using var format = CreateFormat(item);
            return (int)Math.Ceiling(g.MeasureString(item.PrintText, font, Math.Max(1, item.Width), format).Height);
        }
    }
}
