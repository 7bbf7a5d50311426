namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// 更改快餐订单前台取餐码
    /// <para>快餐/外卖外带/自提 订单更改餐号专用</para>
    /// </summary>
    public class ChangeSnackTakeNoRequest
    {
        /// <summary>
        /// 由后台控制分配的品牌取餐码
        /// <para>关联<see cref="PosBrandInfo.ID"/></para>
        /// </summary>
        public string BrandNo { get; set; }
        /// <summary>
        /// 品牌ID类型
        /// </summary>
        public int BrandNoType { get; set; }
    }

    /// <summary>
    /// 更改快餐订单台桌号
    /// <para>快餐/外卖外带/自提 订单更改取餐台号专用</para>
    /// </summary>
    public class ChangeSnackTableRequest
    {
        /// <summary>
        /// 台桌ID
        /// <para>关联<see cref="PosDiningTableInfo.ID"/></para>
        /// </summary>
        public long DiningTableId { get; set; }
        /// <summary>
        /// 餐桌名称
        /// </summary>
        public string TableName { get; set; }
        /// <summary>
        /// 区域Id
        /// </summary>
        public long FloorId { get; set; }
    }

    /// <summary>
    /// 设置快餐订单是否堂食还是外带/自提
    /// </summary>
    public class SnackSetOrderTakeOutRequest
    {
        /// <summary>
        /// 是否外带/自提
        /// </summary>
        public bool IsTakeOut { get; set; }
    }

}
