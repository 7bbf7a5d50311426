namespace DALLALIN.RMS.Models.ResponseModel.Wct;

/// <summary>
/// 等待导入订单返回值
/// </summary>
public class WaitImportOrdersResponseModel
{
    /// <summary>
    /// 主键Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 订单类型
    /// </summary>
    public int OrderType { get; set; }

    /// <summary>
    /// 文件外围标识 
    /// </summary>
    public long WctOrderId { get; set; }

    /// <summary>
    /// 订单数据
    /// </summary>
    public string OrderData { get; set; }
}
