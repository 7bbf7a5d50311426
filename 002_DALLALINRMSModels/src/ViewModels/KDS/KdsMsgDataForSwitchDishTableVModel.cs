namespace DALLALIN.RMS.Models.ViewModels.KDS
{
    /// <summary>
    /// KDS payload for moving a dish line to another table; changeNum is the moved quantity,
    /// separate from dishNum.
    /// </summary>
    public class KdsMsgDataForSwitchDishTableVModel
    {
        #region 目标台号菜数据属性

        /// <summary>
        /// 原台桌号
        /// <para>例如3</para>
        /// </summary>
        public string fromTableName { set; get; }
        /// <summary>
        /// 原账单ID
        /// </summary>
        public long fromOrderId { set; get; }
        /// <summary>
        /// 菜品名称
        /// <para>不带规格名，如"香辣牛蛙2份"跨档菜品ID</para>
        /// </summary>
        public string dishName { set; get; }
        /// <summary>
        /// 转移菜数量
        /// </summary>
        public decimal changeNum { get; set; }
        /// <summary>
        /// 菜品规格名称数量
        /// </summary>
        public decimal dishNum { get; set; }
        /// <summary>
        /// 菜品ID
        /// </summary>
        public long orderDishId { get; set; }
        #endregion
    }
}
