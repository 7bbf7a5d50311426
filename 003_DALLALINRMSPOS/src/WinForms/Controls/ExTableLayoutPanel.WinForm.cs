/*
 * TableLayoutPanel with user painting, double buffering and redraw-on-resize switched on. At run
 * time its WS_EX_COMPOSITED extended style bit is cleared, while in the designer the base window
 * parameters are kept.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
	/// <summary>ExTableLayoutPanel
	/// </summary>
	public class ExTableLayoutPanel : TableLayoutPanel
	{
		/// <summary>ExTableLayoutPanel
		/// </summary>
		public ExTableLayoutPanel()
		{
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
			DoubleBuffered = true;
			ResizeRedraw = true;
			// UpdateStyles must follow SetStyle so the changed flags reach the window.
			UpdateStyles();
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

				CreateParams cp = base.CreateParams;
				cp.ExStyle &= ~0x02000000; // WS_EX_COMPOSITED 

				return cp;
			}
		}
	}
}
