/*
 * Provides a lazily computed machine identifier, lowercase MD5 hex digests and DES text
 * encryption. DesEncrypt and SqlDesDecrypt both derive the key and IV from the MD5 of the key
 * string through CreateDes, so a value round-trips only when the key string matches exactly,
 * including case and whitespace.
 */
using System.Security.Cryptography;
using System.Text;
using DALLALIN.RMS.Common.Platforms;

namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 安全工具：MD5、DES 加解密、本机标识
    /// </summary>
    public static class SecurityUtil
    {
        #region 本机标识

        /// <summary>
        /// Lazy defers the device lookup to the first ClientId read and runs it once per process;
        /// Lazy's default mode is thread-safe.
        /// </summary>
        private static readonly Lazy<string> _clientId = new Lazy<string>(WindowsHelper.GetDeviceSn);

        /// <summary>
        /// 本机客户端标识（设备序列号），同一台机器每次相同
        /// </summary>
        public static string ClientId => _clientId.Value;

        #endregion

        #region MD5

        /// <summary>
        /// 字符串按 UTF-8 求 MD5，返回 32 位小写十六进制；null 按空字符串
        /// </summary>
        public static string ConvertToMD5(string text)
        {
            var bytes = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            // Convert.ToHexString returns uppercase, so lowering it gives the 32-character
            // lowercase form.
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        #endregion

        #region DES

        /// <summary>
        /// 由密钥串得到 DES 的 8 字节密钥与 8 字节向量（取密钥 MD5 的前后两半）
        /// </summary>
        private static DES CreateDes(string key)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
            var des = DES.Create();
            // The 16-byte digest is split in two: bytes 0–7 become the key and bytes 8–15 the IV,
            // so a null key behaves like an empty one.
            des.Key = hash.AsSpan(0, 8).ToArray();
            des.IV = hash.AsSpan(8, 8).ToArray();
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            return des;
        }

        /// <summary>
        /// DES 加密（CBC/PKCS7），明文按 UTF-8，结果为 Base64；明文为 null 按空字符串
        /// </summary>
        public static string DesEncrypt(string key, string text)
        {
            using var des = CreateDes(key);
            var data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            // EncryptCbc takes the IV and padding as arguments, so the Mode and Padding properties
            // set in CreateDes have no effect on this call.
            return Convert.ToBase64String(des.EncryptCbc(data, des.IV, PaddingMode.PKCS7));
        }

        /// <summary>
        /// DES 解密（DesEncrypt 的逆运算）：Base64 密文解为 UTF-8 明文；密钥不符或密文损坏时抛出 CryptographicException
        /// </summary>
        public static string SqlDesDecrypt(string key, string cipherText)
        {
            // Empty cipher text returns empty without decrypting, even though DesEncrypt of an
            // empty string yields one padded 8-byte block in Base64.
            if (string.IsNullOrEmpty(cipherText)) return string.Empty;
            using var des = CreateDes(key);
            var data = Convert.FromBase64String(cipherText);
            return Encoding.UTF8.GetString(des.DecryptCbc(data, des.IV, PaddingMode.PKCS7));
        }

        #endregion
    }
}
