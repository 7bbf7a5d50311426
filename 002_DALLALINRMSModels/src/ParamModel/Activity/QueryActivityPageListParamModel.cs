using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
using DALLALIN.RMS.Models.ViewModels;
 
namespace DALLALIN.RMS.Models.ParamModel.Activity
{
    /// <summary>
    /// 查询有效活动集合参数
    /// </summary>
    public class QueryActivityPageListParamModel : BaseListParamModel
    {
        /// <summary>
        /// 会员卡类型ID
        /// </summary>
        public long CardTypeId { get; set; }
        /// <summary>
        /// 会员卡等级ID
        /// </summary>
        public long CardLevelId { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName { get; set; }
        /// <summary>
        /// 营销活动类型
        /// </summary>
        public MarketingActivityType ActivityType { get; set; }
    }
}
