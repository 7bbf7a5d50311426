namespace DALLALIN.RMS.POS.WinForms.Controls
{
    /// <summary>
    /// 输入键盘类型
    /// </summary>
    public enum KeyBoardType
    {
        /// <summary>
        /// 无键盘
        /// </summary>
        Null = 1,

        /// <summary>
        /// 字母键盘
        /// </summary>
        字母 = 2,

        /// <summary>
        /// 拼音键盘
        /// </summary>
        拼音 = 4,

        /// <summary>
        /// 数字键盘
        /// </summary>
        数字 = 8,

        /// <summary>
        /// 手写键盘
        /// </summary>
        手写 = 16,

        /// <summary>
        /// 根据光标自动计算 
        /// </summary>
        Auto = 32
    }

    /// <summary>
    /// 自定义控件的样式规范
    /// </summary>
    public interface IBaseControlStyle
    {
        /// <summary>
        /// 设置UI
        /// </summary>
        /// <param name="style"></param>
        void SetUISytle(IStyle style);

        /// <summary>
        /// 应用样式
        /// </summary>
        void ApplyStyle();
    }
}
