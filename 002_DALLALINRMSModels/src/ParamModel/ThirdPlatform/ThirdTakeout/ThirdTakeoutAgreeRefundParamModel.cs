namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout
{
    /// <summary>
    /// 外卖同意退单的扩展参数（随操作请求的 ExtendParams 以 json 传给云端）
    /// </summary>
    public class ThirdTakeoutAgreeRefundParamModel
    {
        /// <summary>
        /// 是否打印退菜单
        /// </summary>
        public bool IsPrintRefundDish { get; set; }
    }
}
