namespace DALLALIN.RMS.Models.Enums;
//键盘类型
public enum KeyboardType
{
    /// <summary>
    /// Member names are Chinese identifiers. Values run 1 to 5 in declaration order.
    /// </summary>
    中文 = 1,
    大写英文,
    小写英文,
    数字,
    字符,
}
