namespace HF_ReaderLib
{
    /// <summary>
    /// Reader事件监听
    /// </summary>
    public interface HF_ReaderLib_Listener
    {
        /// <summary>
        /// 发送协议字符串
        /// </summary>
        /// <param name="sendProtocol"></param>
        void OnSendProtocol(string sendProtocol);

        /// <summary>
        /// 发送协议字节数组
        /// </summary>
        /// <param name="sendProtocol"></param>
        void OnSendProtocol(byte[] sendProtocol);

        /// <summary>
        /// 收到协议字符串
        /// </summary>
        /// <param name="receiveProtocol"></param>
        void OnReceiveProtocol(string receiveProtocol);

        /// <summary>
        /// 收到协议字节数组
        /// </summary>
        /// <param name="receiveProtocol"></param>
        void OnReceiveProtocol(byte[] receiveProtocol);
    }
}
