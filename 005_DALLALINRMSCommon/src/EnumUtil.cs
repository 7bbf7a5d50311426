namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 枚举工具
    /// </summary>
    public static class EnumUtil
    {
        /// <summary>
        /// 枚举的全部值，按数值顺序，别名只列一次
        /// </summary>
        public static List<T> GetEnumList<T>() where T : struct, Enum => Enum.GetValues<T>().Distinct().ToList();
    }
}
