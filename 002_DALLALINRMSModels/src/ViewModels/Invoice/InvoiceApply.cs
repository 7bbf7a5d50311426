using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.Invoice;
using System;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.Invoice;

/// <summary>
/// 开票申请请求
/// </summary>
public class ApplyInvoiceRequestVModel
{
    /// <summary>
    /// 订单类型
    /// </summary>
    public InvoiceOrderType OrderType { get; set; }

    /// <summary>
    /// Id of the order being invoiced, of the kind given by OrderType.
    /// </summary>
    public long OrderId { get; set; }

    /// <summary>
    /// Serial of the order being invoiced.
    /// </summary>
    public string OrderSerial { get; set; }

    /// <summary>
    /// Member card tied to the order.
    /// </summary>
    public long CardId { get; set; }

    /// <summary>
    /// 开票金额(订单类型为游客的依然保持最大开具金额不变)
    /// </summary>
    public decimal WithOutCradInvoiceAmount { get; set; }

    /// <summary>
    /// 订单原始金额
    /// </summary>
    public decimal OrderAmount { get; set; }

    /// <summary>
    /// Kind of invoice requested.
    /// </summary>
    public InvoiceType InvoiceType { get; set; }

    /// <summary>
    /// 开票金额
    /// </summary>
    public decimal InvoiceAmount { get; set; }

    /// <summary>
    /// Staff member issuing the invoice.
    /// </summary>
    public long StaffId { get; set; }
}

/// <summary>
/// Invoice application result; InvoiceRecrods defaults to an empty list rather than null, so
/// callers should check ErrMsg to tell success from failure.
/// </summary>
public class ApplyInvoiceResultVModel
{
    /// <summary>
    /// 发票开票资讯，当开票成功时候不为null
    /// </summary>
    public List<InvoiceRecord> InvoiceRecrods { get; set; } = new();

    /// <summary>
    /// 错误文本，当开票成功的时候为null
    /// </summary>
    public string ErrMsg { get; set; }

    /// <summary>
    /// 发票开票资讯
    /// </summary>
    public class InvoiceRecord
    {
        /// <summary>
        /// 开票记录表Id
        /// </summary>
        public long InvoiceRecordId { get; set; }

        /// <summary>
        /// 发票二维码
        /// </summary>
        public string QrCode { get; set; }

        /// <summary>
        /// 发票类型
        /// </summary>
        public InvoiceType InvoiceType { get; set; }

        /// <summary>
        /// 发票状态
        /// </summary>
        public InvoiceStatus InvoiceStatus { get; set; }

        /// <summary>
        /// 发票开票时间
        /// </summary>
        public DateTime InvoiceTime { get; set; }

        /// <summary>
        /// 发票金额
        /// </summary>
        public decimal InvoiceAmount { get; set; }
    }
}

/// <summary>
/// 获取发票记录请求参数
/// </summary>
public class GetOpenInvoiceRecordRequestVModel
{
    /// <summary>
    /// 查询的订单类型
    /// </summary>
    public InvoiceOrderType OrderType { get; set; }

    /// <summary>
    /// 查询发票的状态
    /// </summary>
    public InvoiceStatus InvoiceStatus { get; set; }

    /// <summary>
    /// 查询的起始时间
    /// </summary>
    public DateTime BeginTime { get; set; }

    /// <summary>
    /// 查询的结束时间
    /// </summary>
    public DateTime EndTime { get; set; }

    /// <summary>
    /// 查询的订单Id
    /// </summary>
    public long OrderId { get; set; }

    /// <summary>
    /// 查询的订单编号
    /// </summary>
    public string OrderNo { get; set; }

    /// <summary>
    /// 查询的会员卡Id
    /// </summary>
    public long CardId { get; set; }
}

/// <summary>
/// 获取发票记录返回结果
/// </summary>
public class GetOpenInvoiceRecordResultVModel
{
    /// <summary>
    /// 开票记录表Id
    /// </summary>
    public long InvoiceRecordId { get; set; }

    /// <summary>
    /// 发票类型
    /// </summary>
    public InvoiceType InvoiceType { get; set; }

    /// <summary>
    /// 订单类型
    /// </summary>
    public InvoiceOrderType OrderType { get; set; }

    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }

    /// <summary>
    /// 订单编号（根据订单类型查询OrderSerial、RechargeSerial、VoucherNo）
    /// </summary>
    public string OrderSerial { get; set; }

    /// <summary>
    /// 开票金额
    /// </summary>
    public decimal InvoiceAmount { get; set; }

    /// <summary>
    /// 开票店铺名
    /// </summary>
    public string InvoiceShopName { get; set; }

    /// <summary>
    /// 发票抬头
    /// </summary>
    public string InvoiceTitle { get; set; }

    /// <summary>
    /// 税号
    /// </summary>
    public string TaxpayerNum { get; set; }

    /// <summary>
    /// 发票代码
    /// </summary>
    public string InvoiceCode { get; set; }

    /// <summary>
    /// 发票号码
    /// </summary>
    public string InvoiceNo { get; set; }

    /// <summary>
    /// 发票状态
    /// </summary>
    public InvoiceStatus InvoiceStatus { get; set; }

    /// <summary>
    /// 开票员名称
    /// </summary>
    public string InvoiceStaffName { get; set; }

    /// <summary>
    /// 开票时间
    /// </summary>
    public DateTime InvoiceTime { get; set; }
}
