namespace DALLALIN.RMS.POS.Cores.Models
{
    /// <summary>
    /// The name and enabled state of a function button on the ordering screen.
    /// </summary>
    public class OrderDishFuncDisplayVModel
    {
        /// <summary>
        /// 功能名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Enabled { get; set; }
    }
}
