using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Print;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// 设置新成员就餐标记请求
    /// </summary>
    public class MPosSetHasMemberCheckedRequest
    {
        /// <summary>
        /// 消费ID
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 订单上下文类型
        /// <para>0门店 1零售</para>
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// 保存预点菜单请求
    /// </summary>
    public class SavePreOrderMenuRequest
    {
        /// <summary>
        /// 预点菜单数据
        /// </summary>
        public PosPreorderMenuInfo MenuData { get; set; }
    }

    /// <summary>
    /// 打印预点菜单请求
    /// </summary>
    public class PrintPreOrderMenuRequest
    {
        /// <summary>
        /// 预点菜单ID
        /// </summary>
        public long PreOrderMenuId { get; set; }
    }

    /// <summary>
    /// 打印厨房单据请求
    /// </summary>
    public class PrintOrderRecordRequest
    {
        /// <summary>
        /// 订单ID集合
        /// </summary>
        public List<long> OrderIds { get; set; } = new List<long>();
    }

    /// <summary>
    /// 打印厨房单据结果
    /// </summary>
    public class PrintOrderRecordResult
    {
        /// <summary>
        /// 打印订单记录列表
        /// </summary>
        public List<PrintOrderRecordViewModel> List { get; set; } = new List<PrintOrderRecordViewModel>();
    }

    /// <summary>
    /// 补打印请求
    /// </summary>
    public class RepairPrintRecordRequest
    {
        /// <summary>
        /// 打印记录ID
        /// </summary>
        public long PrintOrderRecordId { get; set; }
    }

    /// <summary>
    /// 补打印结果
    /// </summary>
    public class RepairPrintRecordResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; set; }
    }

    /// <summary>
    /// 打印小票图片请求（根据打印内容和打印机参数生成图片）
    /// </summary>
    public class PrintRecordImageRequest
    {
        /// <summary>
        /// 打印内容（GLCODE格式）
        /// </summary>
        public string PrintContent { get; set; }
        /// <summary>
        /// 打印机ID
        /// </summary>
        public long PrinterId { get; set; }
        /// <summary>
        /// 打印小票类型
        /// <para>参考<see cref="PosPrintOrderRecordPrintTicketTypeInfo.PrintTicketType"/></para>.
        /// </summary>
        public int PrintTicketType { get; set; }
    }

    /// <summary>
    /// 打印小票图片请求结果（返回Base64格式图片）
    /// </summary>
    public class PrintRecordImageResult
    {
        /// <summary>
        /// 图片Base64编码（用于Web端显示）
        /// </summary>
        public string ImageBase64 { get; set; }
    }

    /// <summary>
    /// 根据单据类型补打印请求
    /// </summary>
    public class RepairPrintByTicketTypeRequest
    {
        /// <summary>
        /// 消费ID
        /// </summary>
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 打印小票类型
        /// <para>参考<see cref="PosPrintOrderRecordPrintTicketTypeInfo.PrintTicketType"/></para>.
        /// </summary>
        public int TicketType { get; set; }
    }

    /// <summary>
    /// 根据单据类型补打印结果
    /// </summary>
    public class RepairPrintByTicketTypeResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; set; }
    }

    /// <summary>
    /// 打印预结单请求
    /// </summary>
    public class PrintPreSettleBillRequest
    {
        /// <summary>
        /// 消费ID
        /// </summary>
        public long ConsumptionId { get; set; }
    }

    /// <summary>
    /// 打印餐桌账单请求
    /// <para>打印餐桌对账单</para>
    /// </summary>
    public class PrintTableBillRequest
    {
        /// <summary>
        /// 消费ID
        /// </summary>
        public long ConsumptionId { get; set; }
    }

    /// <summary>
    /// 恢复快餐订单到购物车的请求
    /// </summary>
    public class RestoreSnackOrderToCartRequest
    {
        /// <summary>
        /// 消费Id
        /// </summary>
        public long ConsumptionId { get; set; }
    }

    /// <summary>
    /// 恢复快餐订单到购物车的响应
    /// </summary>
    public class RestoreSnackOrderToCartResponse
    {
        /// <summary>
        /// 是否成功恢复
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 冲突类型
        /// <para>0-无冲突</para>
        /// <para>1-订单类型不匹配（外卖/非外卖）</para>
        /// <para>2-用餐类型不匹配（堂食/外带/自提）</para>
        /// <para>3-普通订单中包含组合商品</para>
        /// <para>4-订单非当日</para>
        /// </summary>
        public int ConflictType { get; set; }
    }
}
