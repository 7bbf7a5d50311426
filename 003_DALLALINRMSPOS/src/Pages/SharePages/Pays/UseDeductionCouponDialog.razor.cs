/*
 * Lets the user choose how many units of one deduction coupon to apply to an order, and returns
 * the resulting coupon payment data. On start it works on DeepClone copies of the coupon and the
 * order logic. It also runs a trial use on a further copy to find the maximum usable count. Add,
 * Change and Subtract then edit one coupon pay record, realUsedInfo, inside copyOrderLogic and
 * recalculate amounts. Submit closes the dialog with a deep copy of that record's coupon data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.DeductionCoupon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

public partial class UseDeductionCouponDialog: BaseDialog<UseDeductionCouponDialogResult>
{
    [Parameter]
    public ConsumptionLogic Settle { get; set; }

    [Parameter]
    public DeductionCouponVModel Coupon { get; set; }

    /// <summary>
    /// Working order state that the dialog edits; Settle itself is read only once, during
    /// initialization.
    /// </summary>
    private ConsumptionLogic copyOrderLogic;
    /// <summary>
    /// Trial result whose CouponExtraVm.UsedCouponNum is the upper limit that Add and Change
    /// enforce.
    /// </summary>
    private ConsumptionPayData tryUsedInfo;
    private DeductionCouponVModel coupon;
    /// <summary>
    /// Coupon pay record currently applied to copyOrderLogic, or null when none is applied;
    /// Subtract resets it to null.
    /// </summary>
    private ConsumptionPayData realUsedInfo;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await Invoke(() =>
        {
            this.coupon = ObjectCopyUtil.DeepCloneByEmit(Coupon);
            this.copyOrderLogic = Settle.DeepClone();
            var copyLogic = this.copyOrderLogic.DeepClone();
            // Requests 1000000 coupons on a second copy, so the trial does not touch
            // copyOrderLogic and the returned UsedCouponNum marks the cap.
            tryUsedInfo = copyLogic.TryUseDeductionCoupon(coupon, 100_0000);

            return Task.CompletedTask;
        });

    }

    /// <summary>
    /// 获取抵扣的券的金额总和
    /// </summary>
    /// <returns></returns>
    private decimal GetDeductionAmount()
        => copyOrderLogic.Pays
            .Where(t => t.Pay.Id == realUsedInfo?.Id)
            ?.Sum(t => t.Pay.PaidAmount)
        ?? 0M;

    /// <summary>
    /// Reads UsedCouponNum from the pay whose Id matches realUsedInfo, returning 0 when no such pay
    /// exists.
    /// </summary>
    private int GetDeductionNum(long deductionCouponId)
        => copyOrderLogic.Pays.FirstOrDefault(t => t.Pay.Id == realUsedInfo?.Id)
               ?.Pay?
               .CouponExtraVm?
               .UsedCouponNum
           ?? 0;

    private async Task AddDeductionCoupon(DeductionCouponVModel coupon, int num)
    {
        await Invoke(async () =>
        {
            var oldNum = GetDeductionNum(coupon.DeductionCouponId);
            // Example: with 2 already used, num 1 and a cap of 3, newNum is 3 and is accepted;
            // with a cap of 2 the error shows and nothing changes.
            var newNum = oldNum + num;

            //超过能用的券数量了
            if (newNum > tryUsedInfo.CouponExtraVm.UsedCouponNum)
            {
                await AlertDialog.ShowErrorMessage("无法使用更多的券");
                return;
            }

            //没有则新增
            if (realUsedInfo == null)
            {
                realUsedInfo = copyOrderLogic.TryUseDeductionCoupon(coupon, newNum);
                return;
            }

            //已经有抵用券付款流水
            realUsedInfo.CouponCounts = newNum;
            copyOrderLogic.CalcConsumptionAmount();
        });
    }

    private async Task ChangeDeductionCouponNum(DeductionCouponVModel coupon, int num)
    {
        await Invoke(async () =>
        {
            var newNum = num;

            //超过能用的券数量了
            if (newNum > tryUsedInfo.CouponExtraVm.UsedCouponNum)
            {
                await AlertDialog.ShowErrorMessage("无法使用更多的券");
                // Unlike Add, an over-limit value is clamped rather than rejected; asking for 5
                // with a cap of 3 sets the count to 3.
                newNum = tryUsedInfo.CouponExtraVm.UsedCouponNum;
            }

            //没有则新增
            if (realUsedInfo == null)
            {
                realUsedInfo = copyOrderLogic.TryUseDeductionCoupon(coupon, newNum);
                return;
            }

            //已经有抵用券付款流水
            realUsedInfo.CouponCounts = newNum;
            copyOrderLogic.CalcConsumptionAmount();
        });
    }


    private async Task SubtractDeductionCoupon(DeductionCouponVModel coupon, int num)
    {
        await Invoke(async () =>
        {
            var newNum = GetDeductionNum(coupon.DeductionCouponId);
            newNum -= num;

            //全部移除
            if (newNum <= 0)
            {
                // Example: 1 used minus 1 gives 0, so the whole coupon pay record is dropped
                // instead of keeping a zero count.
                copyOrderLogic.Pays.RemoveAll(t => t.Pay.Id == realUsedInfo?.Id);
                realUsedInfo = null;
                copyOrderLogic.CalcConsumptionAmount();
            }
            else
            {
                realUsedInfo.CouponCounts = newNum;
                copyOrderLogic.CalcConsumptionAmount();
            }

            await Task.CompletedTask;
        });
    }

    public override Task Submit()
    {
        return Invoke(async () =>
        {
            // Rejects submission when no record exists, its coupon count is zero, or it pays
            // nothing.
            if (realUsedInfo == null || realUsedInfo.CouponExtraVm.UsedCouponNum == 0 || realUsedInfo.PaidAmount == decimal.Zero)
            {
                await AlertDialog.ShowErrorMessage("请选择抵用券");
                return;
            }

            await this.Close(new UseDeductionCouponDialogResult()
            {
                PayCouponResult = ObjectCopyUtil.DeepCloneByEmit(realUsedInfo.CouponExtraVm)
            });
        });

    }
}
