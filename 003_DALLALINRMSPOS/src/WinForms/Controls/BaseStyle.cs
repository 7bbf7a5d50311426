/*
 * Style objects carry the font and colour settings for custom WinForms controls. BaseStyle keeps
 * its defaults in backing fields behind virtual properties and builds Font objects from them.
 * BorderBaseStyle adds border width, border colours and corner radius, and CommonStyle and
 * ButtonStyle are concrete presets. ConstStyle is a static palette of fixed colours for order-line
 * marks, table states, dishes and text. Callers create a style with an object initialiser and pass
 * it to a control, as KeyboardPage does with CommonStyle.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
    /// <summary>
    /// 基础样式
    /// </summary>
    public class CommonStyle : BaseStyle
    {
        /// <summary>
        /// Adds nothing to BaseStyle, so a new instance has exactly the BaseStyle defaults until an
        /// initialiser overrides them.
        /// </summary>
        public CommonStyle()
        {

        }
    }

    /// <summary>
    /// 基础样式
    /// </summary>
    public abstract class BaseStyle : IStyle
    {
        /// <summary>
        /// These defaults are shared by every derived style until a constructor or initialiser
        /// replaces them through the virtual properties.
        /// </summary>
        private string _fontName = "微软雅黑";

        private float _fontSize = 10.5f;

        private Color _foreColor = Color.FromArgb(38, 38, 38);

        private Color _backColor = Color.White;
        private Color _disabledBackColor = Color.LightSlateGray;
        private Color _disabledForeColor = Color.Gray;
        /// <summary>
        /// The selected state defaults to white text on a red background.
        /// </summary>
        private Color _selectdForeColor = Color.White;
        private Color _selectdBackColor = Color.Red;

        /// <summary>
        /// 应用样式的显示
        /// </summary>
        public Screen Screen { get; set; }
        /// <summary>
        /// 字体大小
        /// </summary>
        public virtual float FontSize { get { return _fontSize; } set { _fontSize = value; } }
        /// <summary>
        /// 字体名称
        /// </summary>
        public virtual string FontName { get { return _fontName; } set { _fontName = value; } }
        /// <summary>
        /// 字体颜色
        /// </summary>
        public virtual Color ForeColor { get { return _foreColor; } set { _foreColor = value; } }
        /// <summary>
        /// 字体加粗
        /// </summary>
        public bool FontBold { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        public virtual Color BackColor { get { return _backColor; } set { _backColor = value; } }
        /// <summary>
        /// 禁用时的背景色
        /// </summary>
        public virtual Color DisabledBackColor { get { return _disabledBackColor; } set { _disabledBackColor = value; } }
        /// <summary>
        /// 禁用时的颜色
        /// </summary>
        public virtual Color DisabledForeColor { get { return _disabledForeColor; } set { _disabledForeColor = value; } }
        /// <summary>
        /// 选中时的颜色
        /// </summary>
        public virtual Color SelectdForeColor { get { return _selectdForeColor; } set { _selectdForeColor = value; } }
        /// <summary>
        /// 选中时的背景色
        /// </summary>
        public virtual Color SelectdBackColor { get { return _selectdBackColor; } set { _selectdBackColor = value; } }

        /// <summary>
        /// 生成字符信息
        /// </summary>
        /// <returns></returns>
        public Font GetFont()
        {
            // Scales FontSize for this style's Screen through ControlHelper.GetFontScale and
            // returns a new Font. Font is IDisposable, so the caller owns each result and should
            // dispose it.
            float fontsize = ControlHelper.GetFontScale(this.FontSize, this.Screen);
            return new Font(this.FontName, fontsize, this.FontBold ? FontStyle.Bold : FontStyle.Regular);
        }

        /// <summary>
        /// Uses the given size and screen instead of the style's own; the font name and the bold
        /// flag still come from the style.
        /// </summary>
        public Font GetFont(float fontSize, Screen screen)
        {
            float fontsize = ControlHelper.GetFontScale(fontSize, screen);
            return new Font(this.FontName, fontsize, this.FontBold ? FontStyle.Bold : FontStyle.Regular);
        }

        /// <summary>
        /// Takes the size from the argument but the screen from the Screen property.
        /// </summary>
        public Font GetFont(float fontSize)
        {
            float fontsize = ControlHelper.GetFontScale(fontSize, this.Screen);
            return new Font(this.FontName, fontsize, this.FontBold ? FontStyle.Bold : FontStyle.Regular);
        }

        /// <summary>
        /// Works like the single-size overload, except that isBold replaces FontBold; for example,
        /// GetFont(12, true) returns a bold font even when FontBold is false.
        /// </summary>
        public Font GetFont(float fontSize, bool isBold)
        {
            float fontsize = ControlHelper.GetFontScale(fontSize, this.Screen);
            return new Font(this.FontName, fontsize, isBold ? FontStyle.Bold : FontStyle.Regular);
        }
    }

    /// <summary>
    /// Both border colours default to Transparent, and BorderWidth and Radius default to 0.
    /// </summary>
    public abstract class BorderBaseStyle : BaseStyle
    {
        /// <summary>
        /// 边框宽度
        /// </summary>
        public virtual int BorderWidth { get; set; }
        /// <summary>
        /// 边框颜色
        /// </summary>
        public virtual Color BorderColor { get; set; } = Color.Transparent;

        /// <summary>
        /// 选中时的边框颜色
        /// </summary>
        public virtual Color SelectedBorderColor { get; set; } = Color.Transparent;

        /// <summary>
        /// 边角
        /// </summary>
        public virtual int Radius { get; set; }
    }

    public class ButtonStyle : BorderBaseStyle
    {
        /// <summary>
        /// The button preset uses radius 10, BorderWidth 0 and a 15,170,164 background, which
        /// equals ConstStyle.EnterpriseColor; disabled buttons use 236,236,236 with DarkGray text.
        /// </summary>
        public ButtonStyle()
        {
            this.Radius = 10;
            this.BorderColor = Color.Red;
            this.BorderWidth = 0;
            this.BackColor = Color.FromArgb(15, 170, 164);
            this.ForeColor = Color.White;
            this.DisabledBackColor = Color.FromArgb(236, 236, 236);
            this.DisabledForeColor = Color.DarkGray;
        }
    }
    /// <summary>
    /// 常量样式
    /// </summary>
    public static class ConstStyle 
    {
        #region 默认的标记背景色

        /// <summary>
        /// These are the mark colours for order-line types. 特, 一品多吃 and 会员优惠 share 228,151,19 with
        /// YellowColor, and the default mark equals TableReservationColor.
        /// </summary>
        public readonly static Color 默认标记背景色 = Color.FromArgb(37, 142, 214);
        /// <summary>
        /// 退菜类型的标记背景色
        /// </summary>
        public readonly static Color 退标记背景色 = Color.FromArgb(210, 68, 57);
        /// <summary>
        /// 赠菜类型的标记背景色
        /// </summary>
        public readonly static Color 赠标记背景色 = Color.FromArgb(28, 167, 87);
        /// <summary>
        /// 特菜类型的标记背景色
        /// </summary>
        public readonly static Color 特标记背景色 = Color.FromArgb(228, 151, 19);
        /// <summary>
        /// 划菜类型的标记背景色
        /// </summary>
        public readonly static Color 划标记背景色 = Color.FromArgb(96, 56, 17);
        /// <summary>
        /// 一品多吃类型的标记背景色
        /// </summary>
        public readonly static Color 一品多吃标记背景色 = Color.FromArgb(228, 151, 19);
        /// <summary>
        /// 会员优惠类型的标记背景色
        /// </summary>
        public readonly static Color 会员优惠标记背景色 = Color.FromArgb(228, 151, 19);
        /// <summary>
        /// 拼菜类型的标记背景色
        /// </summary>
        public readonly static Color 拼菜标记背景色 = Color.FromArgb(255, 127, 39);

        #endregion 

        /// <summary>
        /// This is the only member with a setter, and the setter is internal, so code in this
        /// assembly can change the main page background at run time; every other colour here is
        /// readonly.
        /// </summary>
        public static Color MainPageBackColor { get; internal set; } = Color.FromArgb(236, 236, 236);

        public readonly static Color EnterpriseColor = Color.FromArgb(15, 170, 164);

        public readonly static Color YellowColor = Color.FromArgb(228, 151, 19);

        #region 餐台


        /// <summary>
        /// Table state colours; the empty-table colour 10,171,160 is close to, but not equal to,
        /// EnterpriseColor 15,170,164.
        /// </summary>
        public readonly static Color TableCheckedOutColor = Color.FromArgb(93, 133, 156);

        public readonly static Color TableEmptyColor = Color.FromArgb(10, 171, 160);

        public readonly static Color TableReservationColor = Color.FromArgb(37, 142, 214);

        public readonly static Color TableTakenColor = Color.FromArgb(239, 135, 11);

        public readonly static Color TablePreSettleColor = Color.FromArgb(28, 167, 87);

        #endregion
        #region 菜品

        /// <summary>
        /// 菜品默认背景颜色（菜品可用且菜品展示未近期推荐）
        /// </summary>
        public readonly static Color DishBackColor = Color.FromArgb(15, 170, 164); 

        /// <summary>
        /// 菜品已沽清背景颜色
        /// </summary>
        public readonly static Color DishSaleoutBackColor = Color.FromArgb(37, 136, 129);
        #endregion


        /// <summary>
        /// 标题字体颜色
        /// </summary>
        public readonly static Color TitleForeColor = Color.FromArgb(128, 128, 128);

        /// <summary>
        /// This is 39,38,38, one red unit away from BaseStyle's default ForeColor of 38,38,38.
        /// </summary>
        public readonly static Color DefaultBlackForeColor = Color.FromArgb(39, 38, 38);

        /// <summary>
        /// This text red is separate from the 210,68,57 mark colour used for returned dishes.
        /// </summary>
        public readonly static Color RedForeColor = Color.FromArgb(197, 45, 45);
    }
}
