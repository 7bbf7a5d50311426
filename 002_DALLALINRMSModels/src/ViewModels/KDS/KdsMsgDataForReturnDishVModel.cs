using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.KDS;

/// <summary>
/// KDS payload for returned dishes; returnType 0 is a full return and 1 is a partial return.
/// </summary>
public class KdsMsgDataForReturnDishVModel
{
    /// <summary>
    /// 退菜类型
    /// <para>0-全部退菜 1-部分退菜</para>
    /// </summary>
    public int returnType { get; set; }
    /// <summary>
    /// 台号
    /// </summary>
    public string tableName { get; set; }
    /// <summary>
    /// 退菜菜品ID
    /// </summary>
    public List<long> orderDishIds { get; set; }

}
