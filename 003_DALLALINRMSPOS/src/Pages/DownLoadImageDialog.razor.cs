/*
 * Downloads the cloud thumbnail of every cached dish that has a thumbnail URL into its local image
 * path, skipping files already on disk, and shows progress while it runs. Submit updates cur,
 * total, dishName and status and re-renders after each step; Process turns cur and total into text
 * such as "3/12". isDownlading is set at the start of Submit and cleared after the loop, and Close
 * refuses to close while it is set. When the loop ends, dish images are reloaded through
 * UIHelper.InitDishImages before the dialog closes with DialogResult.Yes.
 */
using System.Net.Http;
using BootstrapBlazor.Components;
using Flurl.Http;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages;

public partial class DownLoadImageDialog
{
    private int total = 0;
    private int cur = 0;
    private int errCount = 0;
    private string dishName = "-";
    private string status = "待下载";
    private bool isDownlading = false;

    private string Process
    {
        get
        {
            if (total > 0)
            {
                return $"{cur}/{total}";
            }
            return "-";
        }
    }

    public override Task Submit() => InvokeInLoading(async () =>
    {
        isDownlading = true;
        status = "开始下载......";
        StateHasChanged();
        // The short delay lets the new status render before the dish list is built.
        await Task.Delay(10);

        var imageDishes = DataCache.Instance.Dishes.Where(t => !t.ThumbnailImageUrl.IsNullOrWhiteSpace()).ToList();
        total = imageDishes.Count;

        status = "正在下载......";
        StateHasChanged();
        await Task.Delay(10);
        for (var i = 0; i < imageDishes.Count; i++)
        {
            cur = i + 1;
            var dish = imageDishes[i];
            dishName = dish.DishName;
            StateHasChanged();

            var url = BaseBusiness.GetDishThumbnailImageCloudPath(dish);
            if (!url.IsNullOrWhiteSpace())
            {
                try
                {
                    var fn = ImageUtil.GetLocalImgFullName(url);
                    // Images already on disk are skipped, but they still advance the counter.
                    if (!File.Exists(fn))
                    {
                        var savePath = Path.GetDirectoryName(fn);
                        var saveName = Path.GetFileName(fn);
                        await url.DownloadFileAsync(savePath, saveName);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is counted and logged, then the loop pauses for a second and moves
                    // on to the next dish.
                    errCount += 1;
                    LogUtil.Error("下载图片失败！", ex);
                    await Task.Delay(1000);
                }

            }
        }
        status = $"共下载图片{total}张！";
        if (errCount > 0)
        {
            status += errCount + "张图片下载失败！";
        }
        isDownlading = false;
        await UIHelper.InitDishImages();

        await AlertDialog.ShowInfoMessage("下载完成！");
        await Close(DialogResult.Yes);
    }, "下载中...");

    public override async Task Close()
    {
        if (isDownlading)
        {
            await AlertDialog.ShowErrorMessage("正在下载图片，不能关闭");
        }
        else
        {
            await base.Close();
        }
    }
}
