using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business.Infrastructure
{
    /// <summary>
    /// 业务上下文：当前登录用户、请求终端、授权人等
    /// 宿主通过 <see cref="ExternalGetter"/> 提供上下文（WinService 取 HttpContext.Items，POS 取登录时保存的上下文）；
    /// 取不到时使用当前异步流程内的上下文（首次访问时创建）。
    /// </summary>
    public class ServiceContext
    {
        private static readonly AsyncLocal<ServiceContext> _localContext = new AsyncLocal<ServiceContext>();

        /// <summary>
        /// 外部上下文获取方法（由宿主设置）
        /// </summary>
        public static Func<ServiceContext> ExternalGetter { get; set; }

        /// <summary>
        /// 当前运行终端（本机在终端表中的登记信息）
        /// </summary>
        public static BiTerminalInfo CurrentRunTerminalInfo { get; set; }

        /// <summary>
        /// 当前上下文：优先取外部上下文，否则取本流程的上下文（没有则创建）；
        /// 设置为 null 时清除本流程的上下文。
        /// </summary>
        public static ServiceContext Current
        {
            get
            {
                var external = ExternalGetter?.Invoke();
                if (external != null) return external;

                var local = _localContext.Value;
                if (local == null)
                {
                    local = new ServiceContext();
                    _localContext.Value = local;
                }
                return local;
            }
            set => _localContext.Value = value;
        }

        /// <summary>
        /// 当前登录用户
        /// </summary>
        public LoginInfo User { get; set; }

        /// <summary>
        /// 请求终端
        /// </summary>
        public DefaultRequestTerminal RequestTerminal { get; set; }

        /// <summary>
        /// 最近一次操作的授权人Id（0 表示当前登录用户）
        /// </summary>
        public long LastOperateAuthId { get; set; }

        /// <summary>
        /// 当前门店
        /// </summary>
        public ShopConfig Shop => ShopConfig.Instance;

        /// <summary>
        /// 授权功能设置（未获授权的功能为关闭）
        /// </summary>
        public LicenseSetting LicenseSetting { get; set; } = new LicenseSetting();
    }
}
