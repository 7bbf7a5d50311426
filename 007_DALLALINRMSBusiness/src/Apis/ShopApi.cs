/*
 * Calls the cloud "shop" endpoints for registration, store info, QR login, MQTT settings, file
 * upload and terminal reporting, all through the inherited post helpers. Store info is cached in a
 * static field that only GetShop fills. The cache is therefore shared by every ShopApi instance
 * for the life of the process.
 */
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.RomAppScan;
using DALLALIN.RMS.Models.ViewModels.Sys;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 门店接口（云端）：门店注册、门店信息、扫码登录、MQTT 配置、文件上传
    /// </summary>
    public partial class ShopApi : BaseApi
    {
        private const string Area = "shop";

        /// <summary>
        /// Backing field for CachedShop; it stays null until the first GetShop call that gets a
        /// non-null reply.
        /// </summary>
        private static ShopVModel _shop;

        /// <summary>
        /// 本次运行已从云端获取的门店信息（未获取时为 null）
        /// </summary>
        internal static ShopVModel CachedShop => _shop;

        /// <summary>
        /// 门店注册（门店编码 + 管理员账号密码 + 终端标识），云端校验授权后返回门店信息
        /// </summary>
        public async Task<ShopVModel> RegisterShopForDALLALIN(string shopCode, string userName, string userPassword, string clientId)
        {
            // A blank store code or user name throws MessageException before any request; the
            // password and clientId are sent as given, untrimmed.
            if (shopCode.IsNullOrWhiteSpace()) throw new MessageException("请输入门店编码");
            if (userName.IsNullOrWhiteSpace()) throw new MessageException("请输入用户名");
            return await PostAsync<ShopVModel>($"{Area}/RegisterShop", new { shopCode = shopCode.Trim(), userName = userName.Trim(), userPassword, clientId });
        }

        /// <summary>
        /// 门店信息；fromCache 为 true 时优先取本次运行已获取的信息，为 false 时重新从云端获取
        /// </summary>
        public async Task<ShopVModel> GetShop(bool fromCache = true)
        {
            // Read once into a local so the null check and the return see the same reference.
            var shop = _shop;
            if (fromCache && shop != null) return shop;
            shop = await PostAsync<ShopVModel>($"{Area}/GetShop", null);
            // A null reply never clears an earlier cached store, although this call still returns
            // null.
            if (shop != null) _shop = shop;
            return shop;
        }

        /// <summary>
        /// 获取扫码登录二维码
        /// </summary>
        public async Task<GetLoginQrCodeResponse> GetLoginQrCode()
        {
            // Uses a 10-second timeout; LoginQuery below uses 5 seconds.
            return await PostAsync<GetLoginQrCodeResponse>($"{Area}/GetLoginQrCode", null, 10);
        }

        /// <summary>
        /// 查询扫码登录状态
        /// </summary>
        public async Task<LoginQueryResponse> LoginQuery(string ticketId)
        {
            return await PostAsync<LoginQueryResponse>($"{Area}/LoginQuery", new { ticketId }, 5);
        }

        /// <summary>
        /// MQTT 服务器配置
        /// </summary>
        public async Task<MqttConfigInfoResultVModel> GetMqttConfigInfo()
        {
            return await PostAsync<MqttConfigInfoResultVModel>($"{Area}/GetMqttConfigInfo", null);
        }

        /// <summary>
        /// 上传文件，返回文件访问地址
        /// </summary>
        public async Task<string> UploadFile(string filePath, int timeoutSeconds = DefaultTimeoutSeconds)
        {
            // Goes through PostFileAsync instead of PostAsync; the timeout defaults to the base
            // class DefaultTimeoutSeconds.
            return await PostFileAsync<string>($"{Area}/UploadFile", filePath, timeoutSeconds);
        }

        /// <summary>
        /// 上报终端信息（设备号、版本、IP/MAC、系统、磁盘剩余空间、安装路径）
        /// </summary>
        public async Task<bool> UploadTerminalInformation(BindTerminalRequestModel info)
        {
            return await PostAsync<bool>($"{Area}/UploadTerminalInformation", info);
        }
    }
}
