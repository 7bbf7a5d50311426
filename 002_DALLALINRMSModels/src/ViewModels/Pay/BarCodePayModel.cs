/*
 * Describes a barcode payment: merchant and store ids, the amount, the scanned code, an expiry
 * time and a goods list made of GoodDetailInfo lines.
 */
using Newtonsoft.Json;

namespace DALLALIN.RMS.Models.ViewModels.Pay;

/// <summary>
/// PayAmount and Money are separate decimal fields, and nothing in this type keeps them equal.
/// </summary>
public class BarCodePayModel
{
    //商户在支付宝/微信的商户号（重要）
    public string SellerId { get; set; }
    //付款金额（重要）
    public decimal PayAmount { get; set; }
    //付款码（重要）
    public string BarCode { get; set; }

    //过期时间，原先时间+5
    public DateTime ExpireTime { get; set; }

    //保留字段。这可以是一个操作员登录系统的员工号，也可以是操作员Id，可以用来作为资金防损的一个参数 
    public string OperatorId { get; set; }

    //商户门店ID，支付宝返回的门店ID（重要）
    public string StoreId { get; set; } // 返回；门店id，支付宝里配置的门店ID。这个是入网时需要填写完整的

    //终端号，支付宝返回的收银机Id（重要）
    public string TerminalId { get; set; }//返回；机器号，支付宝里配置的机器号。这个是入网时需要填写完整的。

    public string SerialNum { get; set; }//返回；订单id号，产生付款码的时候默认自动生成的。

    //金额（重要）
    public decimal Money { get; set; }

    //商品清单
    public List<GoodDetailInfo> GoodsDetail { get; set; } = new List<GoodDetailInfo>();

    //商品数量（重要）
    public decimal GoosNum { get; set; }
}

/// <summary>
/// Property names are snake_case, so default JSON serialization writes them exactly as spelled.
/// </summary>
public class GoodDetailInfo
{
    //商品编号
    public string goods_id { get; set; }
    //商品名称
    public string goods_name { get; set; }
    //商品数量
    public decimal quantity { get; set; }
    //商品单价
    public decimal price { get; set; }
    //商品类别
    public string goods_category { get; set; }

    public string body { get; set; }

    public string show_url { get; set; }
}
