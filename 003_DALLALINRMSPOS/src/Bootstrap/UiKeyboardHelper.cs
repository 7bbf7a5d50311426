/*
 * Prepares the on-screen keyboard. It creates the KeyboardPage form once on the calling UI thread
 * and registers it with WindowsKeyboardManager, then loads the pinyin word list on a background
 * thread.
 */
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS
{
    /// <summary>
    /// 屏幕键盘的界面初始化
    /// </summary>
    public static class UiKeyboardHelper
    {
        /// <summary>
        /// 在界面线程创建键盘窗体（窗体句柄属于界面线程，之后的显示/隐藏都投递到这里），后台加载拼音词库。
        /// 须在 ApplicationConfiguration.Initialize 之后、主窗体创建之前调用
        /// </summary>
        public static void Init()
        {
            // A disposed page is replaced, so calling Init again recreates the form.
            if (WindowsKeyboardManager.KeyboardPage == null || WindowsKeyboardManager.KeyboardPage.IsDisposed)
            {
                var page = new KeyboardPage();
                // 创建句柄但不显示
                _ = page.Handle;
                WindowsKeyboardManager.KeyboardPage = page;
            }

            Task.Run(() =>
            {
                try
                {
                    UCKeyboards.LoadPinyinWord();
                }
                catch (Exception ex)
                {
                    // A failure is only logged and does not stop startup.
                    LogUtil.Error("加载拼音词库错误", ex);
                }
            });
        }
    }
}
