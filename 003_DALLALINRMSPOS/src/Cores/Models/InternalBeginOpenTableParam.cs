namespace DALLALIN.RMS.POS.Cores.Models
{
    /// <summary>
    /// Options that steer what the begin-open-table flow does after opening.
    /// </summary>
    public class InternalBeginOpenTableParam
    {
        /// <summary>
        /// 默认 false。true就是 开桌页面，点击开桌按钮后，执行开桌即可，不需要再进行其他操作。
        /// </summary>
        public bool OnlyOpenTable { get; set; }

        /// <summary>
        /// 默认false，就是没特殊情况时，data为false；使用场景：当前菜式点单太匆忙，忘记开桌就菜式点单操作，后续补的开桌操作时为true。
        /// 区别参数：  OnlyOpenTable = false
        /// </summary>
        public bool TableShare { get; set; }

        /// <summary>
        /// 默认 0。上次"菜式点单"操作时，保存的菜单id；只有OnlyOpenTable = false 时才有；
        /// </summary>
        public long PreOrderMenuId { get; set; }
    }
}
