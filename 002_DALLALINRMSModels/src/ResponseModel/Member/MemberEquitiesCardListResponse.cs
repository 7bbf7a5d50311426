using System;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// Response item for a member's equities card. GearPositionId is 0 when level management is
    /// off, so a zero value means no level rather than a missing record.
    /// </summary>
    public class MemberEquitiesCardListResponse
    {
        /// <summary>
        /// 权益卡Id
        /// </summary>
        public long EquitiesCardId { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string EquitiesName { get; set; }

        /// <summary>
        /// 会员等级Id 等级(只有开启等级管理, 才需要有等级;默认没有等级, 此处是0)
        /// </summary>
        public long GearPositionId { get; set; }
        /// <summary>
        /// 等级名称
        /// </summary>
        public string GearPositionName { get; set; }
        /// <summary>
        /// 绑定会员卡号
        /// </summary>
        public string CardNumber { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime BeginDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate { get; set; }
        /// <summary>
        /// 权益卡封面
        /// </summary>
        public string CoverImg { get; set; }
        /// <summary>
        /// 是否线上续费
        /// </summary>
        public Boolean IsOnlineRenew { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
