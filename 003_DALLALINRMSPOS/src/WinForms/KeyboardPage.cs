/*
 * An on-screen keyboard window with no border, where a UCKeyboards control fills the form below a
 * black title label. A clear label sits over the title's left corner and a close label over its
 * right corner. WndProc stops mouse clicks from activating the window and hands activation back to
 * the window that lost it, so that window keeps its focus. Clear calls
 * WindowsKeyboardManager.ClearInputText, and close sends a FULL_KEYBOARD_VISIBLE_CHANGED message
 * with Visible false instead of calling Close. Labels passed to InitFormMove send a system command
 * to the form on MouseDown.
 */
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.WinForms
{
    /// <summary>
    /// 键盘界面
    /// </summary>
    public class KeyboardPage : Form
    {
        /// <summary>
        /// Win32 message and result values; returning MA_NOACTIVATE for WM_MOUSEACTIVATE tells
        /// Windows not to activate the window on a click.
        /// </summary>
        private const int WM_ACTIVATE = 0x0006;//定义WM_ACTIVATE消息
        private const int WM_ACTIVATEAPP = 0x001C;
        private const int WM_NCACTIVATE = 0x0086;
        private const int WA_INACTIVE = 0;//定义窗体没有激活
        private const int WM_MOUSEACTIVATE = 0x0021;//定义WM_MOUSEACTIVATE消息
        private const int MA_NOACTIVATE = 0x0003;

        /// <summary>
        /// WM_SYSCOMMAND is the message that CMouseDown sends.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_MOVE = 0xF010;
        public const int HTCAPTION = 0x0002;

        private IContainer components;

        /// <summary>
        /// SetActiveWindow acts only on windows attached to the calling thread's message queue.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr SetActiveWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        #region Controls

        private ExLabel lblTitle = new ExLabel();
        private ExLabel lblClose = new ExLabel();
        private ExLabel lblClearAll = new ExLabel();
        /// <summary>
        /// These controls are created by field initialisers, which run before InitializeComponent
        /// in the constructor.
        /// </summary>
        private UCKeyboards keyboard = new UCKeyboards();

        public KeyboardPage()
        {
            this.InitializeComponent();

            // The title is docked to the top and is registered through InitFormMove; its height of
            // 35 is passed to ControlHelper.ScaleControlHeight.
            lblTitle.AutoSize = false;
            lblTitle.Text = "键盘";
            lblTitle.Height = 35;
            lblTitle.Dock = DockStyle.Top;
            lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            lblTitle.SetUISytle(new CommonStyle { FontSize = 12, BackColor = Color.Black, ForeColor = Color.White });
            this.InitFormMove(lblTitle);
            ControlHelper.ScaleControlHeight(lblTitle, 35);

            lblClearAll.AutoSize = false;
            lblClearAll.Text = "清空";
            lblClearAll.TextAlign = ContentAlignment.MiddleCenter;
            lblClearAll.SetUISytle(new CommonStyle { FontSize = 12, BackColor = Color.Black, ForeColor = Color.Yellow });

            keyboard.Dock = DockStyle.Fill;

            // The add order matters for docking: keyboard is added before lblTitle, so the
            // top-docked title is laid out first and the Fill keyboard takes the space below it.
            this.Controls.Add(lblClose);
            this.Controls.Add(keyboard);
            this.Controls.Add(lblTitle);
            this.Controls.Add(lblClearAll);

            // lblClearAll is not docked; it sits at the top-left over the title with the same
            // height, and BringToFront keeps it above the title.
            lblClearAll.Height = lblTitle.Height;
            lblClearAll.Visible = true;
            lblClearAll.Location = new Point(0, 0);
            lblClearAll.TextAlign = ContentAlignment.MiddleCenter;
            ControlHelper.ScaleControlWidth(lblClearAll, 60);
            lblClearAll.BringToFront();
            // Removing the handler before adding it keeps exactly one Click subscription.
            lblClearAll.Click -= LblClearAll_Click;
            lblClearAll.Click += LblClearAll_Click;


            lblClose.Height = lblTitle.Height;
            lblClose.Width = 40;
            ControlHelper.ScaleControlWidth(lblClose, 40);
            lblClose.AutoSize = false;
            lblClose.TextAlign = ContentAlignment.MiddleCenter;
            lblClose.Text = "×";
            lblClose.BringToFront();
            lblClose.Click -= LblClose_Click;
            lblClose.Click += LblClose_Click;
            lblClose.SetUISytle(new CommonStyle { FontSize = 19, BackColor = Color.Black, ForeColor = Color.White });

            ControlHelper.ScaleControlHeight(this, 300);
            ControlHelper.ScaleControlWidth(this, 550);
            // Placed after the form is scaled, because lblTitle.Width follows the form's width
            // through docking; this puts the close label flush with the title's right edge.
            lblClose.Location = new Point(lblTitle.Width - lblClose.Width, 0);

            // A manual start position leaves placement to the code that shows the form.
            this.StartPosition = FormStartPosition.Manual;
        }

        private void LblClearAll_Click(object sender, EventArgs e)
        {
            // The form holds no text of its own, so clearing is delegated to
            // WindowsKeyboardManager.
            WindowsKeyboardManager.ClearInputText();
        }

        private void LblClose_Click(object sender, EventArgs e)
        {
            // Hiding is requested through a named message with Visible false; this handler does
            // not close or hide the form itself.
            DALLALIN.RMS.Common.EventsManager.MsgEvent.Send("FULL_KEYBOARD_VISIBLE_CHANGED", new WindowsKeyboardManager.WindowsKeyboardVisibleParam { Visible = false });
        }

        /// <summary>
        /// 初始化计算面板界面的委托函数
        /// </summary>
        public Func<Point, int, int, Point> OnCalculatePoint { get; internal set; }

        /// <summary>
        /// 设置键盘类型
        /// </summary>
        /// <param name="type">类型</param>
        public void SetKeyBoarderType(KeyBoardType type)
        {
            keyboard.SetKeyBoarderType(type);
        }
        #endregion

        protected override void WndProc(ref Message m)
        {
            // Returning here skips base.WndProc for this message, so clicks on keys never make the
            // keyboard the active window.
            if (m.Msg == WM_MOUSEACTIVATE)
            {
                m.Result = new IntPtr(MA_NOACTIVATE);
                return;
            }

            if (m.Msg == WM_ACTIVATE)
            {
                // The low word of WParam is the activation state, and LParam is the window losing
                // activation, which is made active again. When LParam is zero,
                // SetActiveWindow(IntPtr.Zero) is called instead, and in both cases the message
                // still reaches base.WndProc.
                if (((int)m.WParam & 0xFFFF) != WA_INACTIVE)
                {
                    if ((m.LParam != IntPtr.Zero))
                    {
                        //调用API强制激活窗体
                        try
                        {
                            SetActiveWindow(m.LParam);
                        }
                        catch (Exception ex)
                        {
                            DALLALIN.RMS.Common.Log.LogUtil.Error("设置强制焦点错误", ex);
                        }
                    }
                    else
                    {
                        SetActiveWindow(IntPtr.Zero);
                    }
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Capture is released first, so the control that received MouseDown no longer holds the
        /// mouse when WM_SYSCOMMAND with the fixed value 61458 reaches hwnd.
        /// </summary>
        public static void CMouseDown(IntPtr hwnd)
        {
            ReleaseCapture();//释放窗体上的鼠标捕获
            SendMessage(hwnd, WM_SYSCOMMAND, 61458, 0);
        }

        /// <summary>
        /// 初始化界面可移动
        /// </summary>
        public void InitFormMove(params Control[] cs)
        {
            // Null and disposed controls are skipped, and the handler is removed before it is
            // added, so repeated calls do not stack handlers.
            foreach (Control c in cs)
            {
                if (c != null && c.IsDisposed == false)
                {
                    c.MouseDown -= lblTitle_MouseDown;
                    c.MouseDown += lblTitle_MouseDown;
                }
            }
        }

        /// <summary>
        /// Every control passed to InitFormMove shares this handler, which always targets this
        /// form's handle, not the clicked control's.
        /// </summary>
        private void lblTitle_MouseDown(object sender, MouseEventArgs e)
        {
            CMouseDown(this.Handle);
        }

        /// <summary>
        /// Only the designer container is disposed here; the labels and the keyboard are disposed
        /// as child controls by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // KeyboardPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "KeyboardPage";
            this.Text = "键盘";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
