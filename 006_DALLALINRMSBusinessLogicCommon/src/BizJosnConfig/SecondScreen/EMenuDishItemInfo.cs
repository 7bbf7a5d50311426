namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen
{
    /// <summary>
    /// 电子菜单菜品列表中的一个菜品（选菜时的快照及辣度、推荐度）
    /// </summary>
    public class EMenuDishItemInfo
    {
        /// <summary>菜品Id</summary>
        public long DishId { get; set; }
        /// <summary>规格Id</summary>
        public long SpecId { get; set; }
        /// <summary>菜品名称</summary>
        public string DishName { get; set; }
        /// <summary>菜品编号</summary>
        public string DishSerial { get; set; }
        /// <summary>菜品图片</summary>
        public string ImageUrl { get; set; }
        /// <summary>菜品类别名称</summary>
        public string DishTypeName { get; set; }
        /// <summary>辣度（0 不显示）</summary>
        public int SpicyLevel { get; set; }
        /// <summary>推荐度（0 不显示）</summary>
        public int RecommendScore { get; set; }
        /// <summary>规格名称</summary>
        public string SpecName { get; set; }
        /// <summary>价格（规格原价）</summary>
        public decimal Price { get; set; }
    }
}
