namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 出品方案明细（方案包含的菜品、菜类或做法）
/// </summary>
public class TicketOutDetailsModel
{
    /// <summary>
    /// 数据Id（菜品、菜类或做法Id）
    /// </summary>
    public long DataId { get; set; }

    /// <summary>
    /// 数据类型
    /// </summary>
    public int DataType { get; set; }
}
