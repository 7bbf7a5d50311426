/*
 * Sets process-wide WinForms visual styles, GDI text rendering and system-aware DPI mode; it must
 * run before the first window is created.
 */
using System.Windows.Forms;

namespace Bootstrap
{
    /// <summary>
    /// 应用程序界面初始化
    /// </summary>
    internal static class AppInitializer
    {
        public static void ConfigureApplication()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.SetHighDpiMode(HighDpiMode.SystemAware);
        }
    }
}
