namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// SaleType defaults to 1, count mode. ReturnDishType picks returns of a whole order or of
    /// single dishes. The list filters have no initializer and are null when not sent.
    /// </summary>
    public class ReturnDishStatisticsParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 业务统计方式 1-门店 2-收银机
        /// </summary>
        public int BusinessStatisticsType { get; set; }

        /// <summary>
        /// 统计方式 1-按数量 2-按金额
        /// </summary>
        public int SaleType { get; set; } = 1;

        /// <summary>
        /// 退菜类型 1-整单退菜 2-按菜退
        /// </summary>
        public List<int> ReturnDishType { get; set; }

        /// <summary>
        /// 菜品Ids
        /// </summary>
        public List<long> DishIds { get; set; }
        /// <summary>
        /// 菜品分类Ids
        /// </summary>
        public List<long> DishTypeIds { get; set; }
        /// <summary>
        /// 订单类型 1-堂食 2-外卖 3-自提 4-预约送达 5-按零售 6-微营销
        /// </summary>
        public List<int> OrderSourceTypes { get; set; }
        /// <summary>
        /// 订单类型 1-堂食 2-外卖 3-自提 4-预约送达 5-按零售 6-微营销
        /// </summary>
        public List<int> OrderTypes { get; set; }
        /// <summary>
        /// 划单部门Ids
        /// </summary>
        public List<long> DepartmentIds { get; set; }
        /// <summary>
        /// 餐台Ids
        /// </summary>
        public List<long> TableIds { get; set; }
    }
}
