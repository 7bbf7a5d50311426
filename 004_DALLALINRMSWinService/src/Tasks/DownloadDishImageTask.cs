/*
 * Keeps a local copy of each cached dish's large and thumbnail images, downloading from their
 * cloud paths any file not yet on disk. The loop first waits for three gates in turn: the service
 * may run, the database is reachable and the shop is registered, and the host database-check task
 * has initialised. A pass then walks every dish in DataCache and fetches the missing images with
 * Flurl. Every pass ends with a 20-second pause before the next scan.
 */
using Flurl.Http;
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.WinService.Cores;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.WinService.Tasks
{
    /// <summary>
    /// 同步本店菜品图片
    /// </summary>
    public class DownloadDishImageTask : BackgroundService
    {
        /// <summary>
        /// Root folder beside the executable; dish images go into its "Dishes" subfolder.
        /// </summary>
        static string _saveImageRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UploadImage");

        private static string _dishsImgPath = "Dishes"; //菜品图片目录

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // A cancelled Task.Delay throws, so cancellation during any pause ends ExecuteAsync.
            while (!stoppingToken.IsCancellationRequested)
            {
                if (!(await ServiceHelper.CanRun(true).ConfigureAwait(false)))
                {
                    await Task.Delay(5000, stoppingToken).ConfigureAwait(false);
                    continue;
                }

                if (!DbConnectHelper.IsDbOk || !ShopConfig.Instance.IsRegistered)
                {
                    await Task.Delay(2000, stoppingToken);
                    continue;
                }

                if (!CheckDbConnectionTask.HostTaskIsInit)
                {
                    await Task.Delay(200, stoppingToken).ConfigureAwait(false);
                    continue;
                }

                try
                {
                    try
                    {
                        string imgLocalPath = Path.Combine(_saveImageRoot, _dishsImgPath);
                        //循环缓存的所有菜品
                        foreach (var dish in DataCache.Instance.Dishes)
                        {
                            var img = BaseBusiness.GetDishImageCloudPath(dish);
                            var thumbnailImg = BaseBusiness.GetDishThumbnailImageCloudPath(dish);
                            try
                            {
                                // Presence is checked by file name alone: a cloud path ending in
                                // "123.jpg" is looked for as UploadImage/Dishes/123.jpg, so an
                                // existing file is never fetched again. Empty or whitespace paths
                                // are skipped.
                                if (!img.IsNullOrWhiteSpace() && !File.Exists(Path.Combine(imgLocalPath, Path.GetFileName(img)))) await img.DownloadFileAsync(imgLocalPath); //下载大图
                            }
                            catch (Exception e)
                            {
                                // A failed download is logged and paused for 3 seconds, then the
                                // thumbnail and the remaining dishes are still tried.
                                LogUtil.Error("下载图片失败！", e);
                                await Task.Delay(3000, stoppingToken);
                            }

                            try
                            {
                                if (!thumbnailImg.IsNullOrWhiteSpace() && !File.Exists(Path.Combine(imgLocalPath, Path.GetFileName(thumbnailImg)))) await thumbnailImg.DownloadFileAsync(imgLocalPath); //下载小图
                            }
                            catch (Exception e)
                            {
                                LogUtil.Error("下载图片失败！", e);
                                await Task.Delay(3000, stoppingToken);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Catches errors outside the per-image blocks, such as a failure while
                        // enumerating the dish cache.
                        LogUtil.Error("处理业务错误", e);
                        await Task.Delay(2000, stoppingToken);
                    }
                }
                finally
                {
                    // Runs after both successful and failed passes, so scans are at least 20
                    // seconds apart.
                    await Task.Delay(20000, stoppingToken);
                }
            }
        }
    }
}
