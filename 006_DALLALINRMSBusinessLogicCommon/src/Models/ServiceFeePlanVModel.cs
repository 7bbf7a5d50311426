using System.Collections.Generic;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 服务费方案（发布的方案与明细）
    /// </summary>
    public class ServiceFeePlanVModel
    {
        /// <summary>方案</summary>
        public BmServiceFeePlanPublishedInfo ServiceFeePlan { get; set; }
        /// <summary>方案明细</summary>
        public List<BmServiceFeePlanDetailPublishedInfo> Details { get; set; } = new List<BmServiceFeePlanDetailPublishedInfo>();
        /// <summary>方案ID</summary>
        public long PlanId => ServiceFeePlan?.PlanId ?? 0;
    }
}
