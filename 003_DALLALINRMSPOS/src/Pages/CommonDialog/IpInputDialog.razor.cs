/*
 * A dialog for entering an IPv4 address and returning it. The Ip parameter seeds the edited value
 * when the dialog initializes, and the input's text is selected after the first render. Saving and
 * ping-testing both run the same format check first and show an error message if it fails. The
 * value is returned through Close only on save.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Net.NetworkInformation;

namespace DALLALIN.RMS.POS.Pages.CommonDialog
{
    public partial class IpInputDialog : BaseDialog<string>
    {

        private string ip = "";

        private DallalinInput? ipInput;

        [Parameter] public string? Ip { get; set; }


        protected override Task OnInitializedAsync()
        {
            // Copies the parameter once at init, so later changes to Ip from the parent don't
            // overwrite what the user is typing.
            ip = Ip;
            return base.OnInitializedAsync();
        }


        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                // Waits 100 ms before selecting the text, and only if the input reference has been
                // set.
                await Task.Delay(100);
                if (ipInput != null)
                {
                    await ipInput.SelectAllTextAsync();
                }
            }
        }


        private async void SaveClick()
        {
            if (!VerifyIp())
            {
                await AlertDialog.ShowErrorMessage("请输入正确的ip");
                return;
            }
            await Close(ip);
        }

        private bool VerifyIp()
        {
            if (string.IsNullOrWhiteSpace(ip))
            {
                return false;
            }
            var ipStrList = ip.Split(".").ToList();
            if (ipStrList.Count != 4)
            {
                return false;
            }
            foreach (var item in ipStrList)
            {
                if (!int.TryParse(item, out var checkIpItem))
                {
                    return false;
                }
                if (checkIpItem > 255 || checkIpItem < 0)
                {
                    return false;
                }
            }

            return true;
        }

        private async void TestIpClick()
        {
            if (!VerifyIp())
            {
                await AlertDialog.ShowErrorMessage("请输入正确的ip");
                return;
            }


            // Copies the field before the async work, so the ping uses the value as it was when
            // the test was clicked.
            var ipAddress = $"{ip}";

            await InvokeInLoading(async () =>
            {
                if (await TestIpConnectivity(ipAddress))
                {
                    await AlertDialog.ShowInfoMessage("Ip能够正确连通");
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("Ip无法连通");
                }
            });
        }


        /// <summary>
        /// Returns true only when the ping reply status is Success within the timeout (1000 ms by
        /// default). Any exception is reported as false rather than thrown.
        /// </summary>
        private async Task<bool> TestIpConnectivity(string ipAddress, int timeout = 1000)
        {
            try
            {
                using (Ping pingSender = new Ping())
                {


                    PingReply reply = await pingSender.SendPingAsync(ipAddress, timeout);

                    return reply.Status == IPStatus.Success;

                }
            }
            catch (PingException)
            {

                return false;
            }
            catch (Exception)
            {

                return false;
            }
        }
    }
}
