namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 小票单元格类型
    /// </summary>
    public enum TicketCellType
    {
        /// <summary>
        /// 文字
        /// </summary>
        Text = 0,

        /// <summary>
        /// 图片
        /// </summary>
        Image = 1,

        /// <summary>
        /// 条形码
        /// </summary>
        Barcode = 2,

        /// <summary>
        /// 二维码
        /// </summary>
        Qrcode = 3,

        /// <summary>
        /// 分隔线
        /// </summary>
        Line = 4,
    }
}
