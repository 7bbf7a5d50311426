using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Models.ViewModels;
 
namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 会员卡搜索分页参数
    /// </summary>
    public class SearchMemberCardPageParam : BaseListParamModel
    {
        /// <summary>
        /// 搜索关键字，会员卡卡号/卡面号/会员姓名/手机号码
        /// </summary>
        public string SearchKeyWord { get; set; }
        /// <summary>
        /// 所有状态卡
        /// </summary>
        public bool AllCardStatus { get; set; }
        /// <summary>
        /// 会员卡状态
        /// </summary>
        public List<MemCardStatus> CardStatus { get; set; }
        /// <summary>
        /// 卡种类
        /// </summary>
        public List<long> CardTypeIds { get; set; }
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public List<long> CardIds { get; set; }
    }
}
