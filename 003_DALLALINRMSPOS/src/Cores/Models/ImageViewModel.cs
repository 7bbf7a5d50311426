namespace DALLALIN.RMS.POS.Cores.Models
{
    /// <summary>
    /// 菜品图片视图模型
    /// </summary>
    public class ImageViewModel
    {
        /// <summary>
        /// 菜品Id
        /// </summary>
        public long DishId {  get; set; }

        /// <summary>
        /// 按图片名称
        /// </summary>
        public string FileName { get; set; }

    }
}
