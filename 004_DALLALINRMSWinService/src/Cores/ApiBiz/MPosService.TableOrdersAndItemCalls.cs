/*
 * Serves a mobile point-of-sale client with the table order list and with per-dish actions on an
 * open consumption. FindTableOrderList builds a per-table version map and a global version from
 * it. It stores that map as a snapshot under a shared lock. It then answers with "no change", a
 * full list, or only the changed and deleted tables measured against the snapshot named by the
 * client's version. The dish methods narrow the requested keys to items the given
 * ConsumptionService shows, then delegate to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ViewModels.MPos;
namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        public async Task<FindTableOrderListResult> FindTableOrderList(FindTableOrderListRequest request)
        {
            // A null request acts as a default one: ForceFull is false and no GlobalVersion is
            // sent, so the reply is the full list.
            request ??= new FindTableOrderListRequest();

            var tableOrderVModels = await new OrderBusiness().FindTableOrderList(true);

            var currentItemVersions = BuildTableOrderVersionMap(tableOrderVModels);
            var globalVersion = ComputeGlobalVersion(currentItemVersions);

            Dictionary<string, string> compareVersions = null;
            // The lock guards the shared snapshot store, so saving, pruning and reading the
            // client's snapshot happen as one step between concurrent requests.
            lock (TableOrderVersionLocker)
            {
                SaveTableOrderVersionSnapshot(globalVersion, currentItemVersions);
                PruneTableOrderVersionSnapshots();

                // 如果版本一致，告诉app不需要更新
                if (!request.ForceFull &&
                    !string.IsNullOrWhiteSpace(request.GlobalVersion) &&
                    request.GlobalVersion.Equals(globalVersion, StringComparison.Ordinal))
                {
                    return new FindTableOrderListResult
                    {
                        IsFull = false,
                        GlobalVersion = globalVersion
                    };
                }

                // The client's snapshot has its time refreshed, and its versions are copied so the
                // diff below can run outside the lock.
                if (!request.ForceFull &&
                    !string.IsNullOrWhiteSpace(request.GlobalVersion) &&
                    TableOrderVersionSnapshots.TryGetValue(request.GlobalVersion, out var snapshot))
                {
                    snapshot.SnapshotTime = DateTime.Now;
                    compareVersions = new Dictionary<string, string>(
                        snapshot.Versions,
                        StringComparer.Ordinal);
                }
            }

            // Without a usable snapshot (no version sent, or one not in the store), nothing can be
            // diffed, so every table is resent with IsFull true and no deletions.
            if (request.ForceFull || compareVersions == null)
            {
                return BuildFindTableOrderListResult(
                    true,
                    globalVersion,
                    tableOrderVModels,
                    new List<string>());
            }

            // A table counts as changed when it is missing from the snapshot or its version
            // differs. For example, snapshot {T1:a, T2:b, T4:e} against current {T1:a, T2:c, T3:d}
            // gives changed T2 and T3.
            var changedKeys = currentItemVersions
                .Where(x => !compareVersions.TryGetValue(x.Key, out var clientVersion) ||
                            !clientVersion.Equals(x.Value, StringComparison.Ordinal))
                .Select(x => x.Key)
                .ToHashSet(StringComparer.Ordinal);

            var changedTables = tableOrderVModels
                .Where(x => changedKeys.Contains(x.TableKey))
                .ToList();
            // Keys in the snapshot but not in the current map are reported as deleted; in the
            // example above, that is T4.
            var deletedTableKeys = compareVersions.Keys
                .Where(x => !currentItemVersions.ContainsKey(x))
                .ToList();

            return BuildFindTableOrderListResult(
                false,
                globalVersion,
                changedTables,
                deletedTableKeys);
        }

        public async Task ReminderOrderItem(List<string> dishKeys, ConsumptionService service)
        {
            // The reminder is sent only when no current order item has an OrderPkey in dishKeys; a
            // missing order logic or item list counts as none.
            if (service.OrderLogic?.OrderItems?.Any(x => dishKeys.Contains(x.OrderPkey)) ?? false)
                return;

            await service.ReminderOrderItem(dishKeys);
        }

        public async Task SetItemIsUrgent(List<string> dishKeys, ConsumptionService service)
        {
            var currentitems = service.OrderLogic?.GetShowItems()?.Where(x => dishKeys.Contains(x.PKey));

            if (currentitems?.Any() ?? false)
            {
                // If any matched item is a pack, only the pack items are sent, flagged true. For
                // example, A (pack) and B (not a pack) sends just A. Otherwise all matched items
                // are sent, flagged false.
                if (currentitems.Any(x => x.IsPack ?? false))
                    await service.SetItemIsUrgent(currentitems.Where(x => x.IsPack ?? false).Select(x => x.PKey).ToList(), true);
                else
                    await service.SetItemIsUrgent(currentitems.Select(x => x.PKey).ToList(), false);
            }
        }

        public async Task SetItemWaitCall(List<string> dishKeys, ConsumptionService service)
        {
            var currentitems = service.OrderLogic?.GetShowItems()?.Where(x => dishKeys.Contains(x.PKey));

            if (currentitems?.Any() ?? false)
            {
                // Follows the same pack rule as SetItemIsUrgent.
                if (currentitems.Any(x => x.IsPack ?? false))
                    await service.SetItemWaitCall(currentitems.Where(x => x.IsPack ?? false).Select(x => x.PKey).ToList(), true);
                else
                    await service.SetItemWaitCall(currentitems.Select(x => x.PKey).ToList(), false);
            }
        }

        public async Task SetItemCallUp(List<string> dishKeys, ConsumptionService service)
        {
            // Keys are passed on without checking them against shown items; only an empty list is
            // skipped.
            if (dishKeys.Any())
                await service.SetItemCallUp(dishKeys);
        }

        public async Task SetDishTakeout(List<string> dishKeys, ConsumptionService service)
        {
            var currentitems = service.OrderLogic.GetShowItems().Where(x => dishKeys.Contains(x.PKey));

            // Only the matched shown items are passed, as item objects rather than keys.
            if (currentitems.Any())
            {
                await ConsumptionService.SetDishTakeout(service, currentitems.ToList());
            }
        }

        public async Task<List<CouponPackageResponse>> GetCouponPackages()
        {
            var api = new CouponApi();
            return await api.GetAllCouponPackage();
        }
    }
}
