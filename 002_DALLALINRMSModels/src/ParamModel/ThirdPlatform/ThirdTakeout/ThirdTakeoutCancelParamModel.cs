namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout
{
    /// <summary>
    /// 外卖拒单的扩展参数（随操作请求的 ExtendParams 以 json 传给云端）：拒单原因
    /// </summary>
    public class ThirdTakeoutCancelParamModel
    {
        /// <summary>
        /// 原因编码（平台的取消原因编码，自定义原因时为空）
        /// </summary>
        public string ReasonCode { get; set; }

        /// <summary>
        /// 原因文字
        /// </summary>
        public string ReasonText { get; set; }
    }
}
