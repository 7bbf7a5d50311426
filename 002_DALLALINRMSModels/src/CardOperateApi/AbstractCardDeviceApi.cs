namespace DALLALIN.RMS.Common.CardOperateApi
{
    /// <summary>
    /// IC卡读写器（发卡器）操作接口：读卡号、判断空白卡、写卡、重置为空白卡。
    /// 卡内容为 10 位商户编码 + 会员卡号；每种读卡器型号由各自的驱动类实现。
    /// </summary>
    public abstract class AbstractCardDeviceApi
    {
        /// <summary>
        /// 创建读卡器操作
        /// </summary>
        /// <param name="readerType">读卡器型号（如 RF-EYE-U010）</param>
        /// <param name="port">端口（USB 或串口名）</param>
        /// <param name="baudRate">波特率</param>
        protected AbstractCardDeviceApi(string readerType, string port, int baudRate)
        {
            ReaderType = readerType;
            Port = port;
            BaudRate = baudRate;
        }

        /// <summary>
        /// 读卡器型号
        /// </summary>
        public string ReaderType { get; }

        /// <summary>
        /// 端口
        /// </summary>
        public string Port { get; }

        /// <summary>
        /// 波特率
        /// </summary>
        public int BaudRate { get; }

        /// <summary>
        /// 是否空白卡（未写入卡号）。Item1 为 true 表示空白卡；Item2 为说明
        /// </summary>
        /// <param name="isDisConnect">读卡器已断开时置为 true</param>
        public abstract (bool, string) IsEmptyCard(ref bool isDisConnect);

        /// <summary>
        /// 读卡内容（商户编码 + 卡号）。Item1 为是否成功；成功时 Item2 为卡内容，失败时为错误信息
        /// </summary>
        /// <param name="isDisConnect">读卡器已断开时置为 true</param>
        public abstract (bool, string) ReadCardNo(ref bool isDisConnect);

        /// <summary>
        /// 写卡：写入商户编码 + 卡号。Item1 为是否成功；成功时 Item2 为写入的卡号，失败时为错误信息
        /// </summary>
        public abstract (bool, string) WriteCard(string cardNo, string merchantCode);

        /// <summary>
        /// 重置为空白卡（只重置本商户的卡）。Item1 为是否成功；Item2 为说明
        /// </summary>
        public abstract (bool, string) ResetToEmptyCard(string merchantCode);
    }
}
