/*
 * Keeps the local ticket-out records in step with what the cloud returns. Each public method runs
 * its deletes and inserts inside one SqlSugar transaction on the GetDb connection. A failed
 * transaction is logged and rethrown as a MessageException. Only after success does RefreshCache
 * drop the cached ticket-out, detail and printer-map tables. SaveTicketOut and DeleteTicketOutId
 * work on one ticket-out keyed by TicketOutId, while SaveTicketOutDetial rewrites the details of a
 * set of dishes.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ResponseModel.TicketOut;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 出品单本地数据：云端保存成功后，把出品单、出品明细、打印机关联写入本地库
    /// </summary>
    public class TicketOutBusiness : CommonBusiness
    {
        /// <summary>
        /// 保存出品单（出品单按主键新增或修改，出品明细、打印机关联按出品单整体替换）
        /// </summary>
        /// <param name="model">云端返回的出品单</param>
        public async Task SaveTicketOut(TicketOutResponseModel model)
        {
            // A null model, or one without its main record, stops the save before any write.
            // Missing detail or printer-map lists are treated as empty instead.
            if (model?.TicketOutInfo == null)
            {
                throw new MessageException("出品单数据为空");
            }

            var db = GetDb();
            var info = model.TicketOutInfo;
            var ticketOutId = info.TicketOutId;
            var details = model.TicketOutDetailInfos ?? new List<BiTicketOutDetailInfo>();
            var printerMaps = model.PrinterTicketOutMapInfos ?? new List<BiPrinterTicketOutMapInfo>();

            // UseTranAsync rolls back and returns a result with IsSuccess false when the body
            // throws, which is why the result is checked below. Storageable inserts or updates the
            // main record by primary key. The detail and map rows are then deleted by TicketOutId
            // and inserted again, so rows the cloud no longer sends disappear.
            var result = await db.UseTranAsync(async () =>
            {
                await db.Storageable(info).ExecuteCommandAsync();

                await db.Deleteable<BiTicketOutDetailInfo>().Where(t => t.TicketOutId == ticketOutId).ExecuteCommandAsync();
                // The insert is skipped for an empty list, so a ticket-out without details simply
                // ends up with none.
                if (details.Count > 0)
                {
                    await db.Insertable(details).ExecuteCommandAsync();
                }

                await db.Deleteable<BiPrinterTicketOutMapInfo>().Where(t => t.TicketOutId == ticketOutId).ExecuteCommandAsync();
                if (printerMaps.Count > 0)
                {
                    await db.Insertable(printerMaps).ExecuteCommandAsync();
                }
            });
            if (!result.IsSuccess)
            {
                LogUtil.Error("保存出品单失败", result.ErrorException);
                throw new MessageException("保存出品单失败：" + result.ErrorMessage);
            }
            // The cache is cleared only after a committed transaction; a failure has already
            // thrown above and leaves the cache as it was.
            RefreshCache();
        }

        /// <summary>
        /// 删除出品单及其出品明细、打印机关联
        /// </summary>
        /// <param name="id">出品单主键Id</param>
        public async Task DeleteTicketOutId(long id)
        {
            var db = GetDb();
            // The main record is looked up by Id to learn its TicketOutId. When no row has that
            // Id, the id itself is used as the TicketOutId.
            var info = await db.Queryable<BiTicketOutInfo>().InSingleAsync(id);
            var ticketOutId = info?.TicketOutId ?? id;

            var result = await db.UseTranAsync(async () =>
            {
                // Matches the main row by either key. For example, id 5 whose record has
                // TicketOutId 900 removes row 5 and any record with TicketOutId 900, then the
                // details and maps of 900.
                await db.Deleteable<BiTicketOutInfo>().Where(t => t.Id == id || t.TicketOutId == ticketOutId).ExecuteCommandAsync();
                await db.Deleteable<BiTicketOutDetailInfo>().Where(t => t.TicketOutId == ticketOutId).ExecuteCommandAsync();
                await db.Deleteable<BiPrinterTicketOutMapInfo>().Where(t => t.TicketOutId == ticketOutId).ExecuteCommandAsync();
            });
            if (!result.IsSuccess)
            {
                LogUtil.Error("删除出品单失败", result.ErrorException);
                throw new MessageException("删除出品单失败：" + result.ErrorMessage);
            }
            RefreshCache();
        }

        /// <summary>
        /// 保存菜品关联的出品明细（这些菜品原有的出品明细整体替换为云端返回的明细）
        /// </summary>
        /// <param name="details">云端返回的出品明细</param>
        /// <param name="dishIds">关联的菜品Id</param>
        public async Task SaveTicketOutDetial(List<TicketOutRelatedDishReponseModel> details, List<long> dishIds)
        {
            details ??= new List<TicketOutRelatedDishReponseModel>();
            dishIds ??= new List<long>();
            // Joins the requested dish ids with the dish ids found in the cloud details. For
            // example, dishIds [1,2] and details for dishes 2 and 3 give [1,2,3], so dish 1 loses
            // all its details. With neither input, nothing is written and the cache is not reset.
            var dataIds = dishIds.Union(details.Select(t => t.DataId)).Distinct().ToList();
            if (dataIds.Count == 0)
            {
                return;
            }

            // 云端明细状态码 -1 为删除
            var entities = details
                .Where(t => t.StatusCode != -1)
                .Select(t => new BiTicketOutDetailInfo
                {
                    Id = t.Id,
                    TicketOutId = t.TicketOutId,
                    OrgId = t.OrgId,
                    DataType = t.DataType,
                    DataId = t.DataId
                }).ToList();
            // Taken from all details, deleted ones included, so the delete below is limited to the
            // data types the cloud sent. With no details at all, the delete covers every type for
            // the given dishes.
            var dataTypes = details.Select(t => t.DataType).Distinct().ToList();

            var db = GetDb();
            var result = await db.UseTranAsync(async () =>
            {
                if (dataTypes.Count > 0)
                {
                    await db.Deleteable<BiTicketOutDetailInfo>().Where(t => dataIds.Contains(t.DataId) && dataTypes.Contains(t.DataType)).ExecuteCommandAsync();
                }
                else
                {
                    await db.Deleteable<BiTicketOutDetailInfo>().Where(t => dataIds.Contains(t.DataId)).ExecuteCommandAsync();
                }
                // Details marked deleted were left out of entities, so they stay removed after the
                // delete above.
                if (entities.Count > 0)
                {
                    await db.Insertable(entities).ExecuteCommandAsync();
                }
            });
            if (!result.IsSuccess)
            {
                LogUtil.Error("保存菜品出品明细失败", result.ErrorException);
                throw new MessageException("保存菜品出品明细失败：" + result.ErrorMessage);
            }
            RefreshCache();
        }

        /// <summary>
        /// 出品相关缓存重新加载
        /// </summary>
        private static void RefreshCache()
        {
            // All three tables are dropped together because the save and delete methods above
            // change them as a set.
            DataCache.Instance.RemoveCache<BiTicketOutInfo>(false);
            DataCache.Instance.RemoveCache<BiTicketOutDetailInfo>(false);
            DataCache.Instance.RemoveCache<BiPrinterTicketOutMapInfo>(false);
        }
    }
}
