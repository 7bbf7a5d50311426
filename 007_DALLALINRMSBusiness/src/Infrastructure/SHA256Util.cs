/*
 * Hashes a member card password by appending the salt, taking SHA-256 of the UTF-8 bytes, and
 * returning lowercase hex.
 */
using System.Security.Cryptography;
using System.Text;

namespace DALLALIN.RMS.Business.Infrastructure
{
    /// <summary>
    /// SHA256 加密
    /// </summary>
    public static class SHA256Util
    {
        /// <summary>
        /// 会员卡密码加密：以商户编码为盐，对“密码+商户编码”做 SHA256，返回小写十六进制字符串；密码为空时返回空字符串
        /// </summary>
        /// <param name="password">明文密码</param>
        /// <param name="salt">盐（商户编码）</param>
        public static string PasswrodEncrypt(string password, string salt)
        {
            if (string.IsNullOrEmpty(password)) return string.Empty;
            // A null salt is treated as empty, so the hash then covers the password alone.
            var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(password + (salt ?? string.Empty)));
            // The 32 hash bytes become 64 lowercase hex characters.
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }
    }
}
