namespace DALLALIN.RMS.Business.Infrastructure
{
    /// <summary>
    /// 授权功能设置：由授权开通的功能开关，未开通时为 false
    /// </summary>
    public class LicenseSetting
    {
        /// <summary>
        /// 是否强制分单厨打
        /// </summary>
        public bool IsForcedDispatchingOrders { get; set; }
    }
}
