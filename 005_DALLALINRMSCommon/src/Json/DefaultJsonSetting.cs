using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DALLALIN.RMS.Common.Json
{
    /// <summary>
    /// 全局 JSON 序列化设置
    /// </summary>
    public static class DefaultJsonSetting
    {
        /// <summary>
        /// 日期格式
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// 把默认约定写入给定设置：属性名保持原样、日期 yyyy-MM-dd HH:mm:ss（本地时间）、忽略循环引用、缺少的成员忽略
        /// </summary>
        public static void SetDefaultSetting(JsonSerializerSettings setting)
        {
            if (setting == null) return;
            setting.ContractResolver = new DefaultContractResolver();
            setting.DateFormatString = DateTimeFormat;
            setting.DateTimeZoneHandling = DateTimeZoneHandling.Local;
            setting.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            setting.MissingMemberHandling = MissingMemberHandling.Ignore;
            setting.NullValueHandling = NullValueHandling.Include;
        }

        /// <summary>
        /// 设置 JsonConvert 的全局默认设置（程序启动时调用一次）
        /// </summary>
        public static void InitJsonConvertSetting()
        {
            JsonConvert.DefaultSettings = () =>
            {
                var setting = new JsonSerializerSettings();
                SetDefaultSetting(setting);
                return setting;
            };
        }
    }
}
