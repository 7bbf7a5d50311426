/*
 * Confirms what happens to leftover deposit at checkout and then carries it out: each deposit line
 * is either refunded to the customer or transferred to shop income, as ParamModel.IsOnlyTransfer
 * decides. Submit checks the permission for the chosen mode. For each item in ParamModel.Items it
 * calls DepositService.DepositOrderRefundAsync under a new trade number, and queues a refund
 * ticket through OnRefundPrint when a refund succeeds. When a refund call fails unexpectedly, it
 * falls back to a status query by that same trade number. The collected responses are handed back
 * through Close once the loop ends.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Deposit;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Deposit
{
    public class DepositRefundOrTransferDialog : BaseDialog<List<DepositRefundResponseModel>>
    {
        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string CssScope = "b-0ribg2r1zu";

        /// <summary>
        /// 参数实体对象
        /// </summary>
        [Parameter]
        public DepositOrderRefundAndTransferParamModel? ParamModel { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }


        public override async Task Close()
        {
            await base.Close();
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <returns></returns>
        public async override Task Submit()
        {
            // Only the permission that matches the mode can stop submission: PosOperateType.订金多退损失
            // in refund mode, PosOperateType.订金转结 when IsOnlyTransfer is set. A failed check
            // returns before any service call is made.
            if (!await RightVerifyPower(PosOperateType.订金多退损失, 0, "", null, null) && !ParamModel.IsOnlyTransfer)
                return;
            if (!await RightVerifyPower(PosOperateType.订金转结, 0, "", null, null) && ParamModel.IsOnlyTransfer)
                return;

            // The whole item loop runs inside one loading wrapper, so the dialog closes only after
            // every item has been tried.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // One service instance serves every item and also the fallback status query.
                var depositService = new DepositService();
                var result = new DepositRefundResponseModel();

                var totalRes = new List<DepositRefundResponseModel>();
                // Items are handled one after another, and a service failure on one item is caught
                // inside the loop body before moving to the next.
                foreach (var item in ParamModel.Items)
                {
                    //多退或转结统一使用一个TradeNo关联
                    string refundTradeNo = $"{200}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}";
                    // The trade number built above is new for each item (200, then the shop code,
                    // then a snowflake id; shop code S01 and id 987 give 200S01987). The status
                    // query below reuses it. isError marks a failure whose outcome is unknown.
                    bool isError = false;
                    try
                    {
                        // Exactly one of RefundAmount and TransferAmount carries the item amount.
                        // With OperationAmount 50, refund mode sends 50 and 0, and transfer mode
                        // sends 0 and 50.
                        result = await depositService.DepositOrderRefundAsync(new DepositOrderRefundParamModel
                        {
                            BusinessId = item.BusinessId,
                            RefundAmount = ParamModel.IsOnlyTransfer ? 0 : item.OperationAmount,
                            TransferAmount = ParamModel.IsOnlyTransfer ? item.OperationAmount : 0,
                            OperationAmount = item.OperationAmount,
                            IsOnlyRefund = false,
                            TradeNo = refundTradeNo,
                            Remark = "结账时退还多付的订金"
                        });

                        totalRes.Add(result);

                        // Only a successful refund prints a ticket here. Transfers and refund
                        // statuses other than SUCCESS move to the next item with isError still
                        // false, so no status query is made for them.
                        if (result.PayStatus == PayStatus.SUCCESS && !ParamModel.IsOnlyTransfer)
                        {
                            await OnRefundPrint(result);
                        }
                        else
                        {    //成功等待回调通知处理
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A MessageException shows its message and does not trigger the status
                        // query. The line is then left with no response in totalRes. Any other
                        // exception means the refund may or may not have gone through.
                        if (ex is not MessageException)
                        {
                            isError = true;
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage(ex.Message);
                        }
                    }

                    // The status query runs only in refund mode after a failure that was not a
                    // MessageException. A failed transfer gets no query and adds no response.
                    if (!ParamModel.IsOnlyTransfer && isError)
                    {   //退款状态的不确定，调用退款查询接口
                        try
                        {
                            result = await depositService.DepositOrderRefundSearchAsync(refundTradeNo);
                            totalRes.Add(result);
                        }
                        catch (Exception ex)
                        {
                            // A failed query is still recorded as a response carrying only the
                            // error text, so the returned list has an entry for that line.
                            result = new DepositRefundResponseModel { ErrMsg = ex.Message };
                            totalRes.Add(result);
                        }
                        // Printing after the query covers a refund that went through even though
                        // the first call threw.
                        if (result.PayStatus == PayStatus.SUCCESS)
                        {   //退款成功
                            await OnRefundPrint(result);
                        }
                    }
                }

                // The list can be empty or shorter than Items, because a MessageException failure
                // adds nothing for its line.
                await Close(totalRes);
            });
        }


        /// <summary>
        /// 退款成功打印
        /// </summary>
        /// <param name="depositRefundResponse"></param>
        /// <returns></returns>
        private Task OnRefundPrint(DepositRefundResponseModel depositRefundResponse)
        {
            // Queues a ticket of type 押金退款单 with the shop name, table names, deposit number,
            // reason and current operator. BatchSaveRecord then saves the print records.
            return InvokeInLoadingWithLoadingTimer(async () =>
            {
                var printService = new PrintService();

                // Both pay records use the response's RefundAmount: the first as the total, the
                // second under the payment pattern name. A refund of 30 therefore shows 30 in both
                // records.
                await printService.AddTicketPrintTask(new RefundDepositPrintModel
                {
                    OrgName = ShopConfig.Instance.ShopName,
                    TableNo = ParamModel.TableNames,
                    DepositNumber = depositRefundResponse.BusinessNumber,
                    DepositType = BusinessType.订金.GetDescription(),
                    RefundReason = depositRefundResponse.RefundReason,
                    OperatorName = ServiceContext.Current.User.DisplayName,
                    PayRecords =
                    [
                        new() { PayTotalAmount = depositRefundResponse.RefundAmount.DecimalToStr() },
                        new()
                        {
                            PaymentPatternName = depositRefundResponse.PaymentPatternName,
                            PayAmount = depositRefundResponse.RefundAmount.DecimalToStr()
                        }
                    ]
                }, PrintTicketType.押金退款单);

                await printService.BatchSaveRecord();
            });
        }

        /// <summary>
        /// 界面
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Renders a header with the remaining deposit, one row per item with its payment
            // pattern and amount, a tip about manual handling, and cancel and confirm buttons.
            // Sequence numbers are fixed literals, so every row in the loop reuses 28 to 38.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-modal--confirm deposit-modal");
            builder.AddAttribute(2, "data-flag", nameof(DepositRefundOrTransferDialog));
            builder.AddAttribute(3, CssScope);

            //标题
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-modal__title");
            builder.AddAttribute(9, CssScope);
            builder.OpenElement(10, "p");
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "订单存在未消费完的订金 ");
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "style", "color: #F47623;");
            builder.AddAttribute(15, CssScope);
            // F2 gives two decimals, so 12.5 shows as 12.50; item amounts further down are
            // rendered without a format string.
            builder.AddContent(16, ParamModel.RemainAmount.ToString("F2"));
            builder.CloseElement();
            builder.AddMarkupContent(17, " 元，");
            builder.CloseElement();
            builder.OpenElement(18, "p");
            builder.AddAttribute(19, CssScope);
            builder.AddMarkupContent(20, "按照配置");
            // The header wording and both tip fragments switch on IsOnlyTransfer, matching the
            // mode Submit uses.
            builder.AddContent(21, ParamModel.IsOnlyTransfer ? "转结为店内收入" : "将退还给顾客");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //订金明细
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "m-modal__body");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "deposit-details");
            builder.AddAttribute(27, CssScope);
            foreach (var item in ParamModel.Items)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "deposit-details__item");
                builder.AddAttribute(30, CssScope);
                builder.OpenElement(31, "label");
                builder.AddAttribute(32, CssScope);
                builder.AddContent(33, item.PaymentPatternName);
                builder.AddMarkupContent(34, "：");
                builder.CloseElement();
                builder.OpenElement(35, "span");
                builder.AddAttribute(36, CssScope);
                builder.AddMarkupContent(37, "¥");
                builder.AddContent(38, item.OperationAmount);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "deposit-tips");
            builder.AddAttribute(41, CssScope);
            builder.AddMarkupContent(42, "注：如果");
            builder.AddContent(43, ParamModel.IsOnlyTransfer ? "转结" : "退款");
            builder.AddMarkupContent(44, "失败，可稍后在「订金」-「订金明细」中手动");
            builder.AddContent(45, ParamModel.IsOnlyTransfer ? "转结" : "退款");
            builder.CloseElement();
            builder.CloseElement();

            //按钮
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "m-modal__footer");
            builder.AddAttribute(48, CssScope);
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(51, CssScope);
            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "class", "m-modal__btn m-modal__btn--default");
            // The Func<Task> cast picks the parameterless Close overload, so cancel closes without
            // a result list, while 我知道了 runs Submit.
            builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
            builder.AddAttribute(55, CssScope);
            builder.AddMarkupContent(56, "取消");
            builder.CloseElement();
            builder.OpenElement(57, "button");
            builder.AddAttribute(58, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Submit));
            builder.AddAttribute(60, CssScope);
            builder.AddMarkupContent(61, "我知道了");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
