/*
 * Checks the hashing, DES and compression helpers by exact results or round trips, using the .NET
 * MD5 API and the LZ4 library's pickler as references.
 */
using System.Security.Cryptography;
using System.Text;
using DALLALIN.RMS.Common;
using K4os.Compression.LZ4;

namespace Common.Tests
{
    public class SecurityAndCompressTests
    {
        [Fact]
        public void Md5_is_lowercase_hex_of_utf8()
        {
            Assert.Equal("e10adc3949ba59abbe56e057f20f883e", SecurityUtil.ConvertToMD5("123456"));
            // Comparing with MD5 over the UTF-8 bytes of Chinese text shows the helper hashes
            // UTF-8 and not another code page.
            Assert.Equal(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("收银"))).ToLowerInvariant(), SecurityUtil.ConvertToMD5("收银"));
        }

        [Fact]
        public void Des_round_trips_and_wrong_key_fails()
        {
            var cipher = SecurityUtil.DesEncrypt("k1", "门店A-001");
            Assert.NotEqual("门店A-001", cipher);
            Assert.Equal("门店A-001", SecurityUtil.SqlDesDecrypt("k1", cipher));
            // ThrowsAny accepts any CryptographicException subtype raised by decrypting with the
            // wrong key.
            Assert.ThrowsAny<CryptographicException>(() => SecurityUtil.SqlDesDecrypt("k2", cipher));
        }

        [Fact]
        public void Zstd_text_round_trips_and_empty_stays_empty()
        {
            var json = "{\"items\":[" + string.Join(",", Enumerable.Repeat("{\"name\":\"宫保鸡丁\",\"num\":1}", 50)) + "]}";
            var packed = CompressUtil.CompressByZstdEncoding(json);
            Assert.True(packed.Length < json.Length);
            Assert.Equal(json, CompressUtil.UnCompressByZstdEncoding(packed));
            // A null input decompresses to an empty string rather than throwing.
            Assert.Equal(string.Empty, CompressUtil.UnCompressByZstdEncoding(null));
        }

        [Fact]
        public void Lz4_pickled_data_is_unpacked()
        {
            var bytes = Encoding.UTF8.GetBytes(new string('a', 500));
            // UnCompressByLZ4 reads the pickled format that LZ4Pickler.Pickle produces.
            Assert.Equal(bytes, CompressUtil.UnCompressByLZ4(LZ4Pickler.Pickle(bytes)));
        }
    }
}
