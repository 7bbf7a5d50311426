using System.Text.Json.Serialization;

namespace DALLALIN.RMS.Models.Enums;


/// <summary>
/// 运营模式
/// </summary>
public enum RunMode
{
    /// <summary>
    /// 标准
    /// </summary>
    Standard = 1,
    /// <summary>
    /// 小吃
    /// </summary>
    Snack = 2,

    /// <summary>
    ///菜单模型
    /// </summary>
    Menu = 3,

}
