/*
 * Implements several MPosService async operations as explicit IAsyncStateMachine structs that the
 * builder drives through MoveNext. On each entry MoveNext reads State: -1 means running, 0 to 2
 * mark where a suspended await should resume, and -2 means finished. Before suspending, the
 * pending awaiter is stored in a field and the struct passes itself to
 * Builder.AwaitUnsafeOnCompleted, so the next MoveNext picks up from that field. The
 * deposit-collection machine first looks for an existing payment under an idempotent trade number
 * and pays only when none is found. If the pay call fails unexpectedly, it queries again before
 * giving up.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.Booking;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
	private partial struct DepositOrderStateMachine : IAsyncStateMachine
	{
		void IAsyncStateMachine.MoveNext()
		{
			// 0 resumes after the first payment search, 1 after the pay call and 2 after the
			// fallback search; any other value is a fresh entry that starts at validation.
			int num = State;
			MPosService mPosService = Owner;
			DepositOrderResponseModel result = null;
			bool hasResult = false;
			try
			{
				TaskAwaiter<DepositOrderResponseModel> awaiter = default(TaskAwaiter<DepositOrderResponseModel>);
				// Resuming in state 1 or 2 skips validation and the first search and goes straight
				// to the pay block or the fallback read below.
				if (num != 1 && num != 2)
				{
					if (num != 0)
					{
						// Validation and the role check run only on a fresh entry; a ReceiveAmount
						// of zero or less is rejected as a parameter error.
						if (request == null || request.ReceiveAmount <= 0m)
						{
							throw new MessageException("参数错误");
						}
						if (request.PaymentPatternId <= 0)
						{
							throw new MessageException("请选择支付方式");
						}
						if (request.TradeNo.IsNullOrWhiteSpace())
						{
							throw new MessageException("缺少幂等键");
						}
						mPosService.CheckRole(PosOperateType.收取订金);
						// scratchText keeps the caller's key so its entry in IdempotencyTradeNoMap
						// can be removed on failure, while scratchCode is the trade number used
						// for every search and the payment.
						scratchText = request.TradeNo;
						// The ??= stores the supplier delegate in
						// DelegateCache.OrderNumberSupplier on first use, so later calls reuse the
						// same delegate instead of creating a new one.
						scratchCode = MPosService.GetOrCreateIdempotentTradeNo(scratchText, DelegateCache.OrderNumberSupplier ??= DelegateCache.Instance.CreateOrderNumber);
					}
					try
					{
						if (num != 0)
						{
							// Searching before paying means a repeated request whose payment
							// already exists returns that earlier response instead of paying a
							// second time.
							awaiter = new DepositApi().DepositPaySearchAsync(scratchCode).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								// The awaiter is parked in payAwaiter and State is set so the
								// resumed MoveNext knows which branch to re-enter; returning here
								// leaves the task pending.
								num = (State = 0);
								payAwaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							awaiter = payAwaiter;
							// Clearing the field drops the completed awaiter, and State -1 marks
							// the machine as running again.
							payAwaiter = default(TaskAwaiter<DepositOrderResponseModel>);
							num = (State = -1);
						}
						DepositOrderResponseModel depositOrderResponseModel = awaiter.GetResult();
						// A search result counts as an existing payment only when it is non-null
						// and its ErrMsg is blank; anything else falls through to a new payment.
						if (depositOrderResponseModel != null && depositOrderResponseModel.ErrMsg.IsNullOrWhiteSpace())
						{
							result = depositOrderResponseModel;
							hasResult = true;
						}
					}
					catch (MessageException)
					{
					}
					// A MessageException from the search is swallowed above, so a failed lookup
					// leads to paying rather than to an error. The request is then filled for a
					// deposit payment, for example ReceiveAmount 100 gives OperationAmount 100 and
					// PayActualAmount 100.
					if (!hasResult)
					{
						request.TradeNo = scratchCode;
						request.BusinessType = BusinessType.订金管理;
						request.TerminalType = TerminalType.MPOS;
						request.OperationAmount = request.ReceiveAmount;
						request.PayActualAmount = request.ReceiveAmount;
						request.BusinessDate = DateTime.Now;
					}
				}
				// Skipped when the first search already found a payment; in state 2 the else
				// branch only fetches the fallback search result.
				if (!hasResult && num != 2)
				{
					try
					{
						if (num != 1)
						{
							awaiter = new DepositService().DepositOrderPayAsync(request).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (State = 1);
								payAwaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							awaiter = payAwaiter;
							payAwaiter = default(TaskAwaiter<DepositOrderResponseModel>);
							num = (State = -1);
						}
						DepositOrderResponseModel depositOrderResponseModel2 = awaiter.GetResult();
						// An error message in the pay response removes the idempotency entry for
						// the caller's key before it is raised as a MessageException.
						if (!depositOrderResponseModel2.ErrMsg.IsNullOrWhiteSpace())
						{
							IdempotencyTradeNoMap.TryRemove(scratchText, out _);
							throw new MessageException(depositOrderResponseModel2.ErrMsg);
						}
						result = depositOrderResponseModel2;
						hasResult = true;
					}
					catch (MessageException)
					{
						// Covers both business errors from the pay call and the throw just above:
						// the mapping is removed and the exception propagates unchanged.
						IdempotencyTradeNoMap.TryRemove(scratchText, out _);
						throw;
					}
					catch (Exception ex)
					{
						// Any other exception is kept rather than thrown, and the fallback search
						// below decides whether the payment exists.
						exception = ex;
					}
					if (!hasResult)
					{
						// Re-queries with the same scratchCode, so a payment that went through
						// despite the exception is still returned.
						awaiter = new DepositApi().DepositPaySearchAsync(scratchCode).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = (State = 2);
							payAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
				}
				else if (num == 2)
				{
					awaiter = payAwaiter;
					payAwaiter = default(TaskAwaiter<DepositOrderResponseModel>);
					num = (State = -1);
				}
				// Reached without a result only after a non-MessageException from the pay call, so
				// exception is set whenever the failure message below reads it.
				if (!hasResult)
				{
					DepositOrderResponseModel depositOrderResponseModel3 = awaiter.GetResult();
					// A null or error search result removes the mapping and fails with the stored
					// exception's message appended.
					if (depositOrderResponseModel3 == null || !depositOrderResponseModel3.ErrMsg.IsNullOrWhiteSpace())
					{
						IdempotencyTradeNoMap.TryRemove(scratchText, out _);
						throw new MessageException("收取订金失败: " + exception.Message);
					}
					result = depositOrderResponseModel3;
				}
			}
			catch (Exception ex2)
			{
				// -2 marks completion, so the builder never resumes this machine again.
				State = -2;
				Builder.SetException(ex2);
				return;
			}
			State = -2;
			Builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	/// <summary>
	/// Loads the ConsumptionService for an order context. Quick-meal orders use the terminal's
	/// default consumption, while other contexts build it from the shop cart by consumptionId.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct ConsumptionLoadStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<ConsumptionService> Builder;

		public MPosOrderContextType contextType;

		public MPosService Owner;

		public long consumptionId;

		/// <summary>
		/// One awaiter field serves both branches because only one of the two loads is ever
		/// pending.
		/// </summary>
		private TaskAwaiter<ConsumptionService> consumptionAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			MPosService mPosService = Owner;
			ConsumptionService result;
			try
			{
				TaskAwaiter<ConsumptionService> awaiter;
				// State 0 resumes the quick-meal branch and state 1 the shop-cart branch; on a
				// fresh entry contextType chooses between them.
				if (num == 0 || (num != 1 && contextType == MPosOrderContextType.QuickMealPosOrder))
				{
					if (num != 0)
					{
						awaiter = mPosService.GetDefaultConsumptionServiceAsync().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = (State = 0);
							consumptionAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = consumptionAwaiter;
						consumptionAwaiter = default(TaskAwaiter<ConsumptionService>);
						num = (State = -1);
					}
					ConsumptionService result2 = awaiter.GetResult();
					if (result2 == null)
					{
						throw new MessageException("当前终端未找到快餐订单");
					}
					// A consumptionId of zero or less skips this check; if 42 is given but the
					// default consumption has Id 41, the load fails.
					if (consumptionId > 0 && result2.OrderLogic.Consumption.Id != consumptionId)
					{
						throw new MessageException("订单异常,找不到订单!");
					}
					result = result2;
				}
				else
				{
					if (num != 1)
					{
						// The shop-cart branch has no default to fall back on, so it requires a
						// positive id.
						if (consumptionId <= 0)
						{
							throw new MessageException("消费单ID不能为空");
						}
						awaiter = ConsumptionService.CreateConsumptionServiceFromShopCart(consumptionId).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = (State = 1);
							consumptionAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = consumptionAwaiter;
						consumptionAwaiter = default(TaskAwaiter<ConsumptionService>);
						num = (State = -1);
					}
					ConsumptionService result3 = awaiter.GetResult();
					result = result3;
				}
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	/// <summary>
	/// Checks the delete-pre-order permission, then awaits PreOrderMenuService.DeleteAsync for id;
	/// the task carries no value.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct DeletePreOrderStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder Builder;

		public MPosService Owner;

		public long id;

		private TaskAwaiter deleteAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			MPosService mPosService = Owner;
			try
			{
				TaskAwaiter awaiter;
				if (num != 0)
				{
					// The role check runs before any delete is issued, so a denied operator ends
					// in SetException with nothing removed.
					mPosService.CheckRole(PosOperateType.删除预点单);
					PreOrderMenuService preOrderMenuService = new PreOrderMenuService();
					awaiter = preOrderMenuService.DeleteAsync(id).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						num = (State = 0);
						deleteAwaiter = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter = deleteAwaiter;
					deleteAwaiter = default(TaskAwaiter);
					num = (State = -1);
				}
				awaiter.GetResult();
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult();
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	/// <summary>
	/// Deletes a snack hang order, then reloads the hang-order list and returns its count and
	/// items.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct DeleteSnackHangOrderStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<SnackHangOrderOperationResponse> Builder;

		public MPosService Owner;

		public DeleteSnackHangOrderRequest request;

		private TaskAwaiter deleteAwaiter;

		/// <summary>
		/// A second awaiter field is needed because the list fetch returns a value, unlike the
		/// delete.
		/// </summary>
		private TaskAwaiter<SnackHangOrderListResponse> listAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			MPosService mPosService = Owner;
			SnackHangOrderOperationResponse result;
			try
			{
				TaskAwaiter awaiter;
				TaskAwaiter<SnackHangOrderListResponse> awaiter2;
				// State 1 resumes at the list fetch and skips the delete, which has already
				// completed.
				if (num != 1)
				{
					if (num != 0)
					{
						mPosService.CheckRole(PosOperateType.删除挂单);
						if (request.HangOrderId <= 0)
						{
							throw new MessageException("请选择要删除的挂单");
						}
						ConsumptionService consumptionService = new ConsumptionService();
						awaiter = consumptionService.DeleteHangOrder(request.HangOrderId).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = (State = 0);
							deleteAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = deleteAwaiter;
						deleteAwaiter = default(TaskAwaiter);
						num = (State = -1);
					}
					awaiter.GetResult();
					// The list is fetched only after the delete has finished, so the returned
					// count and items already leave out the deleted order.
					awaiter2 = MPosService.GetSnackHangOrders().GetAwaiter();
					if (!awaiter2.IsCompleted)
					{
						num = (State = 1);
						listAwaiter = awaiter2;
						Builder.AwaitUnsafeOnCompleted(ref awaiter2, ref this);
						return;
					}
				}
				else
				{
					awaiter2 = listAwaiter;
					listAwaiter = default(TaskAwaiter<SnackHangOrderListResponse>);
					num = (State = -1);
				}
				SnackHangOrderListResponse result2 = awaiter2.GetResult();
				SnackHangOrderListResponse snackHangOrderListResponse = result2;
				result = new SnackHangOrderOperationResponse
				{
					HangOrderCount = snackHangOrderListResponse.HangOrderCount,
					Items = snackHangOrderListResponse.Items
				};
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	/// <summary>
	/// Moves an unused deposit onto a consumption order and returns the updated order logic result.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct DepositChangeConsumptionStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<OrderLogicResult> Builder;

		public MPosDepositChangeConsumptionRequest request;

		public MPosService Owner;

		private DepositFilterContext filterContext;

		private BiStaffInfo staffInfo;

		private ConsumptionService consumption5;

		private TaskAwaiter<ConsumptionService> consumptionAwaiter;

		/// <summary>
		/// Reused for both the DepositChangeConsumption await and the FlushPending await, since
		/// both return a plain TaskAwaiter.
		/// </summary>
		private TaskAwaiter changeAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			int num = State;
			MPosService mPosService = Owner;
			OrderLogicResult result;
			try
			{
				TaskAwaiter awaiter2;
				// State 0 resumes after the consumption load, 1 after the deposit change and 2
				// after FlushPending.
				if (num != 2)
				{
					if (num != 1)
					{
						TaskAwaiter<ConsumptionService> awaiter;
						if (num != 0)
						{
							filterContext = new DepositFilterContext();
							filterContext.request = request;
							// ConsumptionId, DepositOrderId and AimOrderId must all be positive;
							// any zero or negative id fails before the role check.
							if (filterContext.request == null || filterContext.request.ConsumptionId <= 0 || filterContext.request.DepositOrderId <= 0 || filterContext.request.AimOrderId <= 0)
							{
								throw new MessageException("参数错误");
							}
							// Kept in a field because the authorizer's StaffId and label are used
							// after the consumption load has been awaited.
							staffInfo = mPosService.CheckRole(PosOperateType.订金抵用);
							awaiter = mPosService.GetConsumptionServiceAsync(filterContext.request.ConsumptionId, filterContext.request.OrderContextType).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (State = 0);
								consumptionAwaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							awaiter = consumptionAwaiter;
							consumptionAwaiter = default(TaskAwaiter<ConsumptionService>);
							num = (State = -1);
						}
						ConsumptionService result2 = awaiter.GetResult();
						consumption5 = result2;
						// The operator is the current user, defaulting to 0 and an empty name, and
						// is recorded apart from the authorizing staff returned by the role check.
						long num3 = ServiceContext.Current.User?.StaffId ?? 0;
						string text = ServiceContext.Current.User?.DisplayName ?? "";
						// A null ConsumptionDeposits list, or no match for IsSameDeposit, leaves
						// consumptionDepositData null and fails with a missing-deposit error.
						ConsumptionDepositData consumptionDepositData = consumption5.OrderLogic.ConsumptionDeposits?.FirstOrDefault(filterContext.IsSameDeposit);
						if (consumptionDepositData == null)
						{
							throw new MessageException("订金数据不存在");
						}
						// Only a deposit that has not been touched may be moved: OriginAmount 500
						// with BalanceAmount 300 is rejected.
						if (consumptionDepositData.BalanceAmount != consumptionDepositData.OriginAmount)
						{
							throw new MessageException("订金已被使用，不能操作");
						}
						awaiter2 = consumption5.DepositChangeConsumption(new DepositChangeConsumptionParamVModel
						{
							AuthId = staffInfo.StaffId,
							AuthName = MPosService.BuildStaffLabel(staffInfo),
							DepositOrderId = filterContext.request.DepositOrderId,
							DepositSerial = filterContext.request.DepositSerial,
							OperatorId = num3,
							OperatorName = text,
							ConsumptionDepositId = filterContext.request.ConsumptionDepositId,
							AimOrderId = filterContext.request.AimOrderId
						}).GetAwaiter();
						if (!awaiter2.IsCompleted)
						{
							num = (State = 1);
							changeAwaiter = awaiter2;
							Builder.AwaitUnsafeOnCompleted(ref awaiter2, ref this);
							return;
						}
					}
					else
					{
						awaiter2 = changeAwaiter;
						changeAwaiter = default(TaskAwaiter);
						num = (State = -1);
					}
					awaiter2.GetResult();
					// Only contexts other than quick-meal orders await FlushPending after the
					// change.
					if (filterContext.request.OrderContextType != MPosOrderContextType.QuickMealPosOrder)
					{
						awaiter2 = MPosService.FlushPending().GetAwaiter();
						if (!awaiter2.IsCompleted)
						{
							num = (State = 2);
							changeAwaiter = awaiter2;
							Builder.AwaitUnsafeOnCompleted(ref awaiter2, ref this);
							return;
						}
						awaiter2.GetResult();
					}
				}
				else
				{
					// Resuming in state 2 only needs the FlushPending result before the result is
					// built.
					awaiter2 = changeAwaiter;
					changeAwaiter = default(TaskAwaiter);
					num = (State = -1);
					awaiter2.GetResult();
				}
				result = MPosService.BuildOrderLogicResult(consumption5);
			}
			catch (Exception exception)
			{
				State = -2;
				// The reference fields are cleared on both the error and success paths so the
				// finished machine does not keep them alive.
				filterContext = null;
				staffInfo = null;
				consumption5 = null;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			filterContext = null;
			staffInfo = null;
			consumption5 = null;
			Builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct DepositFullRefundStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// Fields of this struct persist across MoveNext calls, so values set before an await are
		/// still available when it resumes.
		/// </summary>
		public int State;

		public AsyncTaskMethodBuilder<OrderLogicResult> Builder;

		public MPosDepositFullRefundRequest request;

		public MPosService Owner;

		private BiStaffInfo staffInfo;

		private long operatorId5;

		private string operatorName;

		private string refundTradeNo;

		private DepositRefundResponseModel refundResponse;

		private ConsumptionService consumption8;

		private object lastError;

		private int step;

		private TaskAwaiter<DepositRefundResponseModel> refundAwaiter;

		private TaskAwaiter<ConsumptionService> consumptionAwaiter;

		private TaskAwaiter refundAwaiterBase;

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			// Passes the boxed machine to the builder, the same as in the other machines.
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct DepositPayWithCreateStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// Request, owner and builder are public so the caller can set them before starting, while
		/// the private fields carry data across awaits.
		/// </summary>
		public int State;

		public AsyncTaskMethodBuilder<MPosSettlePayResult> Builder;

		public MPosDepositPayWithCreateRequest request;

		public MPosService Owner;

		private DepositPayFilter createContext;

		private ConsumptionService consumption6;

		private long authId;

		private string authName;

		private TaskAwaiter<ConsumptionService> consumptionAwaiter;

		private TaskAwaiter<DepositOrderResponseModel> depositAwaiter;

		private TaskAwaiter createAwaiter;
	}
}
