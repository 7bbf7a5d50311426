namespace HF_ReaderLib
{
    /// <summary>
    /// 操作结果枚举
    /// </summary>
    enum ResultCodeEnum
    {
        /// <summary>
        /// 成功操作
        /// </summary>
        Success = 0,

        /// <summary>
        /// 操作失败
        /// </summary>
        Fail = -1,

        /// <summary>
        /// 不支持该功能
        /// </summary>
        Nonsupport = -2,

        /// <summary>
        /// 没有标签
        /// </summary>
        NoTag = -3,

        /// <summary>
        /// 标签锁定
        /// </summary>
        TagIsLock = -4,

        /// <summary>
        /// 获取随机数错误
        /// </summary>
        GetRandomNumberError = -5,

        /// <summary>
        /// 密码验证失败
        /// </summary>
        PasswordValidateFail = -6,

        /// <summary>
        /// 信号干扰
        /// </summary>
        SignalInterference = -7,

        /// <summary>
        /// 超时
        /// </summary>
        TimeOut = -8,

        /// <summary>
        /// 未知
        /// </summary>
        Unknow = -9,
    }

    /// <summary>
    /// Numbers are not in declaration order: WriteAFI is 14 while UnKnow and Null take 12 and 13,
    /// so new members must avoid reusing any existing value.
    /// </summary>
    internal enum HFReaderExceptionType
    {
        Open = 0,
        Close = 1,
        GetInformation = 2,
        Inventory = 3,
        WriteSingleBlock = 4,
        ReadSingleBlock = 5,
        WriteMultiBlock = 6,
        ReadMultiBlock = 7,
        WriteDSFID = 8,
        LockDSFID = 9,
        SetEAS = 10,
        ResetEAS = 11,
        WriteAFI = 14,
        /// <summary>
        /// Kept at 12 even though it follows WriteAFI, so code that stores or compares the numeric
        /// value stays consistent.
        /// </summary>
        UnKnow = 12,
        Null = 13,        
    }
}
