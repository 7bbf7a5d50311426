using DALLALIN.RMS.Common.Attributes;

namespace DALLALIN.RMS.Common.Extends
{
    /// <summary>
    /// 枚举扩展
    /// </summary>
    public static class EnumExtend
    {
        /// <summary>
        /// 取枚举值上 [Description] 的文字，没有时返回枚举名
        /// </summary>
        public static string GetDescription(this Enum value) => EnumDescription.GetDescription(value);

        /// <summary>
        /// 同 GetDescription
        /// </summary>
        public static string GetDesc(this Enum value) => EnumDescription.GetDescription(value);
    }
}
