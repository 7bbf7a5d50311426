using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizDataClient;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.BusinessLogicCommon.BizModel;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Model.Shop.Dishes;
using Flurl.Http.Content;
using Newtonsoft.Json;
using DALLALIN.RMS.Common.Dto.Response;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Dto;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

[ModuleAutoLoader("Pages/ShopSetting/CashRegister/EMenuDesignPage.razor.js", JSObjectReference = true)]
public partial class EMenuDesignPage : BaseDialog<string>
{
}
