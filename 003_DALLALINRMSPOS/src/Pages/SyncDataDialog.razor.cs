/*
 * Dialog page that downloads sync data and closes itself when done. A full download syncs each
 * package from GetAllSyncDataTypePackages in turn and reports percentage progress; otherwise only
 * incremental data is synced. When IsAutoDownload is set, OnAfterRenderAsync starts a full
 * download on first render. BeginDownload and Close share isBegin, so Close() does nothing while a
 * download runs; the last callback given to Invoke clears the flag and sends a basic-data refresh
 * message.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using static DALLALIN.RMS.POS.Cores.LocalData;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages
{
    /// <summary>
    /// 数据同步窗口
    /// </summary>
    [Route("/sync_data")]
    public partial class SyncDataDialog : BaseDialog<DialogResult>
    {
        private string downErrMsg = string.Empty;
        private string downloadDetailMsg = string.Empty;
        private int progressPrec = 0;
        /// <summary>
        /// True from the start of BeginDownload until Invoke's last callback runs; while true,
        /// Close() returns without closing.
        /// </summary>
        private bool isBegin = false;

        /// <summary>
        /// 控制进入就直接下载
        /// </summary>
        [Parameter]
        public bool IsAutoDownload { get; set; } = false;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                if (IsAutoDownload)
                {
                    await Task.Delay(100);
                    await this.BeginDownload(true);
                }
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        private async Task BeginDownload(bool isDownAll)
        {
            isBegin = true;
            downErrMsg = string.Empty;
            // Progress starts at 1, not 0, as soon as a download begins.
            progressPrec = 1;
            SyncDataService service = new SyncDataService();
            if (isDownAll)
            {
                await Invoke(async () =>
                {
                    var allList = service.GetAllSyncDataTypePackages();
                    try
                    {
                        int count = 0;
                        foreach (var item in allList)
                        {
                            await service.SyncAllData(item);
                            await Task.Delay(10);
                            count++;

                            // Multiplying by 1m forces decimal division, because integer division
                            // would give 0 until the last package. With 3 packages, after the
                            // first one this is 1/3*100 = 33.33…, which ToInt converts.
                            progressPrec = ((count * 1m) / allList.Count * 100).ToInt();
                            // With many packages the first ratio can convert to 0, so it is held
                            // at 1.
                            if (progressPrec == 0) progressPrec = 1;
                            await InvokeAsync(StateHasChanged);
                        }
                        // Base data is marked as initialized by download only after every package
                        // synced without throwing.
                        ShopConfig.Instance.BaseDataInitializedState(BaseDataInitializedType.Download);
                        await this.Close(DialogResult.Close);
                    }
                    catch (Exception ex)
                    {
                        // On failure the message is kept and the dialog stays open.
                        downErrMsg = ex.Message;
                        await InvokeAsync(StateHasChanged);
                    }
                }, null, () =>
                {
                    isBegin = false;
                    LocalMessage.SendBasicDataRefreshMsg();
                    return InvokeAsync(StateHasChanged);
                });
            }
            else
            {
                await Invoke(async () =>
                {
                    await service.SyncIncrementalData();
                    // Incremental sync reports no steps, so progress jumps straight to 100.
                    progressPrec = 100;
                    await this.Close(DialogResult.Close);
                },null, () =>
                {
                    isBegin = false;
                    LocalMessage.SendBasicDataRefreshMsg();
                    return InvokeAsync(StateHasChanged);
                });
            }
        }

        public override Task Close()
        {
            // The close request is ignored and completes at once while a download is running.
            if (isBegin) return Task.CompletedTask;
            return base.Close();
        }
    }
}
