/*
 * Starts the POS Windows Forms application as a single instance: a second launch finds the named
 * mutex already taken and returns. UI-thread, AppDomain and unobserved task exceptions are logged
 * and shown to the user. After global setup it runs the main form, then releases the mutex and
 * ends the process.
 */
namespace Project1
{
    #region

    using DALLALIN.RMS.Business;
    using DALLALIN.RMS.Common.Json;
    using DALLALIN.RMS.Common.Log;
    using DALLALIN.RMS.POS;
    using System.Windows.Forms;

    #endregion

    internal static partial class EntryPoint
    {
        #region Static Fields

        private static Mutex mutex;

        #endregion

        #region Methods
        #pragma warning disable CA2255

        /// <summary>
        ///     应用程序主入口点。
        /// </summary>
        [STAThread()]
        private static void Main()
        {
            //防止重复启动
            mutex = new Mutex(true, "DALLALIN-RMSX-POS", out var createNew);
            // createNew is false when another process already owns the mutex, so this one exits
            // before any setup.
            if (!createNew) return;


            //启用未处理异常处理
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, e) =>
            {
                LogUtil.WriteErrorLog("程序出现异常", e.Exception);
                MessageUtil.ShowError(e.Exception);
            };
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                // ExceptionObject is typed as object, so a thrown value that is not an Exception
                // is skipped.
                if (e.ExceptionObject is Exception ex)
                {
                    LogUtil.WriteErrorLog("程序出现异常", ex);
                    MessageUtil.ShowError(ex);
                }
            };


            //global method set
            BusinessLogicBiz.SetAppGlobalFunc();
            LogUtil.SystemType = LogUtil.LogSystemType.POS;


            //task exception
            TaskScheduler.UnobservedTaskException += (s, a) =>
            {
                LogUtil.WriteErrorLog("程序出现异常", a.Exception);
                MessageUtil.ShowError(a.Exception);
            };
            DefaultJsonSetting.InitJsonConvertSetting(); // 初始化全局序列化格式

            //The order is important
            ApplicationConfiguration.Initialize();
            UiKeyboardHelper.Init();
            // Blocks until the main form closes; only then is the mutex released.
            Application.Run(new MainApp());


            //Release Win32 Mutex
            mutex?.ReleaseMutex();

            // Environment.Exit below then ends the process with code 0, even if other foreground
            // threads remain.
            Application.ExitThread();

            //progress exit,release resource
            Environment.Exit(0);
        }

        #pragma warning restore CA2255
        #endregion
    }
}
