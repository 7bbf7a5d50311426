/*
 * Dialog that loads order operation logs and shows them newest first. It selects rows by order ID,
 * otherwise by payment ID, otherwise by an operation-time range. The result then either keeps only
 * the two invoice operation types or drops them, depending on IsQueryInvoiceLogMode. The query
 * runs once, during initialization. OnInvoiceLog opens a second instance of this dialog in invoice
 * mode for the same payment ID.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using System.Linq.Expressions;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Pages.Order
{
    /// <summary>
    /// 订单操作日志弹窗
    /// </summary>
    public partial class OrderOperationLogDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 支付单ID
        /// </summary>
        [Parameter]
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        [Parameter]
        public long OrderId { get; set; }

        /// <summary>
        /// 是否为查询发票日志模式
        /// true-显示发票相关日志
        /// false-显示订单相关日志（排除发票日志）
        /// </summary>
        [Parameter]
        public bool IsQueryInvoiceLogMode { get; set; } = false;

        /// <summary>
        /// A separate data-access helper for each dialog instance; every query goes through it.
        /// </summary>
        private CommonBusiness business = new CommonBusiness();


        /// <summary>
        /// 订单操作日志列表
        /// </summary>
        public List<PosOrderOperationLogInfo> OrderOperationLogs { get; set; } = new List<PosOrderOperationLogInfo>();

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime BeginTime { get; set; } = RMSDateTime.Now;

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; } = RMSDateTime.Now;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Loads the data once through the base Invoke helper; the list changes only if
            // QueryData runs again.
            await base.Invoke(QueryData, null);
        }

        private async Task QueryData()
        {
            // Order ID wins over payment ID: with OrderId 5 and ConsumptionId 9, only rows with
            // OrderId 5 are loaded.
            if (OrderId > 0)
            {
                //按订单ID查询
                OrderOperationLogs = await business.QueryAsync<PosOrderOperationLogInfo>(x => x.OrderId == OrderId);
            }
            else if (ConsumptionId > 0)
            {
                //按支付单ID查询
                OrderOperationLogs = await business.QueryAsync<PosOrderOperationLogInfo>(x => x.ConsumptionId == ConsumptionId);
            }
            else
            {
                // Both bounds are inclusive, and both start as RMSDateTime.Now when the dialog is
                // created.
                OrderOperationLogs = await business.QueryAsync<PosOrderOperationLogInfo>(x => x.OperationTime >= BeginTime && x.OperationTime <= EndTime);
            }

            // 发票相关的操作类型
            var invoiceRelatedTypes = new List<LogOperationType>()
            {
                LogOperationType.PosOrderApplyInvoiceAdd,
                LogOperationType.PosOrderApplyInvoiceBack
            };
            // OperationType is compared as a string, so it must hold the exact enum member name
            // for a row to match.
            var filterOperateTypeNames = invoiceRelatedTypes.Select(x => x.ToString()).ToList();

            // 根据模式过滤数据
            if (IsQueryInvoiceLogMode)
            {
                // 显示发票相关日志
                OrderOperationLogs = OrderOperationLogs.FindAll(x => filterOperateTypeNames.Contains(x.OperationType));
            }
            else
            {
                //显示非发票相关日志
                OrderOperationLogs = OrderOperationLogs.FindAll(x => !filterOperateTypeNames.Contains(x.OperationType));
            }

            // 按时间排序并赋值给属性
            OrderOperationLogs = OrderOperationLogs.OrderByDescending(x => x.OperationTime).ToList();
        }

        private async Task OnInvoiceLog()
        {
            // Without a payment ID there is nothing to query by, so no dialog opens.
            if (ConsumptionId <= 0)
            {
                return;
            }
            // The keys must match this dialog's parameter property names to bind.
            var compOption = new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["ConsumptionId"] = ConsumptionId,
                    ["IsQueryInvoiceLogMode"] = true
                },
            };
            // OrderId is not passed and stays 0, so the nested dialog queries by ConsumptionId and
            // keeps only invoice logs.
            await base.AlertDialog.ShowDialog<OrderOperationLogDialog, DialogResult>(compOption);
        }
    }
}
