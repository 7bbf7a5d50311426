using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Models.ViewModels;
 
namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 临时物理卡挂失状态保存参数
    /// </summary>
    public class PhysicalCardLostStatusParam
    {
        /// <summary>
        /// 实体卡id
        /// </summary>
        public long CardId { get; set; }
        /// <summary>
        /// 实体卡状态
        /// </summary>
        public MemCardStatus CardStatus { get; set; }
    }
}
