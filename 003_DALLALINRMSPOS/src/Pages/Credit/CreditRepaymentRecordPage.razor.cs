/*
 * Shows a paged list of credit transactions for a date range, filtered by a customer phone keyword
 * and a transaction type, and opens detail and reversal dialogs for single rows. ParamModel is the
 * query state that all searches share. Initialization fills it with the current business date, and
 * each later type change or page change edits it before calling OnSearch. OnSearch copies the date
 * range into ParamModel and fetches rows and per-type counts in one CreditApi call. A repayment
 * reversal first checks permission, then opens a confirmation dialog, and refreshes the list only
 * when that dialog returns Yes.
 */
using System;
using System.Collections.Generic;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Order;
using DALLALIN.RMS.POS.WinForms.Controls;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Credit
{
    [Microsoft.AspNetCore.Components.Route("/credit-record-list")]
    public partial class CreditRepaymentRecordPage : DALLALIN.RMS.POS.Components.Cores.BasePage
    {
        /// <summary>
        /// Holds TranscationPageList.TotalCount after each search, and stays 0 until the first
        /// search finishes.
        /// </summary>
        int totalCount = 0;
        /// <summary>
        /// Kept between searches, so the page number and transaction type carry over; OnSearch only
        /// overwrites the dates and sometimes the page.
        /// </summary>
        CreditTransactionListParamModel ParamModel = new CreditTransactionListParamModel();
        /// <summary>
        /// 交易类型数量
        /// </summary>
        public List<CreditTransactionListSummaryResponseModel.TransactionTypeCountItem> TypeCountList { get; set; } = new List<CreditTransactionListSummaryResponseModel.TransactionTypeCountItem>();


        /// <summary>
        /// 挂账客户手机号
        /// </summary>
        [Parameter]
        public string CustomerPhone { get; set; }



        /// <summary>
        /// 挂账客户信息
        /// </summary>
        CreditCustomerListViewModel Customer { get; set; }


        /// <summary>
        /// OnSearch reads Start and End from here on every call, so an edited range takes effect at
        /// the next search.
        /// </summary>
        DateTimeRangeValue DateRange = new DateTimeRangeValue();

        /// <summary>
        /// 明细列表
        /// </summary>
        DALLALIN.RMS.BusinessLogicCommon.Models.PagedList<CreditTransactionListViewModel> TranscationPageList { get; set; }

        /// <summary>
        /// 挂账统计截止时间，默认截止今天
        /// </summary>
        DateTime MaxDate = DataCache.Instance.CurrentBusinessDate;

        protected override async Task OnInitializedAsync()
        {
            // 初始化查询条件
            DateRange.Start = DataCache.Instance.CurrentBusinessDate;
            // Start and End are both set to the business date, so the first query covers a single
            // business day.
            DateRange.End = DataCache.Instance.CurrentBusinessDate;

            // EndTime goes through the same ToDateMaxString().ToDateTime() conversion that
            // OnSearch uses, so the first OnSearch finds the dates unchanged and keeps the page
            // number.
            ParamModel = new CreditTransactionListParamModel
            {
                BeginTime = DateRange.Start,
                EndTime = DateRange.End.ToDateMaxString().ToDateTime(),
                SearchKeyWord = CustomerPhone,
                TransactionType = CreditTransactionType.All,
            };

            // Loads the first page of results before the base class initialization runs.
            await OnSearch();
            await base.OnInitializedAsync();
        }



        /// <summary>
        /// 明细搜索条件改变
        /// </summary>
        /// <returns></returns>
        async Task OnSearch()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The converted end time is computed once, so the change check and the assignment
                // below use the same value.
                var endTime = this.DateRange.End.ToDateMaxString().ToDateTime();
                // A new date range has a different result count, so paging restarts at page 1.
                if (ParamModel.BeginTime != this.DateRange.Start || ParamModel.EndTime != endTime)
                {
                    ParamModel.PageNum = 1;
                }
                ParamModel.BeginTime = this.DateRange.Start;
                ParamModel.EndTime = endTime;
                // A single response carries both the page of rows and the per-type counts, so the
                // list and the type tabs refresh together.
                var response = await new CreditApi().GetCreditTransactionListAsync(ParamModel);
                this.TranscationPageList = response.PagedList;

                this.TypeCountList = response.TypeCountList;

                totalCount = TranscationPageList.TotalCount;
            });
        }

        /// <summary>
        /// Picks the label for a row's payment column. 挂账 and 撤销挂账 return fixed text, while 还款 and
        /// 还款撤销 return the payment pattern name passed in. Any other type, such as All, returns an
        /// empty string.
        /// </summary>
        private string ShowPaymentPatternName(CreditTransactionType type, string paymentPatternName)
        {
            switch (type)
            {
                case CreditTransactionType.挂账:
                    return "挂账";
                case CreditTransactionType.撤销挂账:
                    return "撤销挂账";
                case CreditTransactionType.还款:
                    return paymentPatternName;
                case CreditTransactionType.还款撤销:
                    return paymentPatternName;
                default:
                    return "";
            }
        }

        /// <summary>
        /// 交易类型改变
        /// </summary>
        /// <param name="type">交易类型</param>
        private async Task OnTransactionTypeChange(CreditTransactionType type)
        {
            ParamModel.TransactionType = type;
            // The page goes back to 1 because a different type filter changes the result count,
            // and the old page number could fall past the end.
            ParamModel.PageNum = 1;
            await OnSearch();
        }

        async Task ViewDetails(CreditTransactionListViewModel item)
        {
            // 挂账 and 撤销挂账 rows open the full-screen OrderIndexDialog for the row's consumption
            // number. Every other type opens the repayment detail dialog, keyed by the record id
            // and the customer id.
            if (item.TransactionType == CreditTransactionType.挂账 || item.TransactionType == CreditTransactionType.撤销挂账)
            {
                DialogCompOption dialogCompOption = new DialogCompOption()
                {
                    Title = "",
                    Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
                    FullScreen = true,
                    ModalClass = "m-bs-fullscreen-modal",
                    ComponentParamters = new Dictionary<string, object>(),
                    OnShownAsync = async (currentDialog) =>
                    {
                        // Acts only when the shown component is an OrderIndexDialog, and then
                        // selects tab "1" with this row's ConsumptionNumber.
                        if (currentDialog is OrderIndexDialog dialog)
                        {
                            dialog.SetTabIndex("1", item.ConsumptionNumber);
                        }
                        // The callback does no asynchronous work, so it returns an already
                        // completed task to fit the async delegate.
                        await Task.CompletedTask;
                    }
                };
                await AlertDialog.ShowDialog<OrderIndexDialog, DialogResult>(dialogCompOption);
            }
            else
            {
                DialogCompOption dialogCompOption = new DialogCompOption()
                {
                    Title = "挂账还款详情",
                    ModalClass = "m-bs-custom-modal m-bs-custom-modal--right",
                    IsKeyboard = true,
                    Size = BootstrapBlazor.Components.Size.Large,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        { "TransactionRecordId", item.Id },
                        { "CustomerId", item.CreditCustomerId },
                    },
                };
                await AlertDialog.ShowDialog<CreditRepaymentRecordDetailDialog, DialogResult>(dialogCompOption);
            }

        }
        /// <summary>
        /// 还款撤销
        /// </summary>
        /// <param name="item"></param>
        async Task RepaymentReverse(CreditTransactionListViewModel item)
        {
            //判断撤销权限
            if (!await RightVerifyPower(PosOperateType.挂账撤销操作))
                return;

            // Built from the clicked row, with the row's TransactionId sent as the repayment order
            // id.
            RepaymentReverseParamModel repaymentReverseParam = new RepaymentReverseParamModel()
            {
                CreditCustomerId = item.CreditCustomerId,
                CreditCustomerName = item.CreditCustomerName,
                CreditCustomerPhone = item.CreditCustomerPhone,
                CreditRepaymentOrderId = item.TransactionId,
                OperationAmount = Math.Abs(item.TransactionAmount + item.CouponAmount),
                CreatedBy = DALLALIN.RMS.POS.Cores.LocalData.CurrentStaffId,
            };

            DialogCompOption dialogCompOption = new DialogCompOption()
            {
                Title = "还款撤销",
                IsKeyboard = true,
                Size = BootstrapBlazor.Components.Size.Medium,
                ComponentParamters = new Dictionary<string, object>
                {
                    { "ParamModel", repaymentReverseParam },
                },
            };
            // Only a Yes result refreshes the list and shows the message; any other result leaves
            // the list as it was. The refresh keeps the current page and type.
            if (await AlertDialog.ShowDialog<CreditRepaymentRecordCancelDialog, DialogResult>(dialogCompOption) == DialogResult.Yes)
            {
                await OnSearch();
                await AlertDialog.ShowInfoMessage("撤销成功");
            }
        }

        /// <summary>
        /// 换页回调
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        async Task OnPageChanged(int page)
        {
            // OnSearch keeps this page only while the dates are unchanged. If the user edited the
            // range before paging, OnSearch resets the page to 1 anyway.
            ParamModel.PageNum = page;
            await OnSearch();
        }





        async Task showDetail()
        {
            DialogCompOption dialogCompOption = new DialogCompOption()
            {
                Title = "挂账还款详情",
                Size = BootstrapBlazor.Components.Size.Medium,
                ModalClass = "m-bs-custom-modal m-bs-custom-modal--right",
                ComponentParamters = new Dictionary<string, object>
                {
                }
            };
            await AlertDialog.ShowDialog<CreditRepaymentRecordDetailDialog, DialogResult>(dialogCompOption);
        }
        async Task handleCancel()
        {
            DialogCompOption dialogCompOption = new DialogCompOption()
            {
                Title = "还款撤销",
                IsKeyboard = true,
                Size = BootstrapBlazor.Components.Size.Medium,
                ComponentParamters = new Dictionary<string, object>
                {
                }
            };
            await AlertDialog.ShowDialog<CreditRepaymentRecordCancelDialog, DialogResult>(dialogCompOption);
        }
    }
}
