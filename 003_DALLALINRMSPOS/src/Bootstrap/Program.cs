/*
 * Runs the program on an STA thread: it configures WinForms first, then installs handlers for
 * UI-thread and unhandled exceptions, which show them in a message box. It marks unobserved task
 * exceptions as observed and then blocks in Application.Run until POS_MainForm closes.
 */
using System;
using System.Windows.Forms;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Forms;

namespace Bootstrap
{
    internal static partial class ExceptionHandlers
    {
        [STAThread]
        private static void Main()
        {
            AppInitializer.ConfigureApplication();

            // Any error from showing the box is swallowed, so the handler itself cannot raise a
            // second exception.
            System.Windows.Forms.Application.ThreadException += (m, n) =>
            {
                try
                {
                    System.Windows.Forms.MessageBox.Show(n.Exception.ToString(), "Error");
                }
                catch { }
            };

            // ExceptionObject is typed as object, so ToString is used instead of casting it to
            // Exception.
            System.AppDomain.CurrentDomain.UnhandledException += (m, n) =>
            {
                try
                {
                    System.Windows.Forms.MessageBox.Show(n.ExceptionObject.ToString(), "Error");
                }
                catch { }
            };

            // These exceptions are marked observed without being shown, so they are dropped
            // silently.
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, m) => { m.SetObserved(); };

            CreateAndRunWindowsForm();
        }

        /// <summary>
        /// 创建并运行窗体
        /// </summary>
        private static void CreateAndRunWindowsForm()
        {
            System.Windows.Forms.Application.Run(new POS_MainForm());
        }
    }
}
