/*
 * Names keyboard layouts numbered 1 to 5. The last four members are aliases of values 2 to 5.
 */
namespace DALLALIN.RMS.Models.Enums;
//键盘类型
public enum KeyboardType
{
    中文 = 1,
    大写英文,
    小写英文,
    数字,
    字符,
    Upper = 大写英文,
    Lower = 小写英文,
    NumberChar = 数字,
    SpecChar = 字符,
}
