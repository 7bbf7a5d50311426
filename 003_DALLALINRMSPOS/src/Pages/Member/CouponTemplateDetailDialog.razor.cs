/*
 * Code-behind for a dialog that shows one coupon template's details. On initialization it resolves
 * a template record from DataCache, either by record ID or as the newest record of a template ID.
 * It then collects that record's dish mappings and copies both into CouponTemplateInfo, all inside
 * InvokeInLoadingWithLoadingTimer with a loading message.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Enums;
using DALLALIN.RMS.Enums.Coupon;

namespace DALLALIN.RMS.POS.Pages.Member
{
    /// <summary>
    /// CouponTemplateDetailDialog
    /// </summary>
    public partial class CouponTemplateDetailDialog
    {
        /// <summary>
        /// 优惠券模板ID（预加载最新的记录）
        /// </summary>
        [Parameter]
        public long CouponTemplateId { get; set; }

        /// <summary>
        /// 优惠券模板记录ID
        /// </summary>
        [Parameter]
        public long CouponTemplateRecordId { get; set; }

        /// <summary>
        /// 优惠券详情
        /// </summary>
        CouponTemplateResponse CouponTemplateInfo { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var templateRecords = DataCache.Instance.CouponTemplateRecord;
                var record = default(Models.Entitys.MemCouponTemplateRecordInfo);
                // A record ID above zero takes precedence over the template ID. If both are zero,
                // or no match is found, record stays null and CouponTemplateInfo is left unset.
                if (CouponTemplateRecordId > 0)
                {
                    record = templateRecords.FirstOrDefault(m => m.CouponTemplateRecordId == CouponTemplateRecordId);
                }
                else if (CouponTemplateId > 0)
                {
                    // Picks the highest record ID for the template; for example, with records 10
                    // and 12 for template 5, record 12 is chosen.
                    record = templateRecords.OrderByDescending(m => m.CouponTemplateRecordId).FirstOrDefault(m => m.CouponTemplateId == CouponTemplateId);
                    // Writes the resolved ID back, or 0 when none matched, so the dish-map lookup
                    // below uses the same record.
                    CouponTemplateRecordId = record?.CouponTemplateRecordId ?? 0;
                }
                // Runs even when record is null; the maps are only used if a record was found.
                var dishMaps = DataCache.GetCouponDishMapsByTemplateRecordIds(CouponTemplateRecordId);//所有条件，菜品、出品、菜品分类数据
                if (record != null)
                {
                    // The dish maps are split by Type into four lists. For the dish-type lists,
                    // ItemId is still stored in DishId.
                    CouponTemplateInfo = new CouponTemplateResponse
                    {
                        AdvancedConfig = record.AdvancedConfig,
                        CouponTemplateId = record.CouponTemplateId,
                        CouponTemplateName = record.CouponTemplateName,
                        CouponTemplateSerial = record.CouponTemplateSerial,
                        CouponType = (CouponType)record.CouponType,
                        OtherConfig = record.OtherConfig,
                        PreferentialConfig = record.PreferentialConfig,
                        ScopeConfig = record.ScopeConfig,
                        TimeConfig = record.TimeConfig,
                        DishList = dishMaps.FindAll(x => x.Type == DishDataType.SingleDish)?.Select(m => new CouponDishMapResponse { DishId = m.ItemId, SpecId = m.SpecId })?.ToList() ?? new List<CouponDishMapResponse>(),
                        ExcludeDishList = dishMaps.FindAll(x => x.Type == DishDataType.ExcludeDish)?.Select(m => new CouponDishMapResponse { DishId = m.ItemId, SpecId = m.SpecId })?.ToList() ?? new List<CouponDishMapResponse>(),
                        DishTypeList = dishMaps.FindAll(x => x.Type == DishDataType.SingleDishType)?.Select(m => new CouponDishMapResponse { DishId = m.ItemId, SpecId = m.SpecId })?.ToList() ?? new List<CouponDishMapResponse>(),
                        ExcludeDishTypeList = dishMaps.FindAll(x => x.Type == DishDataType.ExcludeDishType)?.Select(m => new CouponDishMapResponse { DishId = m.ItemId, SpecId = m.SpecId })?.ToList() ?? new List<CouponDishMapResponse>(),
                    };
                }
                await Task.CompletedTask;
                // Returns true whether or not a record was found.
                return true;
            }, loadingMsg: "加载中，请稍候..."); ;

            // The base initialization runs only after the loading work has completed.
            await base.OnInitializedAsync();
        }

    }
}
