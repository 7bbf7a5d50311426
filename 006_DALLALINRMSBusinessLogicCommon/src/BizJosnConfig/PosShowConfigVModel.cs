namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig
{
    /// <summary>
    /// 展示配置（system_config 表 PosShowConfig 键的JSON）
    /// </summary>
    public class PosShowConfigVModel
    {
        /// <summary>POS菜品展示方案ID</summary>
        public long PosDishShowPlanId { get; set; }
    }
}
