/*
 * Lets the user enter the database server IP and saves it once a test connection works. On open,
 * the IP box is filled with the server from the stored connection string, if one exists. On
 * submit, the IP is checked for blank input, tidied, tested against the database and saved. The
 * dialog then closes with Yes; otherwise an error is shown and the dialog stays open.
 */
using BootstrapBlazor.Components;
using MySqlConnector;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.DbServer
{
    public partial class InputDbConnectionDialog : BaseDialog<DialogResult>
    {
        private string ip;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            var settingConnection = await DbConnectHelper.GetSettingConnectionString();
            if (!settingConnection.IsNullOrWhiteSpace())
            {
                try
                {
                    // If the stored string cannot be parsed, the exception is swallowed and the IP
                    // box starts empty.
                    var builder = new MySqlConnectionStringBuilder(settingConnection);
                    ip = builder.Server;
                }
                catch
                {

                }
            }
        }

        private Task Cancel()
        {
            // This ends the whole application, not just the dialog, so the program cannot continue
            // without a database.
            Environment.Exit(0);
            return Task.CompletedTask;
        }

        public override async Task Submit()
        {
            if (string.IsNullOrWhiteSpace(ip))
            {
                await AlertDialog.ShowErrorMessage("请输入数据库IP");
                return;
            }
            //确定
            await InvokeInLoading(async () =>
            {
                // Full-width stops typed through a Chinese input method are turned into ASCII dots
                // before the IP is used.
                ip = ip.Replace("。", ".");
                // The connection is saved only after the test succeeds, so a bad IP never replaces
                // the stored setting.
                if (await DbConnectHelper.CheckDbIsOK(DbConnectHelper.BuildTestConnectionByIp(ip)))
                {
                    await DbConnectHelper.SaveDbConnectionForIp(ip);
                    await Close(DialogResult.Yes);
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("无法连接到数据库！");
                }
            }, "正在检测数据库...");
        }
    }
}
