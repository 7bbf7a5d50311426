/*
 * Every cloud call passes through here. A derived API supplies a path and a parameter, PostAsync
 * or PostFileAsync fixes the body, and CreateRequest adds shop, device, user, timestamp and
 * signature headers. SendAsync then sends the request and unwraps the {status, msg, data}
 * envelope. The signature covers the exact body string sent, so that string is built once and
 * reused. Transport errors, unreadable replies and nonzero statuses all become MessageException,
 * while a successful reply without data yields default(T).
 */
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using Flurl.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 云端接口调用基类：统一处理云端地址（settings/appconfig.json 的 ApiUrl）、请求头（门店编码、终端、时间戳、签名）、
    /// JSON 序列化与错误处理。云端应答格式为 { status, msg, data }，status 不为 0 时抛出带云端消息的 MessageException。
    /// </summary>
    public class BaseApi
    {
        /// <summary>
        /// 默认超时时间（秒）
        /// </summary>
        protected const int DefaultTimeoutSeconds = 30;

        /// <summary>
        /// These settings serialize request bodies and also convert the reply's data, so the coupon
        /// converter and the date format apply in both directions. Null properties are left out of
        /// requests.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy-MM-dd HH:mm:ss",
            Converters = { new BaseCouponVModelJsonConverter() },
        };

        /// <summary>
        /// 云端接口地址（末尾不带 /）
        /// </summary>
        public static string BaseUrl
        {
            get
            {
                // Read on every access, so a changed config applies to the next request. A missing
                // AppConfig or a blank ApiUrl throws before any network call.
                var url = ShopConfig.Instance.AppConfig?.ApiUrl;
                if (url.IsNullOrWhiteSpace())
                {
                    throw new MessageException("未配置云端接口地址（settings/appconfig.json 的 ApiUrl）");
                }
                // Trailing slashes are removed, so joining with '/' and a path with its leading
                // slashes stripped yields exactly one separator.
                return url.Trim().TrimEnd('/');
            }
        }

        /// <summary>
        /// 生成请求的 User-Agent：程序名/版本 (系统; 终端标识)
        /// </summary>
        public static string CreateUserAgent()
        {
            // GetEntryAssembly can return null when there is no managed entry point, so this
            // assembly's name and version are used instead.
            var assembly = Assembly.GetEntryAssembly() ?? typeof(BaseApi).Assembly;
            var name = assembly.GetName();
            return $"{name.Name}/{name.Version} ({Environment.OSVersion.VersionString}; {SecurityUtil.ClientId})";
        }

        /// <summary>
        /// 请求签名：SHA256(门店编码 + 时间戳 + 请求体 + 门店密钥)，小写十六进制
        /// </summary>
        public static string CreateSign(string shopCode, string timestamp, string body, string shopKey)
        {
            // The four strings are joined with no separator, in this order, and the server must
            // hash the same string. Convert.ToHexString returns upper case, hence the lowering,
            // which gives 64 lowercase hex characters.
            var bytes = SHA256.HashData(Encoding.UTF8.GetBytes($"{shopCode}{timestamp}{body}{shopKey}"));
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        /// <summary>
        /// 创建带公共请求头的请求
        /// </summary>
        protected IFlurlRequest CreateRequest(string path, string body, int timeoutSeconds)
        {
            var shop = ShopConfig.Instance;
            // Unix milliseconds as text. The same value goes into the Timestamp header and into
            // the signature, so the two always agree.
            var timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString();
            var terminal = ServiceContext.Current?.RequestTerminal;
            // 操作人：云端记下的经手人（如存取酒记录的操作人）
            var user = ServiceContext.Current?.User;
            // AllowAnyHttpStatus keeps Flurl from throwing on non-success codes, so SendAsync can
            // read the envelope from the body. UserName is percent-escaped because header values
            // must be ASCII. A missing terminal or user sends 0.
            return $"{BaseUrl}/{path.TrimStart('/')}"
                .WithTimeout(timeoutSeconds)
                .AllowAnyHttpStatus()
                .WithHeader("User-Agent", CreateUserAgent())
                .WithHeader("ShopCode", shop.ShopCode)
                .WithHeader("OrgId", shop.OrgId)
                .WithHeader("ClientId", SecurityUtil.ClientId)
                .WithHeader("DeviceId", terminal?.DeviceId ?? 0L)
                .WithHeader("UserId", user?.StaffId ?? 0L)
                .WithHeader("UserName", Uri.EscapeDataString(user?.DisplayName ?? string.Empty))
                .WithHeader("Timestamp", timestamp)
                .WithHeader("Sign", CreateSign(shop.ShopCode, timestamp, body, shop.ShopKey));
        }

        /// <summary>
        /// POST JSON 到云端，返回应答中的 data
        /// </summary>
        /// <typeparam name="T">data 的类型</typeparam>
        /// <param name="path">接口路径，如 member/GetMemberCardById</param>
        /// <param name="param">请求参数（序列化为 JSON 请求体）</param>
        /// <param name="timeoutSeconds">超时时间（秒）</param>
        protected async Task<T> PostAsync<T>(string path, object param, int timeoutSeconds = DefaultTimeoutSeconds)
        {
            // Serialized exactly once: the same string is signed and posted, so serializing again
            // could break the signature. A null param is sent as {}.
            var body = JsonConvert.SerializeObject(param ?? new { }, JsonSettings);
            // The request is built inside the delegate, so it is created when SendAsync invokes it
            // inside its try block, and the timestamp reflects the send time.
            return await SendAsync<T>(path, () => CreateRequest(path, body, timeoutSeconds)
                .WithHeader("Content-Type", "application/json")
                .PostStringAsync(body));
        }

        /// <summary>
        /// 上传文件到云端（multipart 表单，字段 file），返回应答中的 data
        /// </summary>
        protected async Task<T> PostFileAsync<T>(string path, string filePath, int timeoutSeconds = DefaultTimeoutSeconds)
        {
            // Checked before any request, so a missing file gives a message that names the path.
            if (filePath.IsNullOrWhiteSpace() || !File.Exists(filePath))
            {
                throw new MessageException($"文件不存在：{filePath}");
            }
            // For uploads only the file name is signed, not the file content.
            return await SendAsync<T>(path, () => CreateRequest(path, Path.GetFileName(filePath), timeoutSeconds)
                .PostMultipartAsync(mp => mp.AddFile("file", filePath)));
        }

        private static async Task<T> SendAsync<T>(string path, Func<Task<IFlurlResponse>> send)
        {
            string text;
            int statusCode;
            // FlurlHttpTimeoutException derives from FlurlHttpException, so its catch must stay
            // first. Both handlers log the error and throw MessageException with the original as
            // the inner exception.
            try
            {
                var response = await send();
                statusCode = response.StatusCode;
                text = await response.GetStringAsync();
            }
            catch (FlurlHttpTimeoutException ex)
            {
                LogUtil.Error($"云端接口超时：{path}", ex);
                throw new MessageException("请求云端超时，请检查网络后重试", ex);
            }
            catch (FlurlHttpException ex)
            {
                LogUtil.Error($"云端接口请求失败：{path}", ex);
                throw new MessageException($"无法连接云端：{ex.Message}", ex);
            }

            JObject result = null;
            try
            {
                // 日期保持原字符串，由目标类型的属性自行转换
                using var reader = new JsonTextReader(new StringReader(text ?? string.Empty)) { DateParseHandling = DateParseHandling.None };
                // Blank text gives null without parsing. Text that is not a JSON object, such as
                // an array or an HTML page, throws a JsonException that is swallowed below and
                // also leaves result null.
                result = text.IsNullOrWhiteSpace() ? null : JObject.Load(reader);
            }
            catch (JsonException)
            {
            }
            if (result == null)
            {
                // The HTTP code appears only here. Once the envelope is readable, status alone
                // decides success, so HTTP 500 with status 0 still succeeds.
                throw new MessageException($"云端应答无法识别（HTTP {statusCode}）");
            }
            // A missing or non-integer status counts as -1, so an envelope without a status is
            // treated as a failure.
            var status = result.Value<int?>("status") ?? -1;
            if (status != 0)
            {
                var msg = result.Value<string>("msg");
                LogUtil.Warn($"云端接口返回失败：{path} status={status} msg={msg}");
                // The cloud's msg is shown as it is. When msg is blank, the message carries the
                // numeric status instead.
                throw new MessageException(msg.IsNullOrWhiteSpace() ? $"云端处理失败（{status}）" : msg);
            }
            var data = result["data"];
            if (data == null || data.Type == JTokenType.Null)
            {
                // Missing or JSON-null data returns default(T), which is null for lists and
                // objects. This is why list callers add ?? new List<...>().
                return default;
            }
            return data.ToObject<T>(JsonSerializer.Create(JsonSettings));
        }
    }
}
