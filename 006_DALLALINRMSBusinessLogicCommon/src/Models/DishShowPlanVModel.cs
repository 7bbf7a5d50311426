using System.Collections.Generic;

namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 菜品展示方案
    /// </summary>
    public class DishShowPlanVModel
    {
        /// <summary>方案ID</summary>
        public long PlanId { get; set; }
        /// <summary>方案名称</summary>
        public string PlanName { get; set; }
        /// <summary>展示分类</summary>
        public List<DishShowTypeVModel> ShowTypes { get; set; } = new List<DishShowTypeVModel>();
    }
}
