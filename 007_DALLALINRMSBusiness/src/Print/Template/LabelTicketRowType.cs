namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 标签行类型（同值的别名为各页面的写法）
    /// </summary>
    public enum LabelTicketRowType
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
        /// 图片
        /// </summary>
        图片 = Image,

        /// <summary>
        /// 图片
        /// </summary>
        Img = Image,

        /// <summary>
        /// 条形码
        /// </summary>
        Barcode = 2,

        /// <summary>
        /// 二维码
        /// </summary>
        QRCode = 3,

        /// <summary>
        /// 二维码
        /// </summary>
        Qrcode = QRCode,

        /// <summary>
        /// 二维码
        /// </summary>
        QrCode = QRCode,

        /// <summary>
        /// Logo
        /// </summary>
        Logo = 4,
    }
}
