/*
 * Describes the font and colours a control draws with, and groups one such style per control kind,
 * so controls can share a single definition; callers turn a style into a Font through the GetFont
 * overloads.
 */
using System.Drawing;
using System.Windows.Forms;
namespace DALLALIN.RMS.POS.WinForms.Controls
{
    public interface IStyle
    {
        float FontSize { get; set; }

        string FontName { get; set; }

        Color ForeColor { get; set; }

        Color BackColor { get; set; }

        Color DisabledBackColor { get; set; }

        Color DisabledForeColor { get; set; }

        Color SelectdForeColor { get; set; }

        Color SelectdBackColor { get; set; }


        /// <summary>
        /// The overloads take an explicit size in place of the stored FontSize, with a Screen or a
        /// bold flag as an extra input.
        /// </summary>
        Font GetFont();
        Font GetFont(float fontSize, Screen screen);
        Font GetFont(float fontSize);
        Font GetFont(float fontSize, bool isBold);
        Screen Screen { get; set; }
    }

    /// <summary>
    /// 统一样式定义
    /// </summary>
    public interface IStyleDefined
    {
        /// <summary>
        /// Lable显示文本样式
        /// </summary>
        IStyle LableStyle { get; }

        /// <summary>
        /// 按钮样式
        /// </summary>
        IStyle ButtonStyle { get; }

        /// <summary>
        /// 共用样式
        /// </summary>
        IStyle CommonStyle { get; }

        /// <summary>
        /// 菜品栏目列表
        /// </summary>           
        IStyle UCDishCategoryHorizontalListStyle { get; }
    }
}
