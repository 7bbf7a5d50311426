/*
 * Reads the Description attribute from an enum value's field through reflection, falling back to
 * the value's own name.
 */
using System.ComponentModel;
using System.Reflection;

namespace DALLALIN.RMS.Common.Attributes
{
    /// <summary>
    /// 枚举描述：读取枚举值上的 [Description]
    /// </summary>
    public static class EnumDescription
    {
        /// <summary>
        /// 取枚举值的描述，没有 [Description] 时返回枚举名
        /// </summary>
        public static string GetDescription(Enum value)
        {
            if (value == null) return string.Empty;
            var name = value.ToString();
            // A value that is not a single named member, such as a flags combination "A, B" or an
            // undefined number, has no matching field, so its name text is returned.
            var field = value.GetType().GetField(name);
            var attr = field?.GetCustomAttribute<DescriptionAttribute>(false);
            return attr?.Description ?? name;
        }
    }
}
