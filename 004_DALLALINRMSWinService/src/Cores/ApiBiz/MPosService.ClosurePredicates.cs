/*
 * Holds small predicate classes for the MPos service, plus an async state machine that accepts an
 * online order. Each predicate class stores the values to compare against in public fields, filled
 * before use, and exposes methods matching one item against them, so an instance method can serve
 * as a delegate in LINQ calls such as Any. The state machine validates the request and loads the
 * order detail. It imports the order data and then reports Success or Failed to the online
 * platform. Each await either finishes inline or suspends, and resumes through MoveNext by state
 * number.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.Wct;
using DALLALIN.RMS.Models.ParamModel.Wct;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Wct;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.Models.ViewModels.Sys;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz;

public partial class MPosService : BaseWebApiServiceFacade
{
	private sealed class PromoFilter
	{
		/// <summary>
		/// Must be assigned before either predicate runs. Both predicates need the promo code to
		/// match and the item group flag to be in this set.
		/// </summary>
		public HashSet<string> submittedGroupFlags;

		/// <summary>
		/// Matches only promo code 1000002 records whose ItemGroupUniFlag is in
		/// submittedGroupFlags.
		/// </summary>
		internal bool IsSubmittedPromo1000002(ConsumptionPromoData by)
		{
			return (int)by.PromoCode == 1000002 && submittedGroupFlags.Contains(by.ItemGroupUniFlag);
		}

		/// <summary>
		/// Same test as IsSubmittedPromo1000002 but for promo code 1000006.
		/// </summary>
		internal bool IsSubmittedPromo1000006(ConsumptionPromoData by)
		{
			return (int)by.PromoCode == 1000006 && submittedGroupFlags.Contains(by.ItemGroupUniFlag);
		}
	}

	private sealed class DishKeyFilter
	{
		public List<string> dishKeys;

		/// <summary>
		/// Matches order items by GroupUniFlag, not by Id, so every item sharing a group flag in
		/// dishKeys matches.
		/// </summary>
		internal bool ContainsDishGroupFlag(OrderItemData by)
		{
			return dishKeys.Contains(by.GroupUniFlag);
		}
	}

	private sealed class DishKeysFilter
	{
		public List<string> dishKeys;

		/// <summary>
		/// Needs both conditions: the view item's Id is in dishKeys and its FirstOriginItem is
		/// still in the shop cart.
		/// </summary>
		internal bool IsShopCartDishWithKey(ShowOrderItemVModel by)
		{
			return dishKeys.Contains(by.Id) && by.FirstOriginItem.IsShopCart;
		}
	}

	private sealed class ShopCartItemIdFilter
	{
		public List<string> dishKeys;

		internal bool IsShopCartItemIdMatch(ShowOrderItemVModel by)
		{
			return dishKeys.Contains(by.Id) && by.FirstOriginItem.IsShopCart;
		}
	}

	private sealed class ReminderFilter
	{
		public List<string> dishKeys;

		/// <summary>
		/// Tests the raw order item's own IsShopCart, with the key taken from GroupUniFlag.
		/// </summary>
		internal bool IsShopCartGroupFlagMatch(OrderItemData by)
		{
			return dishKeys.Contains(by.GroupUniFlag) && by.IsShopCart;
		}
	}

	private sealed class ShopCartItemKeyFilter
	{
		public List<string> dishKeys;

		/// <summary>
		/// Reads IsShopCart from Item rather than FirstOriginItem, unlike the other shop-cart
		/// filters.
		/// </summary>
		internal bool IsShopCartItemInKeys(ShowOrderItemVModel by)
		{
			return by.Item.IsShopCart && dishKeys.Contains(by.Id);
		}
	}

	private sealed class ChangeGroupTableFilter
	{
		public ChangeGroupOrderParam changeParam;

		public HashSet<long> finalTableIds;

		public HashSet<long> currentTableIds;

		/// <summary>
		/// IsEmpty is checked first, so CurrentOrder is only read for occupied tables.
		/// </summary>
		internal bool IsCurrentConsumptionOrder(TableOrderVModel by)
		{
			return !by.IsEmpty && by.CurrentOrder.ConsumptionId == changeParam.CurrentConsumptionId;
		}

		/// <summary>
		/// Yields the tables not in finalTableIds.
		/// </summary>
		internal bool IsTableNotFinal(TableOrderVModel by)
		{
			return !finalTableIds.Contains(by.TableId);
		}

		/// <summary>
		/// Works on request table params rather than view models, keeping those whose table is not
		/// in currentTableIds.
		/// </summary>
		internal bool IsTableNotCurrent(GroupOrderTableParam by)
		{
			return !currentTableIds.Contains(by.TableId);
		}

		/// <summary>
		/// Narrows IsCurrentConsumptionOrder to the order flagged as group main (IsGroupMain == 1).
		/// </summary>
		internal bool IsMainCurrentConsumption(TableOrderVModel by)
		{
			return !by.IsEmpty && by.CurrentOrder.ConsumptionId == changeParam.CurrentConsumptionId && by.CurrentOrder.IsGroupMain == 1;
		}
	}

	private sealed class AddedTableFilter
	{
		public GroupOrderTableParam addedItem;

		internal bool IsSameTable(TableOrderVModel by)
		{
			return by.TableId == addedItem.TableId;
		}
	}

	private sealed class CancelActivityFilter
	{
		public UsePromoActivityParam cancelParam;

		internal bool IsSameActivity(ConsumptionPromoData by)
		{
			return by.ActivityId == cancelParam.ActivityId;
		}
	}

	private sealed class RevokePromoContext
	{
		public RevokePromoParam cancelParam;

		internal bool IsSamePromo(ConsumptionPromoData by)
		{
			return by.Id == cancelParam.PromoId;
		}
	}

	private sealed class ServiceFeeFilter
	{
		public ServiceFeeOperationRequest request;

		internal bool IsSameServiceFeePlan(ServiceFeePlanVModel by)
		{
			return by.ServiceFeePlan.PlanId == request.PlanId;
		}

		internal bool IsSameServiceFeeOrder(OrderModel by)
		{
			return by.Order.Id == request.OrderId;
		}
	}

	private sealed class PaymentPatternIdFilter
	{
		public PrepareAmountRequest request;

		/// <summary>
		/// Compares the payment pattern's Id, not its PaymentPatternId field, with the request's
		/// PaymentPatternId.
		/// </summary>
		internal bool IsSamePaymentPattern(BiPaymentPatternInfo by)
		{
			return by.Id == request.PaymentPatternId;
		}
	}

	private sealed class DepositFilterContext
	{
		public MPosDepositChangeConsumptionRequest request;

		internal bool IsSameDeposit(ConsumptionDepositData by)
		{
			return by.DepositId == request.DepositOrderId;
		}
	}

	private sealed class CouponPlatformFilter
	{
		public ThirdPlatformType platformType;

		internal bool IsPlatformMatch(BiPaymentPatternInfo by)
		{
			// Maps each payment pattern type to a group platform type through DataCache and keeps
			// those equal to platformType.
			return DataCache.Instance.GetGroupPlatformTypeByPayment(by.PaymentPatternType) == platformType;
		}
	}

	private sealed class DepositPayFilter
	{
		public MPosDepositPayWithCreateRequest request;

		internal bool IsSameDepositForPay(ConsumptionDepositData by)
		{
			return by.DepositId == request.DepositOrderId;
		}
	}

	private sealed class ShopCartKeyFilter
	{
		public HashSet<string> keySet;

		/// <summary>
		/// keySet is a HashSet, so each Id lookup costs the same however many keys there are.
		/// </summary>
		internal bool IsShopCartKeyMatch(ShowOrderItemVModel by)
		{
			return by.FirstOriginItem.IsShopCart && keySet.Contains(by.Id);
		}
	}

	private sealed class TerminalFilter
	{
		public long terminalId;

		/// <summary>
		/// True for items whose first origin item was created on a different terminal than
		/// terminalId.
		/// </summary>
		internal bool IsOtherTerminal(ShowOrderItemVModel by)
		{
			return by.FirstOriginItem.TerminalId != terminalId;
		}
	}

	private sealed class OperatorFilter
	{
		public long operatorId;

		/// <summary>
		/// True for items whose first origin item was created by someone other than operatorId.
		/// </summary>
		internal bool IsOtherOperator(ShowOrderItemVModel by)
		{
			return by.FirstOriginItem.CreatedBy != operatorId;
		}
	}

	private sealed class RechargeContext
	{
		public MPosMemberRechargeRequest request;

		internal bool IsRechargePayment(BiPaymentPatternInfo by)
		{
			// Unlike PaymentPatternIdFilter, this compares the PaymentPatternId field.
			return by.PaymentPatternId == request.PaymentPatternId;
		}
	}

	private sealed class CouponItemHolder
	{
		public MemberCouponListResponse item;

		internal bool IsSameCouponRecord(MemCouponTemplateRecordInfo by)
		{
			return by.CouponTemplateRecordId == item.CouponTemplateRecordId;
		}
	}

	private sealed class CouponGroupFilter
	{
		public MemCouponTemplateRecordInfo couponTemplate;

		internal bool IsSameCouponGroup(MemberCouponListResponse by)
		{
			return by.GroupId == couponTemplate.GroupId;
		}
	}

	private sealed class CouponOrgFilter
	{
		public MemberCouponListResponse coupon;

		public long orgId;

		internal bool IsSameCouponRecordOf(MemCouponTemplateRecordInfo by)
		{
			return by.CouponTemplateRecordId == coupon.CouponTemplateRecordId;
		}

		/// <summary>
		/// IsSameOrg and IsSameOrgId run the same equality test against orgId.
		/// </summary>
		internal bool IsSameOrg(long by)
		{
			return by == orgId;
		}

		internal bool IsSameOrgId(long by)
		{
			return by == orgId;
		}
	}

	private sealed class CouponPackagePaymentFilter
	{
		public MPosBuyCouponPackageRequest request;

		internal bool IsSamePackagePayment(BiPaymentPatternInfo by)
		{
			return by.PaymentPatternId == request.PaymentPatternId;
		}
	}

	private sealed class PaymentContext
	{
		public MPosSettlePayRequest request;

		internal bool IsSameSettlePayment(BiPaymentPatternInfo by)
		{
			return by.Id == request.PaymentPatternId;
		}

		internal bool IsSameSettleDeposit(ConsumptionDepositData by)
		{
			// Reads ConsumptionDepositId.Value, so callers may use this only when the request
			// carries a deposit id; a null id throws InvalidOperationException.
			return by.Id == request.ConsumptionDepositId.Value;
		}
	}

	private sealed class RevokePayContext
	{
		public MPosRevokePayRequest request;

		internal bool IsSameRevokePay(ConsumptionPayVModel by)
		{
			return by.Pay.Id == request.PayId;
		}
	}

	private sealed class RefundCouponContext
	{
		public IEnumerable<GroupCouponVerfityDetailVModel> refundCouponDetails;

		/// <summary>
		/// Builds a fresh matcher per item and keeps the item only when no refund detail shares its
		/// VerifyRecordDetailId.
		/// </summary>
		internal bool HasNoMatchingRefundCoupon(GroupCouponVerfityDetailVModel by)
		{
			MPosService.RefundCouponMatcher matcher = new MPosService.RefundCouponMatcher();
			matcher.t = by;

			return !refundCouponDetails.Any(matcher.IsSameVerifyDetail);
		}
	}

	private sealed class RefundCouponMatcher
	{
		public GroupCouponVerfityDetailVModel t;

		internal bool IsSameVerifyDetail(GroupCouponVerfityDetailVModel by)
		{
			return by.VerifyRecordDetailId == this.t.VerifyRecordDetailId;
		}
	}

	private sealed class DeviceInfoUploader
	{
		public BindTerminalRequestModel info;

		public string deviceId;

		/// <summary>
		/// Upload errors are logged with deviceId and swallowed, so an awaiting caller always sees
		/// a completed task. ConfigureAwait(false) keeps the continuation off the captured context.
		/// </summary>
		internal async Task UploadDeviceInfo()
		{
			try
			{
				await new SystemService().UploadTerminalInformation(info).ConfigureAwait(continueOnCapturedContext: false);
			}
			catch (Exception ex)
			{
				LogUtil.Error("上传终端信息失败，deviceId=" + deviceId, ex);
			}
		}
	}

	private sealed class ItemVersionComparer
	{
		public Dictionary<string, string> clientItemVersions;

		public HashSet<string> changedKeys;

		public Dictionary<string, string> currentItemVersions;

		/// <summary>
		/// A key missing from the client snapshot counts as changed. For example, with client
		/// {"T1":"5"}, ("T1","6") and ("T2","1") return true, while ("T1","5") returns false. The
		/// value compare is ordinal and case-sensitive.
		/// </summary>
		internal bool IsItemVersionChanged(KeyValuePair<string, string> by)
		{
			if (clientItemVersions.TryGetValue(by.Key, out string value))
			{
				return !by.Value.Equals(value, StringComparison.Ordinal);
			}
			return true;
		}

		internal bool IsChangedTable(TableOrderVModel by)
		{
			// Matches only if BuildTableOrderKey yields the same key format used to fill
			// changedKeys.
			return changedKeys.Contains(MPosService.BuildTableOrderKey(by));
		}

		internal bool IsNewItemKey(string by)
		{
			// Finds keys absent from currentItemVersions, such as client keys for items that no
			// longer exist.
			return !currentItemVersions.ContainsKey(by);
		}
	}

	private sealed class ExpiredCacheFilter
	{
		public DateTime expireBefore;

		public Func<KeyValuePair<string, ClientVersionSnapshot>, bool> expiredPredicate;

		internal bool IsExpiredBefore(KeyValuePair<string, ClientVersionSnapshot> by)
		{
			// Strict less-than: a snapshot taken exactly at expireBefore is kept.
			return by.Value.SnapshotTime < expireBefore;
		}
	}

	private sealed class BookOrdersRequestHolder
	{
		public GetBookOrdersRequest request;
	}

	private sealed class TableIdFilter
	{
		public long tableId;

		internal bool IsTableMatch(TableOrderVModel by)
		{
			return by.TableId == tableId;
		}
	}

	private sealed class TableIdCheck
	{
		public long tableId;

		internal bool IsSameTableId(TableOrderVModel by)
		{
			return by.TableId == tableId;
		}
	}

	private sealed class CouponContext
	{
		public BaseCouponVModel coupon;

		internal bool IsSameCoupon(PromoBaseVModel by)
		{
			return by.Id == coupon.CouponId;
		}
	}

	private sealed class OperationLogFilter
	{
		public OrderOperationLogRequest request;

		public List<string> filterOperateTypeNames;

		internal bool IsFilteredOperationType(PosOrderOperationLogInfo by)
		{
			return filterOperateTypeNames.Contains(by.OperationType);
		}

		internal bool IsNotFilteredOperationType(PosOrderOperationLogInfo by)
		{
			return !filterOperateTypeNames.Contains(by.OperationType);
		}
	}

	private sealed class PrintTicketTypeFilter
	{
		public RepairPrintByTicketTypeRequest request;

		internal bool IsSamePrintTicketType(PrintOrderRecordViewModel by)
		{
			// The enum is cast to int so it can be compared with the integer ticket type on the
			// request.
			return (int)by.PrintTicketType == request.TicketType;
		}
	}

	private sealed class ExistingBoxFilter
	{
		public HashSet<long> existingBoxParentIds;

		internal bool IsEligibleBoxItem(OrderItemData by)
		{
			// An item qualifies only as a dine-in menu item (IsTakeOut == 0) that is not a passive
			// package, multi or cohere child. Its own Id must also not already appear in
			// existingBoxParentIds.
			return by.ItemType == OrderDishItemType.MenuItem && by.IsTakeOut == 0 && by.PackageFlag != OrderDishPackageFlag.YuanPackagePassivity && by.MultiFlag != OrderDishMultiFlag.MultiPackagePassivity && by.CohereFlag != OrderDishCohereFlag.CohereRelationPassivity && !existingBoxParentIds.Contains(by.Id);
		}
	}

	private struct WctOrderAcceptStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// -1 means not started or running, 0 to 3 mark the await being resumed, and -2 means
		/// finished.
		/// </summary>
		public int stateIndex;

		public AsyncTaskMethodBuilder<WctOrderOperationResult> builder;

		public AcceptWctOrderRequest request;

		/// <summary>
		/// Lives in a field so every step, including those after a resume, writes errors and
		/// success into the same object.
		/// </summary>
		private WctOrderOperationResult result;

		private long staffId;

		private string operatorName;

		/// <summary>
		/// Kept as a field because ReadImportResult runs its scalar query on it after the detail
		/// await may have suspended.
		/// </summary>
		private OrderBusiness orderBusiness;

		/// <summary>
		/// Stored as a field so the failure-status step can still report the import error after
		/// resuming at state 2.
		/// </summary>
		private string importError;

		private TaskAwaiter<PosWctOrderInfo> orderDetailAwaiter;

		/// <summary>
		/// Shared by states 1, 2 and 3, since only one string await is ever pending at a time.
		/// </summary>
		private TaskAwaiter<string> uploadAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			int state = stateIndex;
			WctOrderOperationResult returnValue;
			try
			{
				bool invalidRequest = false;
				// Only a fresh start (state -1, or any value outside 0 to 3) validates the request
				// and reads the current user; resumed runs skip this.
				if ((uint)state > 3u)
				{
					result = new WctOrderOperationResult();
					if (request == null || request.Id <= 0)
					{
						result.ErrMsg = "参数错误";
						invalidRequest = true;
					}
					else
					{
						LoginInfo user = ServiceContext.Current.User;
						staffId = user == null ? 0L : user.StaffId;
						// A missing user gives staff id 0 and an empty operator name rather than
						// failing.
						operatorName = ServiceContext.Current.User?.DisplayName ?? "";
					}
				}
				if (invalidRequest)
				{
					returnValue = result;
				}
				else
				{
					try
					{
						// Each step returns true when it has registered a continuation. In that
						// case MoveNext returns without completing the builder.
						bool suspended;
						switch (state)
						{
						case 1:
							suspended = ReadImportResult(TakeUploadAwaiter(), out returnValue);
							break;
						case 2:
							suspended = NotifyImportFailure(true, out returnValue);
							break;
						case 3:
							suspended = CompleteImport(TakeUploadAwaiter(), out returnValue);
							break;
						default:
							// State 0 resumes the detail load; any other value here starts it.
							suspended = LoadOrderAndImport(state == 0, out returnValue);
							break;
						}
						if (suspended)
						{
							return;
						}
					}
					catch (Exception ex)
					{
						// Errors from any step, including a faulted awaited task, are logged and
						// turned into an ErrMsg result instead of faulting the task.
						LogUtil.Error($"接单失败, Id:{request.Id}", ex);
						result.ErrMsg = ex.Message;
						returnValue = result;
					}
				}
			}
			catch (Exception exception)
			{
				// The outer catch only covers failures outside the inner handler, such as the
				// logging itself; those fault the returned task.
				stateIndex = -2;
				result = null;
				operatorName = null;
				builder.SetException(exception);
				return;
			}
			// Marks the machine finished and drops references before publishing the result.
			stateIndex = -2;
			result = null;
			operatorName = null;
			builder.SetResult(returnValue);
		}

		private TaskAwaiter<string> TakeUploadAwaiter()
		{
			TaskAwaiter<string> awaiter = uploadAwaiter;
			uploadAwaiter = default(TaskAwaiter<string>);
			// Resets to -1 before continuing, so a later step that finishes inline does not leave
			// a stale resume state.
			stateIndex = -1;
			return awaiter;
		}

		private bool LoadOrderAndImport(bool resuming, out WctOrderOperationResult returnValue)
		{
			returnValue = null;
			TaskAwaiter<PosWctOrderInfo> detailAwaiter;
			if (resuming)
			{
				detailAwaiter = orderDetailAwaiter;
				orderDetailAwaiter = default(TaskAwaiter<PosWctOrderInfo>);
				stateIndex = -1;
			}
			else
			{
				orderBusiness = new OrderBusiness();
				detailAwaiter = orderBusiness.GetWctOrderDetail(request.Id).GetAwaiter();
				if (!detailAwaiter.IsCompleted)
				{
					stateIndex = 0;
					orderDetailAwaiter = detailAwaiter;
					// On suspension the awaiter is stored in a field first, so the resumed call to
					// MoveNext can retrieve it.
					builder.AwaitUnsafeOnCompleted(ref detailAwaiter, ref this);
					return true;
				}
			}
			PosWctOrderInfo posWctOrderInfo = detailAwaiter.GetResult();
			if (posWctOrderInfo == null || posWctOrderInfo.Id == 0L)
			{
				result.ErrMsg = "订单不存在";
				returnValue = result;
				return false;
			}
			// Only orders in status 1 can be accepted; anything else is reported back as changed.
			if (posWctOrderInfo.Status != 1)
			{
				result.ErrMsg = "订单状态已变更，请刷新";
				returnValue = result;
				return false;
			}
			WctOrderDataModel orderData = JsonConvert.DeserializeObject<WctOrderDataModel>(posWctOrderInfo.OrderData);
			if (orderData == null)
			{
				result.ErrMsg = "订单数据解析失败";
				returnValue = result;
				return false;
			}
			// The import returns an error text: null or whitespace means success, and anything
			// else is the failure message.
			TaskAwaiter<string> importAwaiter = ConsumptionService.BeginImportWctOrder(orderData, staffId, operatorName).GetAwaiter();
			if (!importAwaiter.IsCompleted)
			{
				stateIndex = 1;
				uploadAwaiter = importAwaiter;
				builder.AwaitUnsafeOnCompleted(ref importAwaiter, ref this);
				return true;
			}
			return ReadImportResult(importAwaiter, out returnValue);
		}

		private bool ReadImportResult(TaskAwaiter<string> importAwaiter, out WctOrderOperationResult returnValue)
		{
			importError = importAwaiter.GetResult();
			if (!importError.IsNullOrWhiteSpace())
			{
				return NotifyImportFailure(false, out returnValue);
			}
			// The consumption id is re-read from pos_wct_order after import. If the query gives
			// nothing convertible, 0 is sent.
			long consumptionId = TryConvertUtil.ToLong(orderBusiness.AdoGetScalar($"SELECT consumption_id FROM pos_wct_order WHERE id={request.Id}"), 0L);
			TaskAwaiter<string> statusAwaiter = new WctApi().UploadOrderImportStatus(new UploadOrderImportStatusRequestModel
			{
				Id = request.OnlineDataId,
				Status = WctOrderImportStatus.Success,
				ConsumptionId = consumptionId
			}).GetAwaiter();
			if (!statusAwaiter.IsCompleted)
			{
				stateIndex = 3;
				uploadAwaiter = statusAwaiter;
				builder.AwaitUnsafeOnCompleted(ref statusAwaiter, ref this);
				returnValue = null;
				return true;
			}
			// CompleteImport's GetResult rethrows an upload fault, so Success is not set in that
			// case.
			return CompleteImport(statusAwaiter, out returnValue);
		}

		private bool NotifyImportFailure(bool resuming, out WctOrderOperationResult returnValue)
		{
			returnValue = null;
			// A failure while reporting Failed is only logged. The result still carries the
			// original import error, not the reporting error.
			try
			{
				TaskAwaiter<string> statusAwaiter;
				if (resuming)
				{
					statusAwaiter = TakeUploadAwaiter();
				}
				else
				{
					statusAwaiter = new WctApi().UploadOrderImportStatus(new UploadOrderImportStatusRequestModel
					{
						Id = request.OnlineDataId,
						Status = WctOrderImportStatus.Failed,
						ErrorMsg = importError
					}).GetAwaiter();
					if (!statusAwaiter.IsCompleted)
					{
						stateIndex = 2;
						uploadAwaiter = statusAwaiter;
						builder.AwaitUnsafeOnCompleted(ref statusAwaiter, ref this);
						return true;
					}
				}
				statusAwaiter.GetResult();
			}
			catch (Exception ex)
			{
				LogUtil.Error($"通知线上平台导入失败时出错, Id:{request.Id}", ex);
			}
			result.ErrMsg = importError;
			returnValue = result;
			return false;
		}

		private bool CompleteImport(TaskAwaiter<string> statusAwaiter, out WctOrderOperationResult returnValue)
		{
			statusAwaiter.GetResult();
			result.Success = true;
			returnValue = result;
			return false;
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			// Passes the boxed machine to the builder so continuations run on that copy.
			builder.SetStateMachine(stateMachine);
		}
	}

	private partial struct AddToShopCartStateMachine2 : IAsyncStateMachine
	{
		/// <summary>
		/// Same convention as WctOrderAcceptStateMachine: -1 running, -2 finished, other values
		/// name the pending await.
		/// </summary>
		public int state;

		public AsyncTaskMethodBuilder<AddToShopCartResult> builder;

		public AddToShopCartRequest request;

		public MPosService owner;

		private List<OrderItemData> items;

		private ConsumptionService consumptionService;

		private string cachedText;

		private TaskAwaiter<ConsumptionService> consumptionAwaiter;

		private TaskAwaiter<List<OrderItemData>> itemsAwaiter;

		private TaskAwaiter<string> messageAwaiter;

		private TaskAwaiter voidAwaiter;
	}
}
