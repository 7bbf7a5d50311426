namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen
{
    /// <summary>
    /// 电子菜单菜品列表元素属性
    /// </summary>
    public class EMenuDishListProps
    {
        /// <summary>已选菜品</summary>
        public List<EMenuDishItemInfo> SelectedDishes { get; set; } = new List<EMenuDishItemInfo>();
        /// <summary>列顺序（name、priceSpec、spicy、score）</summary>
        public List<string> ColumnOrder { get; set; } = new List<string>();
        /// <summary>分栏数</summary>
        public int Columns { get; set; } = 1;
        /// <summary>行高（像素）</summary>
        public int RowHeight { get; set; } = 60;
        /// <summary>排序方式（如 dishSerial）</summary>
        public string SortBy { get; set; }
        /// <summary>显示名称</summary>
        public bool ShowName { get; set; }
        /// <summary>显示价格</summary>
        public bool ShowPrice { get; set; }
        /// <summary>显示规格</summary>
        public bool ShowSpec { get; set; }
        /// <summary>显示辣度</summary>
        public bool ShowSpicyLevel { get; set; }
        /// <summary>显示推荐度</summary>
        public bool ShowRecommendScore { get; set; }
        /// <summary>名称颜色</summary>
        public string NameColor { get; set; }
        /// <summary>名称字号</summary>
        public int NameFontSize { get; set; } = 14;
        /// <summary>名称列宽（百分比）</summary>
        public int NameColumnPercent { get; set; } = 30;
        /// <summary>价格颜色</summary>
        public string PriceColor { get; set; }
        /// <summary>价格字号</summary>
        public int PriceFontSize { get; set; } = 14;
        /// <summary>价格规格列宽（百分比）</summary>
        public int PriceSpecColumnPercent { get; set; }
        /// <summary>辣度颜色</summary>
        public string SpicyColor { get; set; }
        /// <summary>辣度字号</summary>
        public int SpicyFontSize { get; set; } = 14;
        /// <summary>辣度列宽（百分比）</summary>
        public int SpicyColumnPercent { get; set; }
        /// <summary>推荐度颜色</summary>
        public string ScoreColor { get; set; }
        /// <summary>推荐度字号</summary>
        public int ScoreFontSize { get; set; } = 14;
        /// <summary>推荐度列宽（百分比）</summary>
        public int ScoreColumnPercent { get; set; }
    }
}
