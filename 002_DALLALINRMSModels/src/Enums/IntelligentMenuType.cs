/*
 * Names the supported intelligent ordering device types. There are four distinct values, 1 to 4,
 * and the remaining members are aliases that reuse those values.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 智能点菜机类型
/// </summary>
public enum IntelligentMenuType
 {
    /// <summary>
    /// Parsing by name accepts any alias. Converting a value to its name returns only one of the
    /// member names that share that value.
    /// </summary>
    [Description("灵瑞")]
    LinRui = 1,

    [Description("容易捷")]

    RongYiJie = 2,

    [Description("蓝凯350L")]

    LanKai350L = 3,

     [Description("易创达")]

     YiChuangDa103 = 4,

    /// <summary>同 LinRui</summary>
    [Description("灵瑞")]
    Lingrui = LinRui,

    /// <summary>同 RongYiJie</summary>
    [Description("容易捷")]
    YCD = RongYiJie,

    /// <summary>同 LanKai350L</summary>
    [Description("蓝凯350L")]
    Liangke = LanKai350L,

    /// <summary>同 YiChuangDa103</summary>
    [Description("易创达")]
    Zhisong = YiChuangDa103,

    /// <summary>同 LanKai350L</summary>
    [Description("蓝凯350L")]
    lk350L = LanKai350L,

    /// <summary>同 YiChuangDa103</summary>
    [Description("易创达")]
    ycd103 = YiChuangDa103
}
