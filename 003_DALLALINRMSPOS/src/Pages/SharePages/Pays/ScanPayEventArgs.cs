using DALLALIN.RMS.POS.Cores.Models;
using System.Collections.Generic;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    /// <summary>
    /// 扫码支付弹窗提交的参数
    /// </summary>
    public class ScanPayEventArgs : BasePayEventArgs
    {
        /// <summary>
        /// 扫码是否成功（失败时不发起支付）
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 本次支付金额
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 授权人ID
        /// </summary>
        public long AuthStaffId { get; set; }

        /// <summary>
        /// 授权人名称
        /// </summary>
        public string AuthStaffName { get; set; }

        /// <summary>
        /// 扫码收款员工ID
        /// </summary>
        public long ScanPayStaffId { get; set; }

        /// <summary>
        /// 扫到的付款码，按扫码顺序为键；支付账号为各付款码以 | 连接
        /// </summary>
        public Dictionary<int, ScanPayAuthCode> GatherAuthCodes { get; set; } = new Dictionary<int, ScanPayAuthCode>();

        /// <summary>
        /// 支付通道
        /// </summary>
        public int PayChannel { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public int PayPattern { get; set; }
    }

    /// <summary>
    /// 一次扫到的付款码
    /// </summary>
    public class ScanPayAuthCode
    {
        /// <summary>
        /// 付款码
        /// </summary>
        public string AuthCode { get; set; }
    }
}
