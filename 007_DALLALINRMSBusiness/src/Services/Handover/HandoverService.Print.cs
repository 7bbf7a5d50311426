/*
 * Builds the shift-change ticket as a list of label and value fields and hands it to the print
 * service. Header fields come from the shift record and the computed result, followed by one line
 * per business day and payment account from the per-day summaries. The task is then queued and
 * BatchSaveRecord is called on the same PrintService instance.
 */
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Handover;
using DALLALIN.RMS.Print;

namespace DALLALIN.RMS.Business.Services.Handover
{
    public partial class HandoverService
    {
        #region 打印

        /// <summary>
        /// 打印交班单（班次信息、收款汇总、各支付方式金额）
        /// </summary>
        public async Task Print(PosHandoverInfo handoverInfo, HandoverResultViewModel result)
        {
            // Missing input prints nothing and raises no error.
            if (handoverInfo == null || result == null)
            {
                return;
            }

            // The closer's name is filled only when IsClose is 1, and cash due is cash income plus
            // the reserve, so 500 of cash income with a reserve of 200 prints 700.
            var model = new FieldsPrintModel
            {
                TicketName = PrintTicketType.ShiftChange.GetDescription()
            }
            .Add("营业日期", handoverInfo.BusinessDate.ToString("yyyy-MM-dd"))
            .Add("班次", handoverInfo.ShiftName)
            .Add("开班人", handoverInfo.OpenHandoverOperatorName)
            .Add("开班时间", result.BeginTime.ToString("yyyy-MM-dd HH:mm:ss"))
            .Add("交班人", handoverInfo.IsClose == 1 ? handoverInfo.CloseHandoverOperatorName : string.Empty)
            .Add("交班时间", result.EndTime.ToString("yyyy-MM-dd HH:mm:ss"))
            .Add("已结账单数", result.SettledOrderNum.ToString())
            .Add("未结账单数", result.NotSettledOrderNum.ToString())
            .Add("备用金", result.ReserveFee.ToFixedStr())
            .Add("现金收入", result.TotalCashFee.ToFixedStr())
            .Add("应交现金", (result.TotalCashFee + result.ReserveFee).ToFixedStr())
            .Add("营业收入", result.TotalOperatorFee.ToFixedStr())
            .Add("非营业收入", result.TotalNotOperatorFee.ToFixedStr())
            .Add("交班总金额", result.TotalHandoverFee.ToFixedStr());
            // The actual handed-in cash line appears only for a closed shift.
            if (handoverInfo.IsClose == 1)
            {
                model.Add("实交现金", handoverInfo.RealTurnInCashFee.ToFixedStr());
            }

            foreach (var day in result.BusinessDayPayDatas)
            {
                foreach (var pay in day.PayData.PayRecordSummarys)
                {
                    // Each line is labelled with the month-day and account name and shows the
                    // income with the order count in brackets.
                    model.Add($"{day.DataDate:MM-dd} {pay.PaymentAccountTypeName}", $"{pay.IncomeAmount.ToFixedStr()}（{pay.OrderCount}单）");
                }
            }

            var printService = new PrintService();
            // The task is queued before BatchSaveRecord is called, on the same PrintService
            // instance.
            await printService.AddTicketPrintTask(model, PrintTicketType.ShiftChange);
            await printService.BatchSaveRecord();
        }

        #endregion
    }
}
