/*
 * Runs a dialog that adjusts a member card's points up or down and closes with true once the
 * change goes through. On start it creates RequestData for CardId and loads the card details.
 * After the first render it selects the input's text. OnChangeIsStored sets the direction.
 * OnSubmit checks that the score is positive, then passes Increase or Decrease to OnChange.
 * OnChange checks the operator's permission and uses the isExcuting flag to block a second submit.
 * It then builds a new request from the loaded card and from RequestData's Score and Remark, and
 * calls the score-change service.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.Enums.Member;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Handover;

namespace DALLALIN.RMS.POS.Pages.Member;

/// <summary>
/// 积分调整弹窗
/// </summary>
public partial class MemberCardScoreChangeDialog: BaseDialog<bool>
{
    #region DI
    /// <summary>
    /// Component reference used for focusing and selecting text; it can still be null, so
    /// OnAfterRenderAsync checks it before use.
    /// </summary>
    DallalinInput inputComp;
    #endregion

    #region 入参
    /// <summary>
    /// 会员卡卡号
    /// </summary>
    [Parameter]
    public long CardId { get; set; }
    #endregion

    #region 视图内参
    /// <summary>
    /// 充值卡信息
    /// </summary>
    CardDetailVModel CardInfo { get; set; } = new CardDetailVModel();

    /// <summary>
    /// 请求参数
    /// </summary>
    MemberCardScoreChangeParamModel RequestData { get; set; } = new MemberCardScoreChangeParamModel();

    /// <summary>
    /// 是否存储  true:存储 false:扣费
    /// </summary>
    public bool IsStored { get; set; }

    /// <summary>
    /// 是否正在执行，经验数据库的 防止 短时间重复操作
    /// </summary>
    bool isExcuting = false;
    #endregion

    #region 方法
    protected override async Task OnInitializedAsync()
    {
        //请求参数默认值
        RequestData = new MemberCardScoreChangeParamModel() { CardId = CardId };

        //返回默认值
        await InvokeInLoading<bool>(async ()=> {
            //获取会员卡详情 
            CardInfo = await new MemberApi().GetMemberCardById(CardId);
            // The returned true only satisfies the helper's result type; CardInfo is the real
            // output.
            return true;
        });
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            //渲染完成之后让文本框选中
            await Task.Delay(100);
            // Runs only on the first render, after a 100 ms delay, and only when the input
            // reference is set.
            if (inputComp != null)
                await inputComp.SelectAllTextAsync();
        }
    }

    /// <summary>
    /// 键盘事件 执行之前
    /// </summary>
    /// <returns></returns>
    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            //因为键盘事件不会触发文本框的 get 事件，所以在执行完成后让文本框 获取焦点
            var isFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            // Refocuses the input only when the script reports that no text box has focus, so an
            // already focused box is left alone.
            if (!isFocus)
            {
                await inputComp.FocusAsync();
            }
        });
    }

    public Task OnChangeIsStored(bool isStored)
    {
        // Only stores the flag; OnSubmit reads it later to pick Increase (true) or Decrease
        // (false).
        IsStored = isStored;
        return Task.CompletedTask;
    }

    public async Task OnSubmit()
    {
        // This early check means a zero or negative score never reaches the permission prompt in
        // OnChange.
        if (RequestData.Score <= 0)
        {
            await AlertDialog.ShowErrorMessage("请输入要调整的积分");
            return;
        }
        if (IsStored)
        {
            //增加
            await OnChange(MemberCardBalanceChangeType.Increase);
        }
        else
        {
            //扣费
            await OnChange(MemberCardBalanceChangeType.Decrease);
        }
    }
    /// <summary>
    /// 增加或减少  
    /// </summary>
    /// <param name="changeType">增加或扣减</param>
    /// <returns></returns>
    private async Task<MemberBalanceChangeResponse> OnChange(MemberCardBalanceChangeType changeType)
    {
        return await Invoke<MemberBalanceChangeResponse>(async () =>
        {
            //积分调整权限验证
            if (!await RightVerifyPower(PosOperateType.MemberOperation_积分调整))
                return null;
            // Checked again because OnChange runs its own validation, separate from OnSubmit.
            if (RequestData.Score <= 0)
            {
                await AlertDialog.ShowErrorMessage($"变更积分必须大于0！");
                return null;
            }

            // A click that arrives while a change is still running returns here without sending a
            // second request.
            if (isExcuting)
            {
                return null;
            }

            // Only sets the trade number prefix: Increase uses Recharge's numeric value and
            // Decrease uses Cost's. The request itself always carries MemberScoreChange.
            BusinessType businessType = changeType == MemberCardBalanceChangeType.Increase ? BusinessType.Recharge : BusinessType.Cost;
            // Set before the request is built and sent. It is cleared only by the callback given
            // to the loading helper.
            isExcuting = true;
            // A new object is sent instead of RequestData. Payment fields are left at defaults,
            // and the trade number is the type value, then the shop code, then a new snowflake id.
            MemberCardScoreChangeParamModel request = new MemberCardScoreChangeParamModel()
            {
                BusinessType = BusinessType.MemberScoreChange,
                PaymentPatternId = default,
                PaymentPatternName = String.Empty,
                PaymentPatternType = default,
                PaymentAccountType = default,
                TradeNo = $"{(int)businessType}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
                BusinessDate = DataCache.Instance.CurrentBusinessDate,
                HandoverId = await HandoverService.GetCurrentHandoverIdAsync(),

                BarCode = String.Empty,
                BusinessId = default,
                CardId = CardInfo.CardId,
                OperationAmount = default,
                JhfMerchantCode = String.Empty,
                Remark = RequestData.Remark,
                Score = RequestData.Score,
            };

            // The 200 and the callback that clears isExcuting go to the loading helper. The flag
            // stays set until the helper invokes that callback.
            var success = await InvokeInLoadingWithLoadingTimer(async () =>
            {
                //调用增加或减少接口
                await new BalanceChangeService().ScoreChangeAsync(changeType == MemberCardBalanceChangeType.Increase, request);
                return true;
            },"加载中，请稍候...", null, () =>
            {
                isExcuting = false;
                return Task.CompletedTask;
            }, 200);

            if (success)
            {
                // Closing with true reports a successful adjustment to the code that opened the
                // dialog.
                await Close(true);
            }
            // Every path returns null, and OnSubmit ignores the result.
            return null;
        });
    }

    #endregion
}
