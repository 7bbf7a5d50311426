namespace DALLALIN.RMS.POS.WinForms.Controls
{
    /// <summary>
    /// Label样式
    /// </summary>
    public class LabelStyle : BaseStyle
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LabelStyle()
        {
        }
    }
}
