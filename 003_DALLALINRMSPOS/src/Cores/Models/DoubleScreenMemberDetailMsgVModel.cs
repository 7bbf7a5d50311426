using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ResponseModel.Member;
using System.Collections.Generic;

namespace DALLALIN.RMS.POS.Cores.Models
{
    /// <summary>
    /// 双屏辅助屏，会员查询结果信息实体类
    /// </summary>
    public class DoubleScreenMemberDetailMsgVModel
    {
        /// <summary>
        /// 会员卡信息
        /// </summary>
        public CardDetailVModel CardInfo { get; set; }

        /// <summary>
        /// 会员优惠券列表
        /// </summary>
        public List<MemberCouponListResponse> Coupons { get; set; }

        /// <summary>
        /// 行为类型：1代表查询，2代表清除
        /// </summary>
        public int ActionType { get; set; }
    }
}
