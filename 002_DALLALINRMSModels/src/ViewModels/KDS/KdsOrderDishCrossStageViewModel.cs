using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.CrossDish;

namespace DALLALIN.RMS.Models.ViewModels.KDS
{
    /// <summary>
    /// KDS订单菜品跨档阶段
    /// </summary>
    public class KdsOrderDishCrossStageViewModel
    {
        /// <summary>
        /// 订单菜品ID
        /// </summary>
        public long OrderDishId { get; set; }
        /// <summary>
        /// 跨档状态
        /// </summary>
        public CrossDishFlowStatus CrossStage { get; set; }

        /// <summary>
        /// 关联一步或多步工站跨档设置
        /// <para>
        /// <see cref="PosOrderDishInfo.CrossMode"/>
        /// </para>
        /// </summary>
        public int CrossMode { get; set; }
    }
}
