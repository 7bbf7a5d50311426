/*
 * Base class for second-screen pages. The configuration and the data currently shown arrive as
 * cascading parameters from an enclosing component. Derived pages read these values in their own
 * lifecycle methods and override the empty render tree.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    public class BaseSecondScreenPage : DALLALIN.RMS.POS.Components.Cores.BaseComponent
    {
        /// <summary>
        /// 当前显示的配置信息
        /// </summary>
        [CascadingParameter]
        protected SecondScreenConfig CurrentSecondScreenConfig { get; set; }
        /// <summary>
        /// 客显当前显示的成员
        /// </summary>
        [CascadingParameter]
        protected SecondScreenMsgData CurrentShowData { get; set; }

        protected ConsumptionLogic AmountLogic
        {
            get
            {
                // Returns null while no display data has cascaded in, so callers must handle a
                // null result.
                return CurrentShowData?.AmountLogic;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
        }
    }
}
