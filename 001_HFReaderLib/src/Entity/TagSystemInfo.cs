namespace HF_ReaderLib.Entity
{
    /// <summary>
    /// 标签系统信息
    /// </summary>
    public class TagSystemInfo
    {
        /// <summary>
        /// 标签UID号
        /// </summary>
        public string TagUID
        { set; get; }

        /// <summary>
        /// 标签DSFID号
        /// </summary>
        public string DSFID
        { set; get; }

        /// <summary>
        /// 标签AFI号
        /// </summary>
        public string AFI
        { set; get; }

        /// <summary>
        /// 标签内存块数
        /// </summary>
        public string MEM_N
        { set; get; }

        /// <summary>
        /// 标签内存块大小
        /// </summary>
        public string MEM_Size
        { set; get; }

        /// <summary>
        /// 标签IC型号
        /// </summary>
        public string IC_Ref
        { set; get; }
    }
}
