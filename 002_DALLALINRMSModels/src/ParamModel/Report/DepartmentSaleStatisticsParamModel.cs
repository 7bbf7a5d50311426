namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// SaleType defaults to 1, the department mode. Whether DepartmentIds, DishTypeIds or DishIds
    /// is used follows SaleType. None of the id lists has an initializer, so any list the caller
    /// leaves out stays null.
    /// </summary>
    public class DepartmentSaleStatisticsParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 统计方式 1-可选择部门2-可选菜品分类3-可选菜品
        /// </summary>
        public int SaleType { get; set; } = 1;
        /// <summary>
        /// 划单部门Ids
        /// </summary>
        public List<long> DepartmentIds { get; set; }
        /// <summary>
        /// 菜品分类Ids
        /// </summary>
        public List<long> DishTypeIds { get; set; }
        /// <summary>
        /// 菜品Ids
        /// </summary>
        public List<long> DishIds { get; set; }
        /// <summary>
        /// 订单来源 1-堂食 2-外卖 3-自提 4-预约送达 5-按零售 6-微营销
        /// </summary>
        public List<int> OrderSourceTypes { get; set; }
        /// <summary>
        /// 订单类型 1-堂食 2-外卖 3-自提 4-预约送达 5-按零售 6-微营销
        /// </summary>
        public List<int> OrderTypes { get; set; }
    }

    /// <summary>
    /// Its list filters are null unless the caller sends them. TableIds uses 999 for orders without
    /// a table. OrderSourceTypes and OrderTypes share the same documented code list.
    /// </summary>
    public class DishComprehensiveStatisticsParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 业务统计方式 1-门店 2-收银机
        /// </summary>
        public int BusinessStatisticsType { get; set; }
        /// <summary>
        /// 统计类别 1-销售方式 2-菜品分类 3-市别
        /// </summary>
        public int StatisticsType { get; set; }
        /// <summary>
        /// 同菜合并统计数据 0-否 1-是
        /// </summary>
        public int GroupBySameDishName { get; set; }
        /// <summary>
        /// 统计方式 1-菜品 2-菜品分类 3-饿了么菜品分类 4-美团菜品分类 5-小料/做法 6-小料分组 7-规格 8-餐位
        /// </summary>
        public int SaleType { get; set; }
        /// <summary>
        /// 菜品Ids
        /// </summary>
        public List<long> DishIds { get; set; }
        /// <summary>
        /// 菜品分类Ids
        /// </summary>
        public List<long> DishTypeIds { get; set; }
        /// <summary>
        /// 大类Ids
        /// </summary>
        public List<long> BigDishTypeIds { get; set; }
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
        /// 餐台id 999-无台桌
        /// </summary>
        public List<long> TableIds { get; set; }
    }
}
