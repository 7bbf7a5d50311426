/*
 * Panel that can paint a translucent fill, a rounded background and a rounded border, and takes
 * the shared common style when it is built. OnPaint draws the optional opacity fill. When Radius
 * is set without a border, OnPaint also draws a rounded fill inset by Margin. When both Radius and
 * BorderWidth are positive, WndProc lets normal WM_PAINT handling finish and then draws the border
 * straight onto the window handle. Setting Radius makes BackColor transparent and repaints, and
 * resizing forces an immediate repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
	/// <summary>ExPanel
	/// 
	/// 注意：虽然DoubleBuffered默认为true,但无法实现双缓冲，因为控件的窗体消息可能不包含Paint。所以如果需要不仅重绘控件,同时还需要重绘子控件的话,
	/// 可以重载WndProc函数,在WndProc函数中自己完成OnPaint应该完成的所有工作.
	/// </summary>
	public class ExPanel : Panel, IBaseControlStyle
	{
		/// <summary>不透明度
		/// </summary>
		public int Opacity { get; set; }

		/// <summary>圆解时背景颜色
		/// </summary>
		[Browsable(true)]
		[DefaultValue(typeof(Color))]
		[Description("圆解时背景颜色")]
		public Color RadiusBackColor { get; set; } = Color.White;

		/// <summary>ExPanel
		/// </summary>
		public ExPanel()
		{
			// SupportsTransparentBackColor must be on before the Radius setter assigns
			// Color.Transparent, since WinForms rejects a transparent BackColor otherwise.
			// UpdateStyles pushes these flags to the window.
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
			DoubleBuffered = true;
			ResizeRedraw = true;
			UpdateStyles();

			// Reading StyleManager.Default here builds the shared style set when the first ExPanel
			// is constructed.
			SetUISytle(StyleManager.Default.CommonStyle);
		}

		/// <inheritdoc/>
		protected override void OnResize(EventArgs eventargs) { base.OnResize(eventargs); Refresh(); }

		/// <inheritdoc/>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Opacity is a percentage turned into alpha. For example, 50 gives 50*255/100 = 127
			// with integer division. Values above 100 give alpha above 255, which Color.FromArgb
			// rejects.
			if (Opacity > 0)
			{
				using var path = ControlHelper.GetBorderGraphicsPath(ClientRectangle, 8);
				using var b = new SolidBrush(Color.FromArgb(Opacity * 255 / 100, this.BackColor));
				e.Graphics.FillPath(b, path);
			}

			// With no radius, only the base painting runs, and WndProc also draws no border.
			if (Radius == 0)
			{
				base.OnPaint(e);
				return;
			}

			// With a border, this fill is skipped and only WndProc's outline is drawn, so
			// RadiusBackColor shows only on borderless rounded panels.
			if (BorderWidth == 0)
			{
				ControlHelper.SetGDIHigh(e.Graphics);

				// For example, Width 200 with Margin 3 on each side gives a 194-wide fill starting
				// at x = 3.
				var w = Width - this.Margin.Left - this.Margin.Right;
				var h = Height - this.Margin.Top - this.Margin.Bottom;

				using var path = ControlHelper.GetBorderGraphicsPath(new Rectangle(this.Margin.Left, this.Margin.Top, w, h), Radius);
				using var b = new SolidBrush(this.RadiusBackColor);
				e.Graphics.FillPath(b, path);
			}
			base.OnPaint(e);
		}

		[DllImport("user32.dll")]
		private static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr dc);

		/// <summary>
		/// 应用样式
		/// </summary>
		public void ApplyStyle()
		{
			ControlHelper.A(this, _style);
		}
		private IStyle _style;
		/// <inheritdoc/>
		public void SetUISytle(IStyle style)
		{
			_style = style;
			ApplyStyle();
		}

		private int _radius = 0;

		/// <summary>圆角弧度(0为不要圆角)
		/// </summary>
		[Browsable(true)]
		[Description("圆角弧度(0为不要圆角)")]
		public int Radius
		{
			get
			{
				return _radius;
			}
			set
			{
				_radius = value;
				// Only a positive radius changes BackColor. Setting Radius back to 0 leaves
				// BackColor transparent.
				if (_radius > 0)
				{
					this.BackColor = Color.Transparent;
				}
				this.Refresh();
			}
		}

		/// <summary>设置边框颜色，BorderStyle=FixedSingle时生效
		/// </summary>
		[DefaultValue(typeof(Color))]
		[Browsable(true)]
		[Description("设置边框颜色，BorderStyle=FixedSingle时生效")]
		public Color BorderColor
		{
			get;
			set;
		}

		/// <summary>设置边框宽度，BorderStyle=FixedSingle时生效
		/// </summary>
		[DefaultValue(typeof(Int32), "0")]
		[Browsable(true)]
		[Description("设置边框宽度，BorderStyle=FixedSingle时生效")]
		public int BorderWidth
		{
			get;
			set;
		}
   
		private const int WM_PAINT = 0x000F;
 
		/// <summary>
		/// Processes Windows messages.
		/// </summary>
		/// <param name="m">The Windows Message to process.</param>
		protected override void WndProc(ref Message m)
		{
			try
			{
				base.WndProc(ref m);
				// The base call runs first so the normal paint is finished before the border is
				// drawn over it.
				if (m.Msg == WM_PAINT && Radius > 0 && BorderWidth > 0)
				{
					using (Graphics graphics = Graphics.FromHwnd(this.Handle))
					{
						Rectangle rect = new Rectangle();
						rect.Width = this.Width;
						rect.Height = this.Height;
						this.OnDrawBorder(graphics, rect);
					}
					return;
				}
			}
			catch (Exception ex)
			{
				// Any exception from painting is shown in a message box and not rethrown.
				MessageBox.Show(ex.Message);
			}
		}

		private void OnDrawBorder(Graphics graphics, Rectangle clientRectangle)
		{
			// The outline is made smaller by BorderWidth so more of the pen's stroke stays inside
			// the control. For example, 100x50 with width 2 traces 98x48 from (0,0).
			clientRectangle.Width -= this.BorderWidth;
			clientRectangle.Height -= this.BorderWidth;

			ControlHelper.SetGDIHigh(graphics);
			using (GraphicsPath path = ControlHelper.GetBorderGraphicsPath(clientRectangle, Radius))
			{
				using (Pen pen = new Pen(this.BorderColor, this.BorderWidth))
				{
					graphics.DrawPath(pen, path);
				}
			}
		}

		/// <inheritdoc/>
		protected override CreateParams CreateParams
		{
			get
			{
				// 解决设计状态背景色属性无效问题
				if (this.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null ||
					System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
				{
					return base.CreateParams;
				}

				// At run time the WS_EX_COMPOSITED bit is cleared from the extended style. Under
				// the designer the base parameters are returned untouched.
				CreateParams cp = base.CreateParams;
				cp.ExStyle &= ~0x02000000; // WS_EX_COMPOSITED 

				return cp;
			}
		}
	}
}
