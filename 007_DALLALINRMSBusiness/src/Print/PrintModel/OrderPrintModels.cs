/*
 * Defines print models for order tickets, pre-order menus, sold-out lists, dish code labels and
 * expiry labels. PrintOrderModel differs from the rest: it carries live business objects, an
 * OrderModel and an optional ConsumptionLogic, instead of preformatted text. The other models use
 * [Description]-labelled string fields plus lists that start empty. The dish label also has two
 * unlabelled fields for QR content and barcode digits.
 */
using System.ComponentModel;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;

namespace DALLALIN.RMS.BusinessLogicCommon
{
    /// <summary>
    /// 订单小票打印模型（整单或一张分单）
    /// </summary>
    public class PrintOrderModel : BasePrintModel
    {
        /// <summary>
        /// 消费单逻辑（可为空，只打印订单时不传）
        /// </summary>
        public ConsumptionLogic Logic { get; set; }

        /// <summary>
        /// 要打印的订单及其明细
        /// </summary>
        public OrderModel OrderModel { get; set; }
    }
}

namespace DALLALIN.RMS.BusinessLogicCommon.PrintModel
{
    /// <summary>
    /// 排菜单（预点菜单）打印模型
    /// </summary>
    public class PreOrderMenuPrintModel : BasePrintModel
    {
        /// <summary>
        /// The menu name and memo are kept apart from OrderMemo, so a pre-order menu can print both
        /// its own note and the whole-order note.
        /// </summary>
        [Description("排菜单名称")]
        public string PreOrderMenuName { get; set; }

        /// <summary>
        /// Price is a single string for the whole menu. It is not summed from OrderItems here, so
        /// it shows exactly what the filler assigns.
        /// </summary>
        [Description("金额")]
        public string Price { get; set; }

        [Description("排菜单备注")]
        public string PreOrderMenuMemo { get; set; }

        [Description("整单备注")]
        public string OrderMemo { get; set; }

        /// <summary>
        /// 菜品
        /// </summary>
        public List<OrderItemData> OrderItems { get; set; } = new List<OrderItemData>();
    }

    /// <summary>
    /// 菜品沽清单打印模型
    /// </summary>
    public class DishSaleoutPrintModel : BasePrintModel
    {
        /// <summary>
        /// 沽清菜品
        /// </summary>
        public List<DishSaleoutItemPrintModel> SaleoutDishItems { get; set; } = new List<DishSaleoutItemPrintModel>();
    }

    /// <summary>
    /// 沽清菜品行
    /// </summary>
    public class DishSaleoutItemPrintModel
    {
        [Description("菜品")]
        public string DishName { get; set; }

        /// <summary>
        /// The remaining sale count is text, so zero or any other value prints as assigned.
        /// </summary>
        [Description("剩余")]
        public string CycleSaleNum { get; set; }

        [Description("时间")]
        public string SaleoutTime { get; set; }
    }

    /// <summary>
    /// 菜品码标签打印模型
    /// </summary>
    public class DishCodeLabelPrintModel : BasePrintModel
    {
        [Description("品名")]
        public string DishName { get; set; }

        [Description("描述")]
        public string DishDescription { get; set; }

        [Description("价格")]
        public string DishPrice { get; set; }

        /// <summary>
        /// This barcode field is labelled, unlike the QR content and barcode digits below, which
        /// carry no [Description].
        /// </summary>
        [Description("条码")]
        public string DishBarcode { get; set; }

        /// <summary>
        /// 二维码内容
        /// </summary>
        public string DishQRcode { get; set; }

        /// <summary>
        /// 条码数字
        /// </summary>
        public string DishBarcodeNumber { get; set; }

        /// <summary>
        /// The production date and shelf life are independent strings. No expiry date is derived
        /// from them in this model.
        /// </summary>
        [Description("生产日期")]
        public string ProductionDate { get; set; }

        [Description("保质期")]
        public string ShelfLife { get; set; }

        [Description("产地")]
        public string ProducingArea { get; set; }

        [Description("配料")]
        public string IngredientDescription { get; set; }

        [Description("宣传语")]
        public string ProductPromotion { get; set; }

        [Description("制作人")]
        public string Producer { get; set; }

        [Description("地址")]
        public string MerchantAddress { get; set; }

        [Description("电话")]
        public string Phone { get; set; }

        [Description("打印时间")]
        public string PrintTime { get; set; }
    }

    /// <summary>
    /// 效期标签打印模型
    /// </summary>
    public class ExpiryLabelPrintModel : BasePrintModel
    {
        /// <summary>
        /// The material and rule names print as given. The rule is not resolved or checked here.
        /// </summary>
        [Description("物料")]
        public string MaterialName { get; set; }

        [Description("规则")]
        public string RuleName { get; set; }

        [Description("保质期")]
        public string ShelfLife { get; set; }

        [Description("打印时间")]
        public string PrintTime { get; set; }

        /// <summary>
        /// ReminderTime and ExpirationTime are supplied separately. Nothing here derives them from
        /// PrintTime and ShelfLife.
        /// </summary>
        [Description("提醒时间")]
        public string ReminderTime { get; set; }

        [Description("过期时间")]
        public string ExpirationTime { get; set; }

        /// <summary>
        /// The barcode content is text, so encoding it as an actual barcode is left to the printing
        /// side.
        /// </summary>
        [Description("条码")]
        public string MaterialBarcode { get; set; }

        [Description("地址")]
        public string MerchantAddress { get; set; }

        [Description("电话")]
        public string Phone { get; set; }
    }
}
