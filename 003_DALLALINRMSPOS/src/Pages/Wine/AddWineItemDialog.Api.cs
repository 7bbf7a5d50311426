using DALLALIN.RMS.Business.Apis;

namespace DALLALIN.RMS.POS.Pages.Wine
{
    public partial class AddWineItemDialog
    {
        /// <summary>
        /// 存酒商品菜单接口
        /// </summary>
        private readonly WineDishMenuApi _wineDishMenuApi = new WineDishMenuApi();
    }
}
