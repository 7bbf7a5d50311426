namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 赠送确认关闭时的参数：是否整单赠送，处理后回写是否成功
    /// </summary>
    public class OrderCompCloseEventArgs
    {
        /// <summary>
        /// 是否整单赠送
        /// </summary>
        public bool CompAll { get; set; }

        /// <summary>
        /// 处理是否成功（由处理方回写）
        /// </summary>
        public bool IsSuccess { get; set; }
    }
}
