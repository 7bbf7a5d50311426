namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig
{
    /// <summary>
    /// 桌台卡片自定义配色（门店系统配置 TableBackgroupCardCustomColor 节）
    /// </summary>
    public class TableBackgroupCardCustomColorVModel
    {
        /// <summary>配色方式 0默认配色 1自定义配色</summary>
        public int CardColorType { get; set; }
        /// <summary>空闲</summary>
        public string Free { get; set; }
        /// <summary>未点菜</summary>
        public string NotOrder { get; set; }
        /// <summary>已下单</summary>
        public string OrderPlace { get; set; }
        /// <summary>已预结</summary>
        public string PrePaid { get; set; }
        /// <summary>待清台</summary>
        public string ClearTable { get; set; }
        /// <summary>使用默认壁纸</summary>
        public bool IsUseDefaultWallpaper { get; set; }
        /// <summary>壁纸图片地址</summary>
        public string Wallpaper { get; set; }
    }
}
