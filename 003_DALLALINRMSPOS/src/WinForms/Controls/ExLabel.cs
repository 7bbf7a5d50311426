using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
    /// <summary>
    /// 扩展标签：圆角背景、可选边框、样式，以及候选字下拉菜单（手写识别的候选）
    /// </summary>
    public class ExLabel : Label, IBaseControlStyle
    {
        private IStyle _style;
        private int _radius;
        private string _candidatesString = string.Empty;

        public ExLabel()
        {
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
            CandidatesDropDownMenu = new ContextMenuStrip();
            ContextMenuStrip = CandidatesDropDownMenu;
        }

        /// <summary>圆角弧度(0为不要圆角)
        /// </summary>
        [Browsable(true)]
        [Description("圆角弧度(0为不要圆角)")]
        public int Radius
        {
            get { return _radius; }
            set
            {
                _radius = value;
                Invalidate();
            }
        }

        /// <summary>边框颜色，UseBorder 为 true 时生效
        /// </summary>
        [Browsable(true)]
        [Description("边框颜色")]
        public Color BorderColor { get; set; } = Color.Transparent;

        /// <summary>边框宽度，UseBorder 为 true 时生效
        /// </summary>
        [Browsable(true)]
        [DefaultValue(0)]
        [Description("边框宽度")]
        public int BorderWidth { get; set; }

        /// <summary>是否绘制边框
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("是否绘制边框")]
        public bool UseBorder { get; set; }

        /// <summary>
        /// 候选字菜单（右键/长按弹出）
        /// </summary>
        [Browsable(false)]
        public ContextMenuStrip CandidatesDropDownMenu { get; }

        /// <summary>
        /// 候选字（逗号分隔）；设置后重建候选字菜单，每个候选一项
        /// </summary>
        [Browsable(false)]
        public string CandidatesString
        {
            get { return _candidatesString; }
            set
            {
                _candidatesString = value ?? string.Empty;
                CandidatesDropDownMenu.Items.Clear();
                foreach (var candidate in _candidatesString.Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    CandidatesDropDownMenu.Items.Add(new ToolStripMenuItem(candidate) { Tag = candidate });
                }
            }
        }

        /// <inheritdoc/>
        public void SetUISytle(IStyle style)
        {
            _style = style;
            ApplyStyle();
        }

        /// <inheritdoc/>
        public void ApplyStyle()
        {
            ControlHelper.A(this, _style);
        }

        /// <inheritdoc/>
        protected override void OnPaint(PaintEventArgs e)
        {
            ControlHelper.SetGDIHigh(e.Graphics);
            var rect = new Rectangle(0, 0, Width - 1, Height - 1);

            if (Radius > 0)
            {
                // 圆角外露出父控件背景
                using (var parentBrush = new SolidBrush(Parent?.BackColor ?? SystemColors.Control))
                {
                    e.Graphics.FillRectangle(parentBrush, ClientRectangle);
                }
                using var path = ControlHelper.GetBorderGraphicsPath(rect, Radius);
                using var b = new SolidBrush(BackColor);
                e.Graphics.FillPath(b, path);
            }
            else
            {
                using var b = new SolidBrush(BackColor);
                e.Graphics.FillRectangle(b, ClientRectangle);
            }

            if (UseBorder && BorderWidth > 0)
            {
                using var path = ControlHelper.GetBorderGraphicsPath(rect, Radius);
                using var pen = new Pen(BorderColor, BorderWidth);
                e.Graphics.DrawPath(pen, path);
            }

            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText, GetTextFormatFlags(TextAlign));
        }

        private static TextFormatFlags GetTextFormatFlags(ContentAlignment align)
        {
            var flags = TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
            switch (align)
            {
                case ContentAlignment.TopLeft: return flags | TextFormatFlags.Top | TextFormatFlags.Left;
                case ContentAlignment.TopCenter: return flags | TextFormatFlags.Top | TextFormatFlags.HorizontalCenter;
                case ContentAlignment.TopRight: return flags | TextFormatFlags.Top | TextFormatFlags.Right;
                case ContentAlignment.MiddleLeft: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.Left;
                case ContentAlignment.MiddleRight: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.Right;
                case ContentAlignment.BottomLeft: return flags | TextFormatFlags.Bottom | TextFormatFlags.Left;
                case ContentAlignment.BottomCenter: return flags | TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                case ContentAlignment.BottomRight: return flags | TextFormatFlags.Bottom | TextFormatFlags.Right;
                default: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter;
            }
        }
    }
}
