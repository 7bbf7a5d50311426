/*
 * Default look of the horizontal list's items: corner radius 5, white item background, the
 * enterprise color behind a selected item and white text on it.
 */
using System.Drawing;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
    /// <summary>
    /// 横向列表（拼音候选词等）的样式
    /// </summary>
    public class UCDishCategoryHorizontalListStyle : BorderBaseStyle
    {
        public UCDishCategoryHorizontalListStyle()
        {
            this.ItemRadius = 5;
            this.ItemBackColor = Color.White;
            this.ItemSelectedBackColor = ConstStyle.EnterpriseColor;
            // SelectdForeColor is not declared in this class; it is inherited from
            // BorderBaseStyle.
            this.SelectdForeColor = Color.White;
        }

        /// <summary>
        /// 项的圆角
        /// </summary>
        public int ItemRadius { get; set; }

        /// <summary>
        /// 项的背景色
        /// </summary>
        public Color ItemBackColor { get; set; }

        /// <summary>
        /// 选中项的背景色
        /// </summary>
        public Color ItemSelectedBackColor { get; set; }
    }
}
