/*
 * Holds app-wide helpers. These give the entry assembly's version as a comparable number and as
 * display text, test the platform, open a URL in the default browser, and publish data to the
 * secondary screen through MsgEvent under a fixed event name.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 界面公共方法（版本、平台、副屏消息、打开网页）
    /// </summary>
    public static partial class UIHelper
    {
        /// <summary>
        /// 副屏消息名（SecondaryIndexPage 接收）
        /// </summary>
        public const string SecondScreenEventName = "SECOND_SCREEN_EVENT";

        private static readonly Version AppVersion =
            (Assembly.GetEntryAssembly() ?? typeof(UIHelper).Assembly).GetName().Version ?? new Version(1, 0, 0, 0);

        /// <summary>
        /// 版本号（数字，用于与升级包 VersionId、主机版本比较）：主.次.生成.修订 = 主*1000000 + 次*10000 + 生成*100 + 修订，
        /// 如 1.3.5.0 → 1030500
        /// </summary>
        public static int VersionNumber =>
            AppVersion.Major * 1000000 + AppVersion.Minor * 10000 + Math.Max(AppVersion.Build, 0) * 100 + Math.Max(AppVersion.Revision, 0);

        /// <summary>
        /// 版本名称（显示用），如 1.3.5
        /// </summary>
        public static string VersionName => Application.ProductVersion;

        /// <summary>
        /// 是否运行在 Windows 上
        /// </summary>
        public static bool IsWindowPlatform => OperatingSystem.IsWindows();

        /// <summary>
        /// 是否运行在 Android 上
        /// </summary>
        public static bool IsAndroidPlatform => OperatingSystem.IsAndroid();

        /// <summary>
        /// 用系统默认浏览器打开网址
        /// </summary>
        public static void OpenBrowserUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }
            try
            {
                // UseShellExecute lets the operating system open the URL with its default handler
                // instead of starting it as an executable.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // A failure is only logged, and the caller gets no error or return value.
                LogUtil.Error($"打开网址失败：{url}", ex);
            }
        }

        /// <summary>
        /// 把点餐数据发给副屏（副屏隐藏时由副屏页面丢弃）
        /// </summary>
        public static Task SendSecondScreenMsg(SecondScreenMsgData data)
        {
            // Delivery is keyed by SecondScreenEventName, so the receiving page must listen on
            // exactly this name.
            return MsgEvent.Send(SecondScreenEventName, data);
        }
    }
}
