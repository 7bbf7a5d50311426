using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS
{
    public class WebView2InputDisabler
    {
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

        [DllImport("user32.dll")]
        private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        public static void DisableWebView2Input(Control webView2Control)
        {
            // Reading Handle creates the control's native window if it does not exist yet, so the
            // walk always has a parent window to start from.
            IntPtr hwnd = webView2Control.Handle;

            DisableWindow(hwnd);
        }

        /// <summary>
        /// Disables every descendant of hwnd, depth-first; hwnd itself is left enabled.
        /// </summary>
        private static void DisableWindow(IntPtr hwnd)
        {
            IntPtr childWindow = IntPtr.Zero;

            // Passing the previous child as childAfter, with a null class and title, steps through
            // each direct child in turn; IntPtr.Zero starts at the first child, and a Zero result
            // ends the loop.
            while ((childWindow = FindWindowEx(hwnd, childWindow, null, null)) != IntPtr.Zero)
            {
                EnableWindow(childWindow, false);
                DisableWindow(childWindow);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        public static void EnableWebView2Input(Control webView2Control)
        {
            IntPtr hwnd = webView2Control.Handle;

            EnableWindowInput(hwnd);
        }

        private static void EnableWindowInput(IntPtr hwnd)
        {
            IntPtr childWindow = IntPtr.Zero;

            // Mirrors DisableWindow: it re-enables each descendant, each parent before its own
            // children, and leaves hwnd itself unchanged.
            while ((childWindow = FindWindowEx(hwnd, childWindow, null, null)) != IntPtr.Zero)
            {
                EnableWindow(childWindow, true);
                EnableWindowInput(childWindow);
            }
        }
    }
}
