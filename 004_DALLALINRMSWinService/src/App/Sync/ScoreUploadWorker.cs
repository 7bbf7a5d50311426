/*
 * Runs a hosted loop that uploads unsynced consumption score records once the service may run, the
 * database is reachable, the shop is registered and the host task is initialised. Records are sent
 * one at a time through ConsumptionService.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.WinService.Cores;
using DALLALIN.RMS.WinService.Tasks;
namespace App.Sync
{
    internal class ScoreUploadWorker : BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)

       {

           while (!stoppingToken.IsCancellationRequested)

           {

               if (!await ServiceHelper.CanRun(true).ConfigureAwait(false))

               {

                   await Task.Delay(5000,stoppingToken).ConfigureAwait(false);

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

                   var businessIns = new OrderBusiness();

                   // Picks only records with SyncStatus 0 and fewer than 99 errors, so a record
                   // whose ErrTimes reaches 99 is no longer retried here.
                   var list = await businessIns.QueryAsync<PosConsumptionScoreInfo>(t => t.SyncStatus == 0 && t.ErrTimes < 99);

                   foreach (var item in list)

                   {

                       // An exception from one item ends the pass, and the remaining items wait
                       // for the next query.
                       await ConsumptionService.BeginUploadScore(item);

                   }

               }

               catch (Exception ex)

               {

                   LogUtil.Error("处理业务错误", ex);

                   await Task.Delay(2000, stoppingToken);

               }

               finally

               {

                   // Runs after every pass, so passes start about 30 s apart, or 32 s apart after
                   // an error.
                   await Task.Delay(30000, stoppingToken);

               }

           }

       }

    }

}
