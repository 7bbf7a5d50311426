namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen
{
    /// <summary>
    /// 副屏点单时配置（OrderingConfig 的 json）
    /// </summary>
    public class SecondScreenOrderingConfig
    {
        /// <summary>显示菜品重量</summary>
        public bool IsShowWeight { get; set; }
        /// <summary>显示菜品价格</summary>
        public bool IsShowDishPrice { get; set; }
        /// <summary>显示会员登录引导</summary>
        public bool IsShowLoginGuide { get; set; }
        /// <summary>显示储值优惠</summary>
        public bool IsShowStoredDiscount { get; set; }
        /// <summary>结账时显示余额</summary>
        public bool IsShowBalanceAtCheckout { get; set; }
        /// <summary>显示会员姓名与等级</summary>
        public bool IsShowNameLevel { get; set; }
        /// <summary>显示会员资产</summary>
        public bool IsShowAssets { get; set; }
        /// <summary>点单时的轮播图配置</summary>
        public SecondScreenCarouselImageConfig ImageConfig { get; set; }
    }
}
