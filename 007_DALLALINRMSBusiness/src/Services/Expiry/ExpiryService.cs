/*
 * Wraps the expiry API for the store's expiry features: listing materials with their rules, saving
 * label print records and turning each returned batch into a label print model, voiding or using
 * up batches, and reading paged print detail and summary reports. Input lists are checked before
 * any API call, so a bad request throws MessageException without reaching the server. The paged
 * report methods never hand null to callers, because an empty page is substituted.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Expiry;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ParamModel.Expiry;
using DALLALIN.RMS.Models.ResponseModel.Expiry;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Business.Services.Expiry
{
    /// <summary>
    /// 效期管理：物料列表、打印效期标签（保存打印批次并生成标签打印模型）、效期看板（批次作废/用完）、效期报表
    /// </summary>
    public class ExpiryService
    {
        /// <summary>
        /// Label times show month-day and 24-hour time with no year.
        /// </summary>
        private const string TimeFormat = "MM-dd HH:mm";

        /// <summary>
        /// One API client per service instance, and every public method delegates to it.
        /// </summary>
        private readonly ExpiryApi _api = new ExpiryApi();

        /// <summary>
        /// 门店物料（含效期规则）
        /// </summary>
        public async Task<List<ExpiryMaterialResponse>> GetExpiryMaterailList()
        {
            return await _api.GetExpiryMaterailList();
        }

        /// <summary>
        /// 保存打印记录（每条生成一个批次），返回每个批次的效期标签打印模型
        /// </summary>
        public async Task<List<ExpiryLabelPrintModel>> SaveExpiryMaterailPrintRecord(List<ExpiryMaterailPrintRecordSaveParamModel> records)
        {
            // Both checks run before the save, so an empty selection or a zero or negative count
            // never creates batches.
            if (records == null || records.Count == 0)
            {
                throw new MessageException("请选择物料再打印");
            }
            if (records.Any(r => r.PrintCount <= 0))
            {
                throw new MessageException("打印数量必需大于0");
            }
            // Labels are built from the returned batches, one model per batch, so the label count
            // follows the API result rather than the number of input records.
            var batches = await _api.SaveExpiryMaterailPrintRecord(records);
            // The organization is looked up only for its address; if the current org id is not in
            // the cache, org is null and the address falls back to an empty string.
            var org = DataCache.Instance.Organizations.FirstOrDefault(x => x.OrganizationId == ShopConfig.Instance.OrgId);
            // Null-conditional access leaves the operator name null when there is no current
            // context or user.
            var operatorName = ServiceContext.Current?.User?.DisplayName;
            LogUtil.Info($"保存效期打印记录：{records.Count} 种物料，生成 {batches.Count} 个批次");
            return batches.Select(b => new ExpiryLabelPrintModel
            {
                OrgName = ShopConfig.Instance.ShopName,
                OperatorName = operatorName,
                MaterialName = b.MaterialName,
                RuleName = b.RuleName,
                ShelfLife = FormatShelfLife(b.ExpiryTime, b.ExpiryTimeType),
                PrintTime = b.PrintTime.ToString(TimeFormat),
                ReminderTime = b.RemainingTime == default ? "" : b.RemainingTime.ToString(TimeFormat),
                ExpirationTime = b.ExpirationTime.ToString(TimeFormat),
                MaterialBarcode = b.PrintNo,
                MerchantAddress = org?.Address ?? "",
            }).ToList();
        }

        /// <summary>
        /// 在用的打印批次（效期看板）
        /// </summary>
        public async Task<List<ExpiryMaterialBatchPrintRecordResponse>> GetExpiryMaterailBatchPrintRecord(ExpiryMaterialBatchPrintRecordListParamModel param)
        {
            // A null filter is replaced by a fresh parameter model, so the API always receives an
            // object.
            return await _api.GetExpiryMaterailBatchPrintRecord(param ?? new ExpiryMaterialBatchPrintRecordListParamModel());
        }

        /// <summary>
        /// 批次作废（按数量）
        /// </summary>
        public async Task InvalidPrintRecord(List<ExpiryBatchOperationParamModel> items)
        {
            CheckBatchItems(items);
            await _api.InvalidPrintRecord(items);
        }

        /// <summary>
        /// 批次用完（按数量）
        /// </summary>
        public async Task UseupPrintRecord(List<ExpiryBatchOperationParamModel> items)
        {
            CheckBatchItems(items);
            await _api.UseupPrintRecord(items);
        }

        /// <summary>
        /// 效期打印明细（分页）
        /// </summary>
        public async Task<PageData<ExpiryMaterialPrintRecordResponse>> GetExpiryMaterailPrintRecord(ExpiryMaterialPrintRecordListParamModel param)
        {
            // A null API result becomes an empty page with a non-null Items list, so callers can
            // enumerate without checks.
            return await _api.GetExpiryMaterailPrintRecord(param) ?? new PageData<ExpiryMaterialPrintRecordResponse> { Items = new List<ExpiryMaterialPrintRecordResponse>() };
        }

        /// <summary>
        /// 效期打印汇总（分页）
        /// </summary>
        public async Task<PageData<ExpiryMaterialPrintRecordSummaryResponse>> GetExpiryMaterailPrintRecordSummary(ExpiryMaterialPrintRecordSummaryParamModel param)
        {
            return await _api.GetExpiryMaterailPrintRecordSummary(param) ?? new PageData<ExpiryMaterialPrintRecordSummaryResponse> { Items = new List<ExpiryMaterialPrintRecordSummaryResponse>() };
        }

        /// <summary>
        /// Shared guard for the void and used-up operations; any item with a non-positive batch id
        /// or quantity rejects the whole list, and the quantity message is used for both cases.
        /// </summary>
        private static void CheckBatchItems(List<ExpiryBatchOperationParamModel> items)
        {
            if (items == null || items.Count == 0)
            {
                throw new MessageException("请选择批次");
            }
            if (items.Any(x => x.BatchId <= 0 || x.Num <= 0))
            {
                throw new MessageException("数量必需大于0");
            }
        }

        /// <summary>
        /// 保质期文字，如 3天、12小时
        /// </summary>
        private static string FormatShelfLife(int expiryTime, int expiryTimeType)
        {
            // Enum.IsDefined guards the cast: 3 with a defined type code gives 3 followed by that
            // enum value's description, while an unknown code prints just 3.
            return Enum.IsDefined(typeof(ExpiryTimeType), expiryTimeType)
                ? $"{expiryTime}{((ExpiryTimeType)expiryTimeType).GetDescription()}"
                : expiryTime.ToString();
        }
    }
}
