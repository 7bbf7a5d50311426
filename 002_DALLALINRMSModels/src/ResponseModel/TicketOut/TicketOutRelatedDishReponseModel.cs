namespace DALLALIN.RMS.Models.ResponseModel.TicketOut;

/// <summary>
/// Links a dish to a kitchen ticket. DataId is the dish, and TicketOutId is the ticket it routes
/// to.
/// </summary>
public class TicketOutRelatedDishReponseModel
{
    /// <summary>
    ///  Id
    /// </summary>           
    public long Id { get; set; }

    /// <summary>
    ///  出品单Id
    /// </summary>           
    public long TicketOutId { get; set; }

    /// <summary>
    ///  商户id
    /// </summary>           
    public long OrgId { get; set; }

    /// <summary>
    ///  关联方式（0无自动化规则、1手动创建)
    /// </summary>           
    public int DataType { get; set; }

    /// <summary>
    ///  菜品Id
    /// </summary>           
    public long DataId { get; set; }

    /// <summary>
    ///  创建来源(0 未知 1-pos 2-pc电脑端 3-点餐宝 4-小程序 5-三方平台)
    /// </summary>           
    public int CreatedSource { get; set; }

    /// <summary>
    ///  创建商户ID
    /// </summary>           
    public long CreatedOrg { get; set; }

    /// <summary>
    ///  创建人
    /// </summary>           
    public long CreatedBy { get; set; }

    /// <summary>
    ///  创建日期
    /// </summary>           
    public DateTime CreatedOn { get; set; }

    /// <summary>
    ///  更新人
    /// </summary>           
    public long ModifiedBy { get; set; }

    /// <summary>
    ///  更新时间
    /// </summary>           
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    ///  状态码（-1删除）
    /// </summary>           
    public int StatusCode { get; set; }

    /// <summary>
    ///  时间戳
    /// </summary>           
    public DateTime TimeStamp { get; set; }

}
