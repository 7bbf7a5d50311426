/*
 * Turns a sale-out row into its view model by passing the row straight to
 * DishSaleOutBusiness.ToVModel, so this mapper and that method always produce the same shape.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business.Mappers
{
    /// <summary>
    /// 售罄记录（pos_dish_sale_out）与售罄视图模型的转换
    /// </summary>
    public static class DishSaleOutMapper
    {
        /// <summary>
        /// 售罄记录转视图模型（沽清方式、周期时段、剩余数量等）
        /// </summary>
        public static SaleOutVModel MapToVModel(PosDishSaleOutInfo row)
        {
            return DishSaleOutBusiness.ToVModel(row);
        }
    }
}
