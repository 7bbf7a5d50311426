using System;
using System.Collections.Generic;
using DALLALIN.RMS.Models.Helpers;

namespace DALLALIN.RMS.Models
{
    /// <summary>
    /// 模型类直接调用的扩展方法。
    /// <para>放在根命名空间 DALLALIN.RMS.Models 下，各模型命名空间无需 using 即可使用；
    /// 具体规则由 DALLALIN.RMS.Models.Helpers 下的工具类完成。</para>
    /// </summary>
    internal static class ModelExtensions
    {
        #region 枚举描述

        /// <summary>
        /// 获取枚举的描述信息（[Description]，没有时返回枚举名或数值）
        /// </summary>
        public static string GetDescription(this Enum value) => ExtensionMethods.GetDescription(value);

        /// <summary>
        /// 获取枚举的描述信息
        /// </summary>
        public static string GetDesc(this Enum value) => ExtensionMethods.GetDescription(value);

        /// <summary>
        /// 获取枚举的描述信息
        /// </summary>
        public static string EnumDesc(this Enum value) => ExtensionMethods.GetDescription(value);

        /// <summary>
        /// 获取枚举的显示名称（即描述信息）
        /// </summary>
        public static string ToName(this Enum value) => ExtensionMethods.GetDescription(value);

        /// <summary>
        /// 获取枚举的显示名称（即描述信息）
        /// </summary>
        public static string GetName(this Enum value) => ExtensionMethods.GetDescription(value);

        /// <summary>
        /// 获取枚举的显示名称（即描述信息）
        /// </summary>
        public static string GetDisplayName(this Enum value) => ExtensionMethods.GetDescription(value);

        /// <summary>
        /// 获取枚举的显示名称（即描述信息）
        /// </summary>
        public static string GetEnumDisplayName(this Enum value) => ExtensionMethods.GetDescription(value);

        /// <summary>
        /// 获取枚举的显示文本（即描述信息）
        /// </summary>
        public static string DisplayEnumText(this Enum value) => ExtensionMethods.GetDescription(value);

        #endregion

        #region 字符串判断与转换

        /// <summary>
        /// 字符串没有可用内容（null、空或全是空白）
        /// </summary>
        public static bool C(this string value) => ExtensionMethods.IsBlank(value);

        /// <summary>
        /// 检查字符串是否为空（null或empty）
        /// </summary>
        public static bool IsEmpty(this string value) => ExtensionMethods.IsEmpty(value);

        /// <summary>
        /// 转换为字符串，为空时返回空字符串
        /// </summary>
        public static string C_String(this object value) => ConvertHelper.ToStr(value);

        /// <summary>
        /// 转换为金额，无法转换时为0
        /// </summary>
        public static decimal C_Decimal(this object value) => ConvertHelper.ToDecimal(value);

        /// <summary>
        /// 转换为整数，无法转换时为0
        /// </summary>
        public static int C_Int(this object value) => ConvertHelper.ToInt(value);

        /// <summary>
        /// 转换为整数，无法转换时为0
        /// </summary>
        public static int ToInt(this object value) => ConvertHelper.ToInt(value);

        /// <summary>
        /// 转换为金额，无法转换时为0
        /// </summary>
        public static decimal ToDecimal(this object value) => ConvertHelper.ToDecimal(value);

        #endregion

        #region 展示编码

        /// <summary>
        /// 脱敏手机号（保留前3位和后4位）
        /// </summary>
        public static string EncodePhone(this string phone) => MaskHelper.MaskPhone(phone);

        /// <summary>
        /// 日期展示为 yyyy-MM-dd
        /// </summary>
        public static string EncodeDateTime(this DateTime value) => value.ToDateString();

        /// <summary>
        /// 星期列表转为中文（0为日，1~6为一~六），用分隔符连接
        /// </summary>
        public static string EncodeListToString(this List<int> weekDays, string separator) => CommonHelper.ToChineseList(weekDays, separator);

        /// <summary>
        /// 用分隔符连接各项
        /// </summary>
        public static string Join<T>(this IEnumerable<T> values, string separator) => string.Join(separator, values);

        #endregion
    }
}
