using DALLALIN.RMS.Models.ViewModels.Configs;

namespace DALLALIN.RMS.POS.Cores.ZhiPan
{
    /// <summary>
    /// 智盘读取器基类：各厂商（亮科、智松等）实现连接、盘点、读写块；
    /// 失败原因记录在 LastError，由上层通过 GetLastError 提示
    /// </summary>
    public abstract class AbstractZhiPanReader
    {
        /// <summary>
        /// 智盘连接配置（连接方式、串口、波特率、IP 等）
        /// </summary>
        protected IntelligentSettingVModel Setting { get; }

        /// <summary>
        /// 最近一次操作的错误信息，成功时为空
        /// </summary>
        public string LastError { get; protected set; } = string.Empty;

        protected AbstractZhiPanReader(IntelligentSettingVModel setting)
        {
            Setting = setting ?? new IntelligentSettingVModel();
        }

        /// <summary>
        /// 是否已连接
        /// </summary>
        public abstract bool IsConnected { get; }

        /// <summary>
        /// 连接设备
        /// </summary>
        public abstract bool Connect();

        /// <summary>
        /// 断开设备
        /// </summary>
        public abstract bool Disconnect();

        /// <summary>
        /// 盘点天线上的全部标签
        /// </summary>
        public abstract List<ZhiPanTagInfo> Inventory();

        /// <summary>
        /// 读取标签的块数据
        /// </summary>
        public abstract ZhiPanResult ReadBlock(string uid, int blockIndex, int blockCount);

        /// <summary>
        /// 写入标签的块数据
        /// </summary>
        public abstract bool WriteBlock(string uid, int blockIndex, string blockData);

        /// <summary>
        /// 读取标签的系统信息
        /// </summary>
        public abstract ZhiPanTagInfo GetTagInfo(string uid);

        /// <summary>
        /// 校验要写入的块数据
        /// </summary>
        public abstract (bool Valid, string Error) ValidateBlockData(string blockData);

        public abstract Task<bool> ConnectAsync();

        public abstract Task<bool> DisconnectAsync();

        public abstract Task<List<ZhiPanTagInfo>> InventoryAsync();

        public abstract Task<ZhiPanResult> ReadBlockAsync(string uid, int blockIndex, int blockCount);

        public abstract Task<bool> WriteBlockAsync(string uid, int blockIndex, string blockData);

        public abstract Task<ZhiPanTagInfo> GetTagInfoAsync(string uid);

        /// <summary>
        /// 获取最近一次操作的错误信息
        /// </summary>
        public string GetLastError()
        {
            return LastError;
        }

        /// <summary>
        /// 记录错误信息并返回 false，便于 return Fail("...") 的写法
        /// </summary>
        protected bool Fail(string message)
        {
            LastError = message ?? string.Empty;
            return false;
        }
    }
}
