/*
 * Second-screen order panel that, on initialization, loads this terminal's local config by device
 * serial and reads the weight-display flag from the current second-screen ordering config. Each
 * parameter update then forces a re-render.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Cores;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    public partial class RightOrderInfoComp:BaseSecondScreenPage
    {
        #region 页面变量

        /// <summary>
        /// Stays false unless the ordering config lookup in OnInitializedAsync succeeds.
        /// </summary>
        bool isShowWeigth = false;
        PosLocalConfigVModel localConfig = new PosLocalConfigVModel();
        #endregion


        #region 生命周期事件
        /// <summary>
        /// 模板初始化完成后触发
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();



            // Exceptions are swallowed, so fields keep whatever was assigned before the failure.
            try
            {
                #region 加载POS终端配置信息
                localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());

                isShowWeigth = CurrentSecondScreenConfig.OrderingConfigObj.IsShowWeight;
                #endregion


            }
            catch {

            
            }

        }



        protected override async Task OnParametersSetAsync()
        {

            await base.OnParametersSetAsync();

             // Re-renders after every parameter update.
             StateHasChanged();
        }


        #endregion;
    }
}
