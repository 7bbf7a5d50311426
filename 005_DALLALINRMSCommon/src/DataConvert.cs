namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 数据取值约定
    /// </summary>
    public static class DataConvert
    {
        /// <summary>
        /// 消费数据（订单、明细、费用等 pos_ 表）的有效行：status_code 为 1，作废的行为 0
        /// </summary>
        public const int Enable = 1;
    }
}
