/*
 * Counts the take-number orders not yet taken and writes the total into ShowText, logging any
 * failure.
 */
using DALLALIN.RMS.Business.Services.TakeNumber;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;

namespace DALLALIN.RMS.POS.Pages.TakeNumber
{
    public partial class TakeNumberShowWaitingComp
    {
        /// <summary>
        /// 取餐号状态筛选：未核销（未取餐）
        /// </summary>
        private const int TakeMeelStatusNotTaken = 1;

        /// <summary>
        /// 查询当前营业日未取餐的取餐单数，更新等待提示；查询出错时保留上次的提示
        /// </summary>
        private async Task SearchTakeNumberList()
        {
            try
            {
                var param = new TakeNumberListParamModel
                {
                    TakeMeelStatusItems = new List<int> { TakeMeelStatusNotTaken },
                    PageNum = 1,
                    PageSize = 1
                };
                await new TakeNumberService().GetTakeNumberOrderList(param);
                // The count is read from param.TotalCount after the call, not from a return value.
                ShowText = $"等待取餐：{param.TotalCount}单";
            }
            catch (Exception ex)
            {
                LogUtil.Error("查询等待取餐单数失败", ex);
            }
        }
    }
}
