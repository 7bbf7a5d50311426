using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Models.ViewModels;
 
namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 查询优惠券包购买记录参数
    /// </summary>
    public class QueryCouponPackageBuyPageListParamModel : BaseListParamModel
    {
        /// <summary>
        /// 当前状态
        /// </summary>
        public MemberOrderStatus OrderStatus { get; set; } 
        /// <summary>
        /// 单据来源
        /// </summary>
        public TerminalType SourceType { get; set; }
        /// <summary>
        /// 单号
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 卡面号
        /// </summary>
        public string CardFaceNumber { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string MemberName { get; set; }
        /// <summary>
        /// 优惠劵包名称
        /// </summary>
        public string PackageName { get; set; }
        /// <summary>
        /// 阅览权限过滤=会员卡
        /// </summary>
        public long CardId { get; set; }
        /// <summary>
        /// 阅览权限过滤=会员
        /// </summary>
        public long MemberId { get; set; }
        /// <summary>
        /// 开单开始时间
        /// </summary>
        public DateTime? BeginTime { get; set; }
        /// <summary>
        /// 开单结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// 收款班次（0 为不限）
        /// </summary>
        public long HandoverId { get; set; }
    }
}
