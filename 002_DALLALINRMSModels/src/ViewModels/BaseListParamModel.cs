namespace DALLALIN.RMS.Models.ViewModels
{
    public class BaseListParamModel
    {
        /// <summary>
        /// 页大小
        /// </summary>
        public int PageSize { get; set; } = 20;

        /// <summary>
        /// 页码
        /// </summary>
        public int PageNum { get; set; } = 1;
    }
}
