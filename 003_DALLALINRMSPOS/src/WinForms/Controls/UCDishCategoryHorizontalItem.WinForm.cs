/*
 * Label that draws a dish-category item itself: a filled background, centred text and an optional
 * border. All three follow the rounded or square outline from its
 * UCDishCategoryHorizontalListStyle. Size changes clip the control to a matching outline through
 * Region once the handle exists. Changing IsSelected shows only at the next repaint, while setting
 * ItemText invalidates at once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
    public class UCDishCategoryHorizontalItem : Label, IBaseControlStyle
    {
        private UCDishCategoryHorizontalListStyle _style;
        private bool _isSelected;

        /// <summary>
        /// 按字号获取字体
        /// </summary>
        public Func<float, Font> GetFont;

        public bool HasCalcSize { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
            }
        }

        /// <summary>
        /// 获取或设置
        /// </summary>
        public string ItemText
        {
            get { return _itemText; }
            set
            {
                _itemText = value;
                Invalidate();
            }
        }
        private string _itemText = string.Empty;

        public UCDishCategoryHorizontalItem()
        {
            InitializeComponent();
        }

        /// <inheritdoc/>
        public void SetUISytle(IStyle style)
        {
            // The as cast gives null for any other style type. ApplyStyle then does nothing and
            // OnPaint draws nothing at all.
            _style = style as UCDishCategoryHorizontalListStyle;
            ApplyStyle();
        }

        /// <inheritdoc/>
        public void ApplyStyle()
        {
            if (_style != null)
            {
                ControlHelper.A(this, _style);
            }
        }

        //定义按钮区域设置方法 
        protected void SetWindowRegion()
        {
            GraphicsPath FormPath;

            // The rectangle starts at (-1,-1) and is one pixel wider than the control. For
            // example, a 101x40 item gets a 102x40 path.
            FormPath = ControlHelper.GetBorderGraphicsPath(new Rectangle(-1, -1, this.Width + 1, this.Height)
				, radius: _style.ItemRadius);

            this.Region = new Region(FormPath);

            FormPath.Dispose();
        }

        /// <inheritdoc/>
        protected override void OnSizeChanged(EventArgs e)
        {
            // Before the handle exists, no Region is set and base.OnSizeChanged is skipped, so
            // SizeChanged is not raised either.
            if (!this.IsHandleCreated)
            {
                return;
            }

            if (_style != null && _style.ItemRadius > 0)
            {
                SetWindowRegion();
            }
            else
            {
                // Without rounding, the region is the plain client rectangle, which replaces any
                // earlier rounded region.
                GraphicsPath FormPath = new GraphicsPath();
                FormPath.AddRectangle(this.ClientRectangle);
                FormPath.CloseFigure();
                this.Region = new Region(FormPath);
                FormPath.Dispose();
            }

            base.OnSizeChanged(e);
        }

        /// <inheritdoc/>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (_style == null)
            {
                return;
            }
            ControlHelper.SetGDIHigh(e.Graphics);
            GraphicsPath path = new();

            var rect = ClientRectangle;

            // The same path is used for the background fill and for the border, so both share the
            // outline.
            if (_style.ItemRadius > 0)
            {
                path = ControlHelper.GetBorderGraphicsPath(new(0, 0, Width, Height), radius: _style.ItemRadius);
            }
            else
            {
                path.AddRectangle(rect);
            }

            string text = _itemText;

            Color backColor;

            Color foreColor = _style.ForeColor;
            if (IsSelected)
            {
                foreColor = _style.SelectdForeColor;
                backColor = _style.ItemSelectedBackColor;
            }
            else
            {
                backColor = _style.ItemBackColor;
            }

            // The font is disposed at the end of this method. So both GetFont and the style's
            // GetFont must hand back a font this method may dispose. A delegate, when set,
            // receives the style's FontSize.
            var itemFont = GetFont == null ? _style.GetFont() : GetFont(_style.FontSize);

            // 绘制背景
            using (var b = new SolidBrush(backColor))
            {
                e.Graphics.FillPath(b, path);
            }

            var size = e.Graphics.MeasureString(text, itemFont);

            // For example, with Width 101 and text measured 61.4 wide, x = (101-61.4)/2 = 19.8,
            // which becomes 19. With Height 40 and a text height of 21, y is 9.
            var x = (int)((Width - size.Width) / 2);
            var y = (int)((Height - size.Height) / 2);

            using (var b = new SolidBrush(foreColor))
            {
                e.Graphics.DrawString(text, itemFont, b, new Point(x, y));
            }

            // The border is drawn last so it lies over both the background and the text.
            if (_style.BorderWidth > 0)
            {
                using (var pen = new Pen(_style.BorderColor, _style.BorderWidth))
                {
                    e.Graphics.DrawPath(pen, path);
                }
            }

            itemFont.Dispose();
            path.Dispose();
        }

        #region 组件设计器生成的代码
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = new Padding(0);
            Name = "UCDishCategoryHorizontalItem";
            Size = new Size(101, 40);
            ResumeLayout(false);
        }
        #endregion
    }
}
