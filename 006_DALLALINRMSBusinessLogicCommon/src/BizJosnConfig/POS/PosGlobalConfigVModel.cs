using System.Collections.Generic;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS
{
    /// <summary>
    /// POS全局配置（离线配置，system_config 表 PosGlobalConfig 键的JSON）
    /// </summary>
    public class PosGlobalConfigVModel
    {
        /// <summary>接口运行标识（运行接口的终端）</summary>
        public string ApiRunFlag { get; set; }
        /// <summary>条码秤类型 0不启用</summary>
        public int BarcodeScaleType { get; set; }
        /// <summary>条码秤标识位</summary>
        public string BarcodeScaleFlag { get; set; }
        /// <summary>条码秤金额小数位</summary>
        public string BarcodeScaleAmountDegree { get; set; }
        /// <summary>条码秤重量小数位</summary>
        public string BarcodeScaleWeightDegree { get; set; }
        /// <summary>主机地址</summary>
        public string HostUrl { get; set; }
        /// <summary>主机版本号</summary>
        public int HostVersion { get; set; }
        /// <summary>主机版本名</summary>
        public string HostVersionName { get; set; }
        /// <summary>图片服务地址</summary>
        public string ImageHost { get; set; }
        /// <summary>OEM联系方式</summary>
        public string OEM_CONTACT { get; set; }
        /// <summary>对内服务端口</summary>
        public string ServerHostPort { get; set; }
        /// <summary>服务IP列表</summary>
        public List<string> ServiceIPList { get; set; }
        /// <summary>临时做法</summary>
        public List<TempCookingVModel> TempCookingList { get; set; }
        /// <summary>对外服务端口</summary>
        public string WebAPIPort { get; set; }
    }
}
