/*
 * Shows a list of candidate database IPs and returns a working connection string. Picking an IP
 * tests it, saves it and closes with the tested string. Entering an IP by hand opens
 * InputDbConnectionDialog and, on success, closes with the string it saved.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.DbServer
{
    public partial class SelectDbConnectionDialog : BaseDialog<string>
    {
        [Parameter] public List<string> Ips { get; set; }

        protected override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }

        private async Task OnSelected(string ip)
        {
            var connection = DbConnectHelper.BuildTestConnectionByIp(ip);
            if (await DbConnectHelper.CheckDbIsOK(connection))
            {
                await DbConnectHelper.SaveDbConnectionForIp(ip);
                // The dialog result is the exact string that passed the test.
                await Close(connection);
            }
            else
            {
                await AlertDialog.ShowErrorMessage("无法连接到数据库！");
            }
        }

        private async Task InputIP()
        {
            var dialogResult = await AlertDialog.ShowDialog<InputDbConnectionDialog, DialogResult>(new DialogCompOption()
            {
                Title = "配置数据库",
                Size = Size.Medium
            });
            // For any other result this dialog stays open, so the user can pick again.
            if (dialogResult == DialogResult.Yes)
            {
                // The input dialog reports only Yes, so the saved connection string is read back
                // from the settings.
                var connection = await DbConnectHelper.GetSettingConnectionString();
                await Close(connection);
            }
        }
    }
}
