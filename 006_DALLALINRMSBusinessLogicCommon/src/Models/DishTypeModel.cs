namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 菜品类别
/// </summary>
public class DishTypeModel
{
    /// <summary>
    /// 类别Id
    /// </summary>
    public long DishTypeId { get; set; }

    /// <summary>
    /// 类别名称
    /// </summary>
    public string DishTypeName { get; set; }

    /// <summary>
    /// 类别编号
    /// </summary>
    public string DishTypeSerial { get; set; }

    /// <summary>
    /// 助记码
    /// </summary>
    public string MnemonicCode { get; set; }

    /// <summary>
    /// 上级类别Id
    /// </summary>
    public long ParentId { get; set; }
}
