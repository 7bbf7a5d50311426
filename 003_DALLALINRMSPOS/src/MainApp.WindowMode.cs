/*
 * Switches the main form between a borderless full-screen layout and a resizable maximized window.
 * Both public methods route their property changes through RunOnUiThread, so callers on any thread
 * can use them.
 */
using System.Windows.Forms;

namespace DALLALIN.RMS.POS
{
    public partial class MainApp
    {
        /// <summary>
        /// 切换到全屏模式（无边框、最大化），与启动时窗口模式 0 相同
        /// </summary>
        public void SetFullScreen()
        {
            RunOnUiThread(() =>
            {
                // 先还原再最大化，无边框窗口才会覆盖任务栏
                this.WindowState = FormWindowState.Normal;
                // Hiding both caption boxes along with the border leaves no buttons for leaving
                // full screen; SetWindow turns them back on.
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.FormBorderStyle = FormBorderStyle.None;
                this.WindowState = FormWindowState.Maximized;
            });
        }

        /// <summary>
        /// 切换到窗口模式（可调整大小、最大化），与启动时窗口模式 1 相同
        /// </summary>
        public void SetWindow()
        {
            RunOnUiThread(() =>
            {
                // 先还原再最大化，边框样式的改变才会按新样式重新布局
                this.WindowState = FormWindowState.Normal;
                this.MaximizeBox = true;
                this.MinimizeBox = true;
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.WindowState = FormWindowState.Maximized;
            });
        }

        /// <summary>
        /// 在窗口线程执行（页面调用时可能在其它线程）
        /// </summary>
        private void RunOnUiThread(Action action)
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling thread until the action has run on the form's thread,
                // so the switch is finished when SetFullScreen or SetWindow returns.
                this.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
