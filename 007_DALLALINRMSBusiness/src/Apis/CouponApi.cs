/*
 * Reads coupon data from the cloud coupon area: sellable packages, templates, one coupon by number
 * and a member's usable coupons. Coupons are deserialized as BaseCouponVModel through the shared
 * settings, which include BaseCouponVModelJsonConverter. The list calls other than QueryCouponList
 * substitute an empty list for missing data. QueryByNo checks its input locally before any
 * request.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.Coupon;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 优惠券接口（云端）：券模板、券包、会员券
    /// </summary>
    public class CouponApi : BaseApi
    {
        private const string Area = "coupon";

        /// <summary>
        /// 可售卖的券包
        /// </summary>
        public async Task<List<CouponPackageResponse>> GetAllCouponPackage()
        {
            // A null parameter is posted as {}, which is signed like any other body.
            return await PostAsync<List<CouponPackageResponse>>($"{Area}/GetAllCouponPackage", null) ?? new List<CouponPackageResponse>();
        }

        /// <summary>
        /// 券模板（可按名称、券类型筛选；couponType 为 0 时不筛选）
        /// </summary>
        public async Task<List<CouponTemplateResponse>> GetCouponTemplate(string name = null, int couponType = 0)
        {
            // A null name is left out of the body by the shared settings, while a couponType of 0
            // is still sent.
            return await PostAsync<List<CouponTemplateResponse>>($"{Area}/GetCouponTemplate", new { name, couponType }) ?? new List<CouponTemplateResponse>();
        }

        /// <summary>
        /// 券包内的券模板
        /// </summary>
        public async Task<List<CouponTemplateResponse>> GetCouponTemplateByPackageId(long packageId)
        {
            // Sent as {packageId}, and an empty list is returned when the cloud sends no data.
            return await PostAsync<List<CouponTemplateResponse>>($"{Area}/GetCouponTemplateByPackageId", new { packageId }) ?? new List<CouponTemplateResponse>();
        }

        /// <summary>
        /// 根据券码查询券；不存在时返回 null
        /// </summary>
        public async Task<BaseCouponVModel> QueryByNo(string couponNo)
        {
            // Blank input throws before any network call, and the number is trimmed, so leading
            // and trailing spaces never reach the cloud.
            if (couponNo.IsNullOrWhiteSpace()) throw new MessageException("请输入券码");
            return await PostAsync<BaseCouponVModel>($"{Area}/QueryByNo", new { couponNo = couponNo.Trim() });
        }

        /// <summary>
        /// 会员当前可用的券
        /// </summary>
        /// <param name="memberId">会员Id</param>
        /// <param name="usedCouponIds">本单已使用的券Id（云端一并返回，便于回显）</param>
        /// <param name="bSwitchMemberInfo">是否为切换/登录会员时的查询</param>
        public async Task<List<BaseCouponVModel>> QueryCouponList(long memberId, List<long> usedCouponIds = null, bool bSwitchMemberInfo = false)
        {
            // There is no empty-list fallback, so missing data returns null. A null usedCouponIds
            // is sent as [], because a null member would otherwise be dropped from the body.
            return await PostAsync<List<BaseCouponVModel>>($"{Area}/QueryCouponList", new
            {
                memberId,
                usedCouponIds = usedCouponIds ?? new List<long>(),
                bSwitchMemberInfo
            });
        }
    }
}
