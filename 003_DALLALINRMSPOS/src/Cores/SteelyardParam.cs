namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 电子秤（天平）串口参数
    /// </summary>
    public class SteelyardParam
    {
        /// <summary>
        /// 电子秤品牌型号
        /// </summary>
        public SteelyardBrandEnum Name { get; set; }

        /// <summary>
        /// 串口名（如 COM1）
        /// </summary>
        public string Port { get; set; }

        /// <summary>
        /// 波特率
        /// </summary>
        public int Baud { get; set; }

        /// <summary>
        /// 轮询读取重量的间隔（毫秒）
        /// </summary>
        public int Rate { get; set; }
    }
}
