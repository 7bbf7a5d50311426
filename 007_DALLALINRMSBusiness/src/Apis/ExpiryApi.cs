/*
 * Wraps the cloud expiry-management endpoints: materials with their expiry rules, saving label
 * print records (which creates batches), listing batches in use, voiding or using up batches, and
 * paged print reports. Every call posts to Area plus the endpoint name through PostAsync. Calls
 * that return a List turn a null result into an empty list, so callers can enumerate without a
 * null check. The PageData reports and bool operations return the raw result. Batches returned by
 * SaveExpiryMaterailPrintRecord are the same response type as the in-use list, so both can be
 * shown by the same view.
 */
using DALLALIN.RMS.Models.ParamModel.Expiry;
using DALLALIN.RMS.Models.ResponseModel.Expiry;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 效期管理接口（云端）：物料与效期规则、效期标签打印记录、批次作废/用完、报表
    /// </summary>
    public partial class ExpiryApi : BaseApi
    {
        /// <summary>
        /// Route prefix for every call here, for example expiry/GetExpiryMaterailList.
        /// </summary>
        private const string Area = "expiry";

        /// <summary>
        /// 门店物料（含效期规则）
        /// </summary>
        public async Task<List<ExpiryMaterialResponse>> GetExpiryMaterailList()
        {
            // Passes null as the body because the endpoint takes no parameters; a null result
            // becomes an empty list.
            return await PostAsync<List<ExpiryMaterialResponse>>($"{Area}/GetExpiryMaterailList", null) ?? new List<ExpiryMaterialResponse>();
        }

        /// <summary>
        /// 保存效期标签打印记录（每条生成一个批次），返回生成的批次
        /// </summary>
        public async Task<List<ExpiryMaterialBatchPrintRecordResponse>> SaveExpiryMaterailPrintRecord(List<ExpiryMaterailPrintRecordSaveParamModel> records)
        {
            // The records are nested under a field named records rather than sent as a bare array.
            // A null result becomes an empty list, so an empty return does not by itself show
            // whether the save failed.
            return await PostAsync<List<ExpiryMaterialBatchPrintRecordResponse>>($"{Area}/SaveExpiryMaterailPrintRecord", new { records }) ?? new List<ExpiryMaterialBatchPrintRecordResponse>();
        }

        /// <summary>
        /// 在用批次（效期看板）
        /// </summary>
        public async Task<List<ExpiryMaterialBatchPrintRecordResponse>> GetExpiryMaterailBatchPrintRecord(ExpiryMaterialBatchPrintRecordListParamModel param)
        {
            // An empty list here can mean either no batches in use or a null response.
            return await PostAsync<List<ExpiryMaterialBatchPrintRecordResponse>>($"{Area}/GetExpiryMaterailBatchPrintRecord", param) ?? new List<ExpiryMaterialBatchPrintRecordResponse>();
        }

        /// <summary>
        /// 批次作废
        /// </summary>
        public async Task<bool> InvalidPrintRecord(List<ExpiryBatchOperationParamModel> items)
        {
            // Items are nested under a field named items; UseupPrintRecord uses the same shape and
            // parameter type.
            return await PostAsync<bool>($"{Area}/InvalidPrintRecord", new { items });
        }

        /// <summary>
        /// 批次用完
        /// </summary>
        public async Task<bool> UseupPrintRecord(List<ExpiryBatchOperationParamModel> items)
        {
            return await PostAsync<bool>($"{Area}/UseupPrintRecord", new { items });
        }

        /// <summary>
        /// 效期打印明细（分页）
        /// </summary>
        public async Task<PageData<ExpiryMaterialPrintRecordResponse>> GetExpiryMaterailPrintRecord(ExpiryMaterialPrintRecordListParamModel param)
        {
            // No null fallback on paged results, so callers must check before reading the page
            // contents.
            return await PostAsync<PageData<ExpiryMaterialPrintRecordResponse>>($"{Area}/GetExpiryMaterailPrintRecord", param);
        }

        /// <summary>
        /// 效期打印汇总（按物料与规则，分页）
        /// </summary>
        public async Task<PageData<ExpiryMaterialPrintRecordSummaryResponse>> GetExpiryMaterailPrintRecordSummary(ExpiryMaterialPrintRecordSummaryParamModel param)
        {
            return await PostAsync<PageData<ExpiryMaterialPrintRecordSummaryResponse>>($"{Area}/GetExpiryMaterailPrintRecordSummary", param);
        }
    }
}
