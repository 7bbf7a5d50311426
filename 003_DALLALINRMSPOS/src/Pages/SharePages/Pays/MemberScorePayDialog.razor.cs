/*
 * A Blazor dialog lets staff pay part of an order with member card points. On initialization it
 * loads the member card for the order's card id, looks up the point-use rule for the card's level,
 * and computes the largest usable points and the amount they deduct. Editing the points input
 * recomputes the deduction. Submit checks the input and the amount, verifies the member when the
 * order logic requires a password, then passes the result to the caller through OnSubmit.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

public partial class MemberScorePayDialog : BaseDialog<DialogResult>
{
    private decimal maxCanUseScore;
    private decimal currentDeductAmount;
    private string useScores = "0";
    private CardLevelScoreCashOffsetConfig scoreUseRule;
    private CardDetailVModel? card;
    private DallalinInput? inputComp;

    [Parameter]
    public ConsumptionService Service { get; set; }

    [Parameter]
    public BiPaymentPatternInfo CurrentPay { get; set; }

    [Parameter]
    public Func<MemberScorePayEventArgs, Task> OnSubmit { get; set; }

    private BusinessLogicCommon.OrderAmountLogic.ConsumptionLogic Settle => Service.OrderLogic;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await LoadCardPayInfo();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        
        if (firstRender)
        {
            // Runs on the first render only. After the short wait, all text in the input is
            // selected, so typing replaces the prefilled points.
            await Task.Delay(100);
            if (inputComp != null)
            {
                await inputComp.SelectAllTextAsync();
            }
        }
    }

    private async Task OnBeforSendKey()
    {
        await this.Invoke(async () =>
        {
            // When the JavaScript check returns false, the points input takes focus before the key
            // is sent.
            if (!await JSRuntime.InvokeAsync<bool>("isTextFoucs"))
            {
                await inputComp!.FocusAsync();
            }
        });
    }

    private Task LoadCardPayInfo()
    {
        return this.InvokeInLoadingWithLoadingTimer(async () =>
        {
            card = await new MemberApi().GetMemberCardById(Settle.CardInfo.CardId);

            // With no card, the dialog shows an error and closes with DialogResult.Yes. The rule
            // and amounts are then never computed.
            if (card == null)
            {
                await AlertDialog.ShowErrorMessage("无法获取到会员卡信息");
                await Close(DialogResult.Yes);
                return;
            }

            scoreUseRule = DataCache.Instance.GetScoreUseRuleByLevelId(card.LevelId);
            maxCanUseScore = Settle.MaxCanUseScore(card, scoreUseRule);
            currentDeductAmount = Settle.GetScoreDeductAmount(card, maxCanUseScore, scoreUseRule);
            
            // 初始化为最大可用积分
            useScores = Settle.GetUsedScoreByAmount(currentDeductAmount, scoreUseRule).ToStr();
        });
    }

    private Task PayScoreChanged()
    {
        // ToInt turns non-numeric text into 0, so such input gives the amount for zero points. A
        // negative number leaves the previous amount unchanged.
        if (useScores.ToInt(defaultValue: 0) >= 0)
        {
            currentDeductAmount = Settle.GetScoreDeductAmount(card, useScores.ToInt(defaultValue: 0), scoreUseRule);
        }

        return Task.CompletedTask;
    }

    public override Task Submit()
    {
        return this.Invoke(async () =>
        {
            // Empty text, non-numeric text and zero all reach this branch, because each parses to
            // 0.
            if (useScores.IsNullOrWhiteSpace() || useScores.ToInt(defaultValue: 0) == 0)
            {
                await AlertDialog.ShowErrorMessage("请输入要抵扣的积分");
                return;
            }

            if (currentDeductAmount <= 0)
            {
                await AlertDialog.ShowErrorMessage("无法抵扣到金额");
                return;
            }

            // SetHasMemberChecked is called only after a successful verification, and it runs
            // under the loading indicator.
            if (ConsumptionService.ScorePayNeedCheckPassword(Settle))
            {
                if (!await UIHelper.VerifyMemberAsset(AlertDialog, card, includedPhone: false))
                {
                    return;
                }

                await this.InvokeInLoadingWithLoadingTimer(async () =>
                {
                    await Service.SetHasMemberChecked();
                });
            }

            await OnSubmit(new MemberScorePayEventArgs()
            {
                Card = card!,
                OperatorId = LocalData.CurrentStaffId!,
                OperatorName = LocalData.CurrentStaffName!,
                PayAmount = currentDeductAmount,
                Sender = this,
                UsedScore = useScores.ToInt(defaultValue: 0)
            });
        });
    }
}

/// <summary>
/// Carries the points used, the amount they pay, the dialog that sent them and the card. Card has
/// an internal setter, so only this assembly can assign it.
/// </summary>
public class MemberScorePayEventArgs : BasePayEventArgs
{
    public decimal UsedScore { get; set; }

    public decimal PayAmount { get; set; }

    public MemberScorePayDialog Sender { get; set; }

    public CardDetailVModel Card { get; internal set; }
}
