using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Print.Tool
{
    /// <summary>
    /// 标签打印工具：标签模板各行按 X/Y 绝对定位画在标签纸大小的画布上
    /// </summary>
    public class LabelPrintTool : BaseTool
    {
        /// <summary>
        /// 标签默认 40×30mm
        /// </summary>
        public LabelPrintTool()
        {
            SetPaperWidth(40, 30);
        }

        /// <summary>
        /// 标签模板与打印模型合成打印数据：行数据取模型中 Field 字段的值（模型为空时取行的 Data）
        /// </summary>
        protected override BasePrintData BuildPrintData(BaseTicket ticket, object model)
        {
            if (ticket is not LabelTicket labelTicket)
            {
                throw new ArgumentException("标签打印需要标签模板", nameof(ticket));
            }
            var printData = new BasePrintData
            {
                Width = BitmapWidth,
                Height = BitmapHeight > 0 ? BitmapHeight : 30 * DotsPerMm,
            };
            foreach (var row in labelTicket.Rows ?? new List<LabelTicketRow>())
            {
                var style = row.Style ?? new LabelTicketStyle();
                var data = ResolveData(model, row.Field, row.Data);
                var pres = (row.Pres ?? new List<LabelTicketRowPre>()).Select(p => ResolveData(model, p.Field, p.Data));
                printData.Rows.Add(new LabelPrintRowData
                {
                    Align = style.Align,
                    FontColor = style.FontColor,
                    FontSize = style.FontSize,
                    IsBold = style.IsBold,
                    IsReverseColor = style.IsReverseColor,
                    ImgUrl = row.ImgUrl,
                    Title = row.Title,
                    X = row.X,
                    Y = row.Y,
                    Height = row.Height,
                    Width = row.Width > 0 ? row.Width : Math.Max(0, printData.Width - row.X),
                    IsImage = row.RowType == LabelTicketRowType.Image || row.RowType == LabelTicketRowType.Logo,
                    IsBarcode = row.RowType == LabelTicketRowType.Barcode,
                    IsQrcode = row.RowType == LabelTicketRowType.QRCode,
                    PrintLocation = row.PrintLocation,
                    ExceedWidth = row.ExceedWidth,
                    Data = data,
                    PrintText = BuildText(row.Title, row.IsVisibleTitle, data, pres),
                });
            }
            return printData;
        }
    }
}
