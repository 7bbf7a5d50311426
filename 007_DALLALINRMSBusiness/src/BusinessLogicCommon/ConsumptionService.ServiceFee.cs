/*
 * Adds, removes and edits fees on the orders of the consumption held in OrderLogic, and runs the
 * timer of time-based service fees. Each public method changes the in-memory fee list or a fee's
 * ServiceTimeRecord and refreshes the record on the fee. Time-based amounts are then recomputed
 * with ConsumptionLogic.CalcTimeServiceFee at a single now, and every method ends with
 * SaveFeeChangeAsync. SaveFeeChangeAsync recalculates the whole consumption, then saves it and
 * writes the operation log in one transaction. FindFeeOrder and FindOrderFee turn a missing order
 * or fee into a user-facing error before anything is changed.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels;

using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：订单服务费（按方案、押金/预付款），计时服务费的计时
    /// </summary>
    public partial class ConsumptionService
    {
        #region 服务费

        /// <summary>
        /// 按服务费方案给订单加服务费：同一订单不能重复添加同一方案；
        /// 计时方案按开始计时规则（开台即计时、延时计时从订单开台时间起，手动计时未开始）记录计时并计算到现在的金额，
        /// 其他方案按方案计算（固定金额或绑定菜品实收）。保存消费单并记录操作日志
        /// </summary>
        /// <param name="orderId">订单Id（0 为当前选中的订单）</param>
        /// <param name="plan">服务费方案</param>
        public async Task CreateOrderServiceFee(long orderId, ServiceFeePlanVModel plan)
        {
            if (plan?.ServiceFeePlan == null) throw new MessageException("请选择服务费");
            var order = FindFeeOrder(orderId);
            // A duplicate is an active service fee on the same order with the same plan id;
            // inactive fees with that plan do not block.
            if (order.OrderFees.Any(t => t.StatusCode == 1 && t.FeeType == OrderFeeType.ServiceFee && t.FeeConfigId == plan.PlanId))
            {
                throw new MessageException("该服务费已添加");
            }
            var consumption = OrderLogic.Consumption;
            var now = DateTime.Now;
            // The fee gets a new snowflake id and the consumption's shop and serial data. FeeRule
            // keeps the whole plan as JSON, and the name falls back to the fee type's description
            // when the plan name is blank.
            var fee = new OrderFeeData
            {
                Id = ConsumptionLogic.GetSnowFlakeId(),
                BrandId = consumption.BrandId,
                OrgId = consumption.OrgId,
                ShopCode = consumption.ShopCode,
                ShopName = consumption.ShopName,
                BusinessDate = consumption.BusinessDate,
                OrderId = order.Order.Id,
                ConsumptionId = consumption.Id,
                ConsumptionSerialNumber = consumption.SerialNumber,
                FeeConfigId = plan.PlanId,
                FeeRule = JsonConvert.SerializeObject(plan),
                FeeType = OrderFeeType.ServiceFee,
                FeeTypeName = plan.ServiceFeePlan.PlanName.IsNullOrWhiteSpace() ? OrderFeeType.ServiceFee.GetDescription() : plan.ServiceFeePlan.PlanName,
                ServiceFeeType = plan.ServiceFeePlan.ServiceFeeType,
                StatusCode = 1,
                CreatedBy = ServiceContext.Current?.User?.StaffId ?? 0,
                CreatedName = ServiceContext.Current?.User?.DisplayName,
                CreatedOn = now,
                ModifiedOn = now
            };
            var timeRule = plan.ServiceFeePlan.TimeRuleVm;
            // A plan with a TimeRuleVm is a time-based fee; any other plan is priced once.
            if (timeRule != null)
            {
                var record = new ServiceTimeRecordVModel();
                // Every start rule except Manual starts the timer at the order's open time, or at
                // now when CreatedOn is unset. For example, an order opened at 18:00 and a fee
                // added at 19:30 is charged for 18:00 to 19:30. Manual leaves a default,
                // not-started record.
                if (timeRule.EnableRule != ServiceTimeEnableRule.Manual)
                {
                    record.Status = ServiceFeeTimeStatus.Started;
                    record.BeginTime = order.Order.CreatedOn > DateTime.MinValue ? order.Order.CreatedOn : now;
                }
                // The record is stored on the fee before the amount is computed, because
                // CalcTimeServiceFee takes the fee.
                fee.RefreshServiceTimeRecord(record);
                fee.OriginAmount = fee.ActualAmount = ConsumptionLogic.CalcTimeServiceFee(fee, now);
            }
            else
            {
                // Other plans are priced by OrderLogic.CalcServiceFee from the order id and the
                // plan.
                fee.OriginAmount = fee.ActualAmount = OrderLogic.CalcServiceFee(order.Order.Id, plan);
            }
            // The fee is added before saving so that the recalculation in SaveFeeChangeAsync
            // includes it.
            order.OrderFees.Add(fee);
            await SaveFeeChangeAsync(LogOperationType.AddServieFee, "添加服务费", $"添加服务费：{fee.FeeTypeName}，金额{fee.ActualAmount:0.##}元");
        }

        /// <summary>
        /// 给订单加押金/预付款费用（费用的订单不在消费单中时加到当前选中的订单），保存消费单并记录操作日志
        /// </summary>
        public async Task CreatePrepareAmountServiceFee(OrderFeeData fee)
        {
            if (fee == null) throw new MessageException("参数错误");
            // Negative amounts are rejected and zero is allowed.
            if (fee.OriginAmount < 0 || fee.ActualAmount < 0) throw new MessageException("金额不能小于0");
            // A fee whose OrderId is not in the consumption goes to the selected order, and
            // OrderId is overwritten to match.
            var order = OrderLogic.Orders.FirstOrDefault(t => t.Order.Id == fee.OrderId) ?? FindFeeOrder(0);
            var consumption = OrderLogic.Consumption;
            // An id of 0 gets a new id. A nonzero id replaces the entry with the same id on the
            // target order, so sending the same fee twice does not duplicate it there.
            if (fee.Id == 0) fee.Id = ConsumptionLogic.GetSnowFlakeId();
            fee.OrderId = order.Order.Id;
            fee.ConsumptionId = consumption.Id;
            fee.ConsumptionSerialNumber = consumption.SerialNumber;
            if (fee.BusinessDate == DateTime.MinValue) fee.BusinessDate = consumption.BusinessDate;
            if (fee.FeeTypeName.IsNullOrWhiteSpace()) fee.FeeTypeName = fee.FeeType.GetDescription();
            // 金额逻辑只计 status_code 为 1 的费用
            fee.StatusCode = 1;
            order.OrderFees.RemoveAll(t => t.Id == fee.Id);
            order.OrderFees.Add(fee);
            await SaveFeeChangeAsync(LogOperationType.ChangeDepositOriginAmount, "添加" + fee.FeeTypeName, $"添加{fee.FeeTypeName}：{fee.ActualAmount:0.##}元");
        }

        /// <summary>
        /// 删除订单费用（服务费、押金等），保存消费单并记录操作日志
        /// </summary>
        public async Task RemoveOrderServiceFee(long feeId)
        {
            var fee = FindOrderFee(feeId);
            // The owning order is not looked up, so the fee is removed from every order; Remove
            // does nothing on orders that do not hold it.
            foreach (var order in OrderLogic.Orders)
            {
                order.OrderFees.Remove(fee);
            }
            await SaveFeeChangeAsync(LogOperationType.RemoveOrderServiceFee, "删除服务费", $"删除{fee.FeeTypeName}：{fee.ActualAmount:0.##}元");
        }

        /// <summary>
        /// 修改费用金额：原金额与实收改为新金额并标记改过金额；计时服务费的计时信息清除（不再按时长计费）。
        /// 保存消费单并记录操作日志（含原因）
        /// </summary>
        public async Task ChangeServieFeeOriginAmount(long feeId, ChangeServiceFeeParamVModel param)
        {
            // A null param is rejected with the same message as a negative amount.
            if (param == null || param.Amount < 0) throw new MessageException("金额不能小于0");
            var fee = FindOrderFee(feeId);
            decimal old = fee.ActualAmount;
            fee.OriginAmount = param.Amount;
            fee.ActualAmount = param.Amount;
            // IsChangedAmount makes ChangeTimeServiceFeeStatus skip this fee from now on, so the
            // entered amount stays fixed.
            fee.IsChangedAmount = 1;
            if (ConsumptionLogic.IsTimeServiceFee(fee))
            {
                // The timer record is replaced with an empty one, so the fee no longer holds
                // timing data.
                fee.RefreshServiceTimeRecord(new ServiceTimeRecordVModel());
            }
            fee.ModifiedOn = DateTime.Now;
            // param is passed on so that its operator and authorizer go into the log.
            await SaveFeeChangeAsync(LogOperationType.ChangeServieFeeOriginAmount, "修改服务费", $"修改{fee.FeeTypeName}金额：{old:0.##}元改为{param.Amount:0.##}元，原因：{param.Reason}", param);
        }

        #endregion

        #region 计时服务费

        /// <summary>
        /// 修改计时服务费的计时状态（不是计时服务费或改过金额的费用跳过）：
        /// 开始（未开始时从现在计时，暂停时结束暂停时段）、暂停（记录暂停开始）、临时计算（计算到现在，结账前使用）、未开始（清除计时）；
        /// 各费用按时长规则重算金额，保存消费单
        /// </summary>
        public async Task ChangeTimeServiceFeeStatus(List<long> feeIds, ServiceFeeTimeStatus status)
        {
            // Empty input and a list with no matching fees both return without saving.
            if (feeIds == null || feeIds.Count == 0) return;
            var now = DateTime.Now;
            // Ids that are not time-based fees, or that have a changed amount, are silently
            // ignored.
            var fees = OrderLogic.OrderFees.Where(t => feeIds.Contains(t.Id) && ConsumptionLogic.IsTimeServiceFee(t) && t.IsChangedAmount == 0).ToList();
            if (fees.Count == 0) return;
            foreach (var fee in fees)
            {
                var record = fee.ServiceTimeRecord;
                switch (status)
                {
                    case ServiceFeeTimeStatus.Started:
                        // A fee that has not started, or has no begin time, starts now. Resuming
                        // from a pause keeps the old begin and closes the open pause. For example,
                        // started 18:00, paused 18:30, resumed 18:45: begin stays 18:00 and the
                        // pause is 18:30 to 18:45.
                        if (record.Status == ServiceFeeTimeStatus.Normal || record.BeginTime == DateTime.MinValue)
                        {
                            record.BeginTime = now;
                        }
                        CloseTimeFeeStop(record, now);
                        record.Status = ServiceFeeTimeStatus.Started;
                        break;
                    case ServiceFeeTimeStatus.Stoped:
                        // The throw happens inside the loop, so a not-started fee stops the whole
                        // call before anything is saved.
                        if (record.Status == ServiceFeeTimeStatus.Normal) throw new MessageException($"{fee.FeeTypeName}还未开始计时");
                        // Pausing an already paused fee adds no second open range.
                        if (record.Status != ServiceFeeTimeStatus.Stoped)
                        {
                            record.StopTimes.Add(new ServiceTimeRangeVModel { BeginTime = now });
                        }
                        // Clearing StopDuration and AutoStartTime turns a timed pause from
                        // TimerServiceStopDuration into an open-ended one.
                        record.StopDuration = 0;
                        record.AutoStartTime = DateTime.MinValue;
                        record.Status = ServiceFeeTimeStatus.Stoped;
                        break;
                    case ServiceFeeTimeStatus.TempCalculated:
                        // Fees that have not started are skipped, leaving their amount and record
                        // unchanged.
                        if (record.Status == ServiceFeeTimeStatus.Normal) continue;
                        CloseTimeFeeStop(record, now);
                        record.Status = ServiceFeeTimeStatus.TempCalculated;
                        break;
                    // Any other status resets the timer to a fresh record, dropping the begin time
                    // and all pauses.
                    default:
                        record = new ServiceTimeRecordVModel();
                        break;
                }
                fee.RefreshServiceTimeRecord(record);
                // Every fee is charged up to the same now.
                fee.OriginAmount = fee.ActualAmount = ConsumptionLogic.CalcTimeServiceFee(fee, now);
                fee.ModifiedOn = now;
            }
            // The log lists all affected fee names joined with 、 and the status description.
            await SaveFeeChangeAsync(LogOperationType.ChangeTimeServiceFeeStatus, "计时状态", $"{string.Join("、", fees.Select(t => t.FeeTypeName))}：{status.GetDescription()}");
        }

        /// <summary>
        /// 计时服务费暂停一段时间（分钟）后自动恢复计时：从现在暂停，记录暂停时长与自动恢复时间，重算金额并保存
        /// </summary>
        public async Task TimerServiceStopDuration(long feeId, int stopDuration)
        {
            if (stopDuration <= 0) throw new MessageException("暂停时长必须大于0");
            var fee = FindOrderFee(feeId);
            if (!ConsumptionLogic.IsTimeServiceFee(fee)) throw new MessageException("不是计时服务费");
            var record = fee.ServiceTimeRecord;
            if (record.Status == ServiceFeeTimeStatus.Normal) throw new MessageException("还未开始计时");
            var now = DateTime.Now;
            // Any open pause is closed first so that pause ranges do not overlap. For a 15-minute
            // pause at 20:00, the new range is 20:00 to 20:15 and AutoStartTime is 20:15.
            CloseTimeFeeStop(record, now);
            record.StopTimes.Add(new ServiceTimeRangeVModel { BeginTime = now, EndTime = now.AddMinutes(stopDuration) });
            record.StopDuration = stopDuration;
            record.AutoStartTime = now.AddMinutes(stopDuration);
            record.Status = ServiceFeeTimeStatus.Stoped;
            fee.RefreshServiceTimeRecord(record);
            fee.OriginAmount = fee.ActualAmount = ConsumptionLogic.CalcTimeServiceFee(fee, now);
            fee.ModifiedOn = now;
            await SaveFeeChangeAsync(LogOperationType.ChangeTimeServiceFeeStatus, "计时暂停", $"{fee.FeeTypeName}暂停{stopDuration}分钟");
        }

        /// <summary>
        /// 修改计时服务费的开始计时时间（不能晚于现在、不能早于订单开台），重算金额并保存
        /// </summary>
        public async Task ChangeServieFeeBeginTime(long feeId, DateTime beginTime)
        {
            var fee = FindOrderFee(feeId);
            if (!ConsumptionLogic.IsTimeServiceFee(fee)) throw new MessageException("不是计时服务费");
            var now = DateTime.Now;
            // The begin time cannot be in the future. The open-time check below applies only when
            // the fee's order is found and its CreatedOn is set.
            if (beginTime > now) throw new MessageException("开始时间不能晚于当前时间");
            var order = OrderLogic.Orders.FirstOrDefault(t => t.Order.Id == fee.OrderId);
            if (order != null && order.Order.CreatedOn > DateTime.MinValue && beginTime < order.Order.CreatedOn) throw new MessageException("开始时间不能早于开台时间");
            var record = fee.ServiceTimeRecord;
            var old = record.BeginTime;
            record.BeginTime = beginTime;
            // Setting a begin time on a fee that has not started also starts it.
            if (record.Status == ServiceFeeTimeStatus.Normal) record.Status = ServiceFeeTimeStatus.Started;
            fee.RefreshServiceTimeRecord(record);
            fee.OriginAmount = fee.ActualAmount = ConsumptionLogic.CalcTimeServiceFee(fee, now);
            fee.ModifiedOn = now;
            // An old begin that was never set is logged as 0001-01-01 00:00:00.
            await SaveFeeChangeAsync(LogOperationType.ChangeTimeServiceFeeStatus, "修改计时开始时间", $"{fee.FeeTypeName}开始时间：{old:yyyy-MM-dd HH:mm:ss}改为{beginTime:yyyy-MM-dd HH:mm:ss}");
        }

        /// <summary>
        /// 结束未结束的暂停时段（到 now 为止）
        /// </summary>
        private static void CloseTimeFeeStop(ServiceTimeRecordVModel record, DateTime now)
        {
            // A pause counts as open when it has no end, or ends after now. A scheduled pause from
            // TimerServiceStopDuration is cut short, e.g. 20:00–20:15 closed at 20:05 becomes
            // 20:00–20:05.
            foreach (var stop in record.StopTimes.Where(t => t.EndTime == DateTime.MinValue || t.EndTime > now))
            {
                stop.EndTime = now;
            }
            // Closing pauses also drops any pending automatic restart.
            record.StopDuration = 0;
            record.AutoStartTime = DateTime.MinValue;
        }

        #endregion

        #region 查找与保存

        /// <summary>
        /// 按Id找订单（0 为当前选中的订单）
        /// </summary>
        private OrderModel FindFeeOrder(long orderId)
        {
            // An orderId of 0 or less means OrderLogic.SelectedOrder.
            var order = orderId > 0 ? OrderLogic.Orders.FirstOrDefault(t => t.Order.Id == orderId) : OrderLogic.SelectedOrder;
            if (order?.Order == null) throw new MessageException("订单不存在!");
            return order;
        }

        /// <summary>
        /// 按Id找有效的订单费用
        /// </summary>
        private OrderFeeData FindOrderFee(long feeId)
        {
            // The fee is searched in OrderLogic.OrderFees across all orders, without filtering on
            // status.
            var fee = OrderLogic.OrderFees.FirstOrDefault(t => t.Id == feeId);
            if (fee == null) throw new MessageException("费用不存在");
            return fee;
        }

        /// <summary>
        /// 重算并保存消费单，记录操作日志
        /// </summary>
        private async Task SaveFeeChangeAsync(LogOperationType operationType, string operationName, string content, OrderOperateParamVModel param = null)
        {
            // The amounts are recalculated before the transaction so that the saved totals include
            // the change.
            OrderLogic.CalcConsumptionAmount();
            // The operator from param is used only when its OperatorId is above 0. The name
            // follows the same test, so a param with id 0 falls back to the current user for both.
            long operatorId = param?.OperatorId > 0 ? param.OperatorId : ServiceContext.Current?.User?.StaffId ?? 0;
            string operatorName = param?.OperatorId > 0 ? param.OperatorName : ServiceContext.Current?.User?.DisplayName;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(db, OrderLogic, operatorId, operatorName);
                await AddOperationLogAsync(db, OrderLogic.Consumption, operationType, operationName, content, operatorId, operatorName, param?.AuthId ?? 0, param?.AuthName);
            });
            // A failed transaction becomes an error starting with the operation name; the
            // in-memory changes made before it stay in OrderLogic.
            if (!result.IsSuccess) throw new MessageException(operationName + "失败：" + result.ErrorMessage);
        }

        #endregion
    }
}
