/*
 * Waives or comps a point-of-sale order, applies member consumption cards to it, and prints
 * hang-order kitchen tickets. The free-order and whole-order comp handlers call SetFreeOrder and
 * cancel the main order's transaction when it fails. A card chosen in the dialog goes through
 * StartOrderAction into ConsumptionDepositConfirm or ConsumptionDepositValue; a Credit deposit may
 * first be split by DepositSplit and SplitLevel into several ConsumptionDepositData entries, each
 * of which ConsumptionDepositLogic applies. ConsumptionDepositLogic shares state through the
 * memory cache keyed by the main order key: it writes the deposit template detail before filling
 * the temporary cart and removes it before the deposit is used. The two print methods build a PDF
 * path, notify listeners, broadcast to the kitchen, then print as a barcode or as an image annex.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Helpers;
using DALLALIN.RMS.BusinessLogicCommon.Localization;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Tools;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Models;
using DALLALIN.RMS.Models.Models.Promo;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.SharePages;
using SqlSugar;
using DALLALIN.RMS.Payment;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 业务操作

    /// <summary>
    /// 免单显示
    /// </summary>
    public async Task OnFreeOrder(OrderOpeationEventArg opeationEventArg)
    {
        // Without a main order there is nothing to waive, and the event argument keeps its current
        // IsSuccess value.
        if (Service.OrderLogic.MainOrder == null)
            return;

        // The operator must pass the FreeOrder password check; a failed or cancelled check ends
        // the action with IsSuccess unchanged.
        if (await AuthHelper.CheckPasswordAsync(AuthType.OperateAction, PasswordVerifyAction.FreeOrder) == false)
            return;

        // IsSuccess is set only when the dialog result is exactly true; false or null leaves it as
        // it was.
        if (await ShowFreeOrderAmountDialog(Service.OrderLogic.MainOrder) == true)
        {
            opeationEventArg.IsSuccess = true;
        }
    }

    /// <summary>
    /// 免单输入的数据事件
    /// </summary>
    /// <param name="ev"></param>
    private async Task OnFreeOrderClosing(FreeOrderEventArgs ev)
    {
        // A positive waived amount needs a remark; zero or negative amounts skip this check.
        // Setting IsSuccess false reports the rejection back to the dialog's caller before the
        // warning is shown.
        if (ev.Amount > 0 && string.IsNullOrWhiteSpace(ev.Remark) == true)
        {
            ev.IsSuccess = false;
            await CrossProcessHandler.BootstrapMessage(Localization.PleaseInputRemark, SwalCategory.Warning);
            return;
        }

        // SetFreeOrder applies the amount and remark to the main order; on failure the main
        // order's pending transaction is cancelled so its partial changes are dropped.
        ev.IsSuccess = await this.Service.OrderLogic.SetFreeOrder(ev.Amount, ev.Remark);
        if (ev.IsSuccess == false && Service.OrderLogic.MainOrder != null)
        {
            await this.Service.OrderLogic.MainOrder.CancelTransaction();
        }
    }

    #endregion

    /// <summary>
    /// 整单赠送确认
    /// </summary>
    /// <param name="ev"></param>
    private async Task OnOrderCompAllDone(OrderCompCloseEventArgs ev)
    {
        // Only the whole-order comp is handled here; any other choice shows a warning and leaves
        // IsSuccess as it was.
        if (ev.CompAll)
        {
            // The waived amount is the main order's full consumption amount, with the Gift text as
            // remark; for example, an order consuming 128.00 is waived by 128.00.
            ev.IsSuccess = await Service.OrderLogic.SetFreeOrder(Service.OrderLogic.MainOrder.GetOrderConsumptionAmount(), Localization.Gift);
            if (ev.IsSuccess == false && Service.OrderLogic.MainOrder != null)
            {
                await Service.OrderLogic.MainOrder.CancelTransaction();
            }
        }
        else
        {
            await CrossProcessHandler.BootstrapMessageWarning(Localization.WaitDevelopWarning);
        }
    }

    #region 消费卡操作

    /// <summary>
    /// 消费卡显示
    /// </summary>
    public async Task OnConsumptionDeposit(OrderOpeationEventArg opeationEventArg)
    {
        if (Service.OrderLogic.MainOrder == null)
        {
            return;
        }

        // A consumption message for this order in any state other than Free stops the card flow;
        // an order with no message entry passes through.
        if (ConsumptionMessage.ConsumptionMessageInfos.TryGetValue(Service.OrderLogic.MainOrder.Order.OrderId, out var message))
        {
            if (message.ConsumptionState != ConsumptionStates.Free)
            {
                return;
            }
        }

        // CheckUploadSelsEvent must succeed before any card can be applied.
        if (await Service.OrderLogic.MainOrder.CheckUploadSelsEvent() == false)
        {
            return;
        }

        // The setting chooses between verifying the member when the card is opened (cards package,
        // then package dialog) and showing the plain deposit selection dialog.
        if ((PosCheckConsumptionMemberType)await SettingAppConfigs.GetValue(nameof(SettingAppConfigs.SoftSetting.PosCheckConsumptionMemberType)) ==
            PosCheckConsumptionMemberType.CheckOnOpening)
        {
            // Re-checked after the awaited calls above.
            if (Service.OrderLogic.MainOrder == null)
            {
                return;
            }

            // 检测是强制会员还是非强制会员。如果是强制会员，先关闭非强制会员设定优惠消费卡
            var result = await Service.OrderLogic.MainOrder.CheckNoForceMenbershipCard();
            // The order in the result is the card handed to both dialogs below; null ends the
            // flow.
            if (result.Order == null)
            {
                return;
            }

            // The cards package step must succeed before the package dialog opens; either
            // returning false ends the flow without the success message.
            if (await ShowCardPrckage(result.Order) == false)
            {
                return;
            }

            if (await ShowPackageDialog(result.Order) == false)
            {
                return;
            }

            // The message appends the current card's member name, or nothing when the order or
            // card is null.
            await CrossProcessHandler.BootstrapMessageSuccess($"{Localization.MemberVerifySuccess}:{Service.OrderLogic.MainOrder?.CURRENT_CARD?.MbrName}");
        }
        else
        {
            await ShowOrderConsumptionDepositDialog();
        }

        return;

        /// <summary>
        /// 打开卡包界面
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        async Task<bool> ShowPackageDialog(CardDetailVModel card)
        {
            // Returns false only for a null card; otherwise true whatever the remark dialog
            // decided.
            if (card == null)
            {
                return false;
            }

            // The delegate shows the remark dialog with the remarks of the first selected item (or
            // an empty list) and, when member consumption was chosen, applies the returned card
            // through SetComsumptionCard inside an order action.
            Func<Task<ConsumptionLogic>> predicate = async () =>
            {
                var remarks = CheckIsEmptyMulptileSelectedItem(true, "")?.FirstOrDefault()?.Item?.RemakList ?? new List<string>();
                var r = await CardDetailDialog.BusinessMakeRemarkShow(remarks, card);

                if (r.OpenMemberConsumption)
                {
                    // 此处action 判定之后需要加入两个地方。 BusinessMakeRemarkShow 方法中的打开卡包界面【然后点餐退出来就会丢失了】，另一个地方需要手动更新
                    await base.StartOrderAction(() => OrderBusinessAction.SetComsumptionCard(r.GetCard), null, null);
                }

                return r;
            };

            // With selected items present, the delegate runs inside StartOrderAction with the card
            // as its second argument; with none, it runs directly and its result is discarded.
            var remark = CheckIsEmptyMulptileSelectedItem(true, "");
            if (remark != null && remark.Count > 0)
            {
                await base.StartOrderAction(() => predicate(), () => card, null);
            }
            else
            {
                // 点菜前无论是否优先打开卡包，在a的时候已经验证过卡是否存在有效使用，到这就可以直接设置
                var r = await predicate();
            }

            return true;
        }

        async Task<bool> ShowCardPrckage(CardDetailVModel card)
        {
            // Prepares the main message order for the card: gift lines are taken out and re-added,
            // the membership card BOM is loaded by customer level, and the stock limit check
            // decides the result. False when there is no main message order or when a missing gift
            // sub-dish cannot be restored.
            ConsumptionOrderViewModel model = base.GetMainMessageOrder();
            if (model == null)
            {
                return false;
            }

            // 先设置免单 购物车清空后，免单必定会丢失，需要重新设置
            if (model.HasGivingItem == true)
            {
                // ToList copies the gift lines so Details can be changed while iterating.
                foreach (var it in model.Order.Details.Where(x => x.IsGift == true).ToList())
                {
                    // Each gift line is removed, this order's stock template cache entry is
                    // dropped and a stock clear is requested before its sub-dishes are checked.
                    model.Order.Details.Remove(it);
                    ((MemoryCacheService)Container.CacheService).Remove(GlobalCacheKeys.StockTemlpateDetail + model.Order.Key);
                    await InvokeRequestStockEvent(RequestType.Clear, -1);
                    foreach (var item in it.Details)
                    {
                        // A sub-dish whose Dish already appears in the order's details is left
                        // alone.
                        if (!model.Order.Details.Any(x => x.Dish == item.Dish))
                        {
                            // Started without awaiting; its result is discarded.
                            _ = ActivationProduct.CheckUserAuthorizationAsync($"{SignalRCommands.KickCustomer}-{TypeFlags.PRODUCT}");
                            // A missing sub-dish is added back only when RemarkCountMap has its
                            // dish key; otherwise the cache entry is dropped again, stock is
                            // cleared and the whole method returns false.
                            if (DishEgisterSqlService.RemarkCountMap.TryGetValue(item.Dish.Key, out _))
                            {
                                model.Order.Details.Add(item);
                                continue;
                            }
                            else
                            {
                                ((MemoryCacheService)Container.CacheService).Remove(GlobalCacheKeys.StockTemlpateDetail + model.Order.Key);
                                await InvokeRequestStockEvent(RequestType.Clear, -1);
                                return false;
                            }
                        }
                    }

                    // 此处现在添加的购物车的item信息
                    model.Order.Details.Add(it);
                }
            }
            // Stock is refreshed after the gift handling, and also when there were no gift lines.
            await InvokeRequestStockEvent(RequestType.Refresh);

            // 根据使用客户等级的信息加载消费卡配置的bom信息
            if (ModelsConfigurationStore.BaseConfig.EnableCustomerLevel == 2)
            {
                // With EnableCustomerLevel equal to 2 the BOM is loaded for the card's rank and
                // the deposit dishes for the selected dividen are appended to the order; any other
                // value loads rank 0 and adds no dishes.
                await ((DepositsController)Service.DepositsLogic).LoadMembershipCardBom(card.MbrRankId);
                var dishs = await DishEgisterSqlService.GetDepositDBintro(await ModelsConfigurationStore.GetSelectedDividen());
                model.Order.Details.AddRange(dishs);
            }
            else
            { 
                await ((DepositsController)Service.DepositsLogic).LoadMembershipCardBom(0);
            }
            // The stock limit check on the prepared order is the final result.
            return await CheckHasStockLimit(model);
        }
    }

    #endregion

    /// <summary>
    /// 消费卡输入的数据事件
    /// </summary>
    /// <param name="deposit"></param>
    private async Task OnConsumptionDeposit(DepositOrderListViewModel deposit)
    {

        // The three type checks below are separate ifs: DepositCard and Credit go to
        // ConsumptionDepositConfirm, MemberEquities goes to ConsumptionDepositValue only when its
        // equity dish is found, and Gift runs the loop below.
        if (deposit == null)
        {
            return;
        }

        if (deposit.DepositType == DepositTypes.DepositCard || deposit.DepositType == DepositTypes.Credit)
        {
            // 储值/次卡
            await StartOrderAction(this.ConsumptionDepositConfirm, deposit);
        }

        if (deposit.DepositType == DepositTypes.MemberEquities)
        {
            // The equity dish is looked up by the deposit's DishKey; a null result skips
            // member-equity consumption.
            var dish = new EgisterOrderDepositQuery().New().GetMemberEquitsDish(deposit.DishKey);
            if (dish != null)
            {
                await StartOrderAction(this.ConsumptionDepositValue, new CardDetailVModel(deposit.MbrId, deposit.Title, deposit.HeadImage, deposit.MbrRankId));
            }
        }

        // Every path through the body ends in break, so the loop runs at most once and acts as an
        // if with early exits.
        while (deposit!=null&&deposit.DepositType == DepositTypes.Gift)
        {
            // Only the first gift card of the current card's member is used; CardInfo is cast to
            // CardVModel.
            var giftCard = (await new MemberApi().GetMemberGiftCards(((CardVModel)Service.OrderLogic.CardInfo).MemberId)).FirstOrDefault();
            // The card is rejected when none of its parsed FNumbers is in LimitDateWeek; for
            // example, parsed values [1,3] with LimitDateWeek [3,5] pass because 3 matches, while
            // [1,2] ends the loop.
            if (giftCard == null || giftCard.FNumbers.StringToIntList().All((x)=>deposit.LimitDateWeek.Contains(x)==false))
            {
                break;
            }

            // A gift card with exactly one usable process count is consumed directly with data
            // built from the card; any other count opens the lifetime flow for its deposit log.
            if (giftCard.CanUseProcessCount == 1)
            {
                await StartOrderAction(() => ConsumptionDepositLogic(new ConsumptionDepositData()
                {
                    R_DepositLogId = giftCard.DepositLogId,
                    R_DepositInfo = giftCard.DepositInfo,
                    Residue = giftCard.Residue,
                    Exchange = giftCard.Exchange,
                    ExchangeName = giftCard.DepositInfo.ExchangeName,
                    StockType = giftCard.DepositInfo.ExchangeType,
                    DishGroup = (DishGroupHelper)giftCard.DepositInfo.DishGroup,
                    Key = giftCard.KeyValue,
                    License = deposit.License,
                    MemberRankId = (int)giftCard.MemberRankId
                }), null);
            }
            else
            {
                await StartOrderAction(() => OrderBusinessAction.OpenLifetime(deposit, giftCard.DepositLogId, null), () => null, () => null);
            }
            break;
        }
    }

    /// <summary>
    /// 消费储值
    /// </summary>
    /// <param name="logic"></param>
    /// <returns></returns>
    private async Task<ConsumptionLogic> ConsumptionDepositValue(CardDetailVModel card)
    {

        // The member must still have a level record, and when that record has a rank it must equal
        // the card's rank; either failure warns and returns null before the card is set.
        MemberLevel? mbrLevel = await new MemberApi().GetMemberLevel(card.MbrId);
        if (mbrLevel == null)
        {
            // 会员已失效
            await CrossProcessHandler.BootstrapMessageWarning(Localization.MemberInvalid);
            return null;
        }

        if (mbrLevel.MbrRank != null && card.MbrRankId != mbrLevel.MbrRank.MbrRankId)
        {
            await CrossProcessHandler.BootstrapMessageWarning(Localization.MemberRankChanged);
            return null;
        }

        // SetComsumptionCard's result is returned as-is, null included.
        var result = await OrderBusinessAction.SetComsumptionCard(card);
        if (result == null)
        {
            return null;
        }

        return result;
    }

    /// <summary>
    /// 消费储值或者次卡
    /// </summary>
    /// <param name="logic"></param>
    /// <returns></returns>
    private async Task<ConsumptionLogic> ConsumptionDepositConfirm(DepositOrderListViewModel deposit)
    {
        // The member level is fetched first; a null deposit or missing member info returns null.
        var memberinfo = await new MemberApi().GetMemberLevel(deposit.MbrId);
        if (deposit == null || memberinfo == null)
        {
            return null;
        }

        // An empty split means the card is not a Credit card, or it fell through with a nonzero
        // count. The deposit is then checked and consumed directly. A single entry is consumed directly.
        var splitDepositData = DepositSplit(deposit);
        if (splitDepositData.Count == 0)
        {
            // ChecKConsumption must return non-null before the deposit is consumed whole, with its
            // dish group parsed from DepositInfo.
            var chkResult = await this.ChecKConsumption(deposit);
            if (chkResult == null)
            {
                return null;
            }
            return await ConsumptionDepositLogic(new ConsumptionDepositData() { R_DepositLogId = deposit.DepositLogId, R_DepositInfo = deposit.DepositInfo, Residue = deposit.Residue, DishGroup = DishGroupHelper.ParseDishGroup(deposit.DepositInfo.DishGroup) });
        }
        // A single split entry is applied directly without the per-order loop.
        if (splitDepositData.Count == 1)
        {
            return await ConsumptionDepositLogic(splitDepositData.Single());
        }

        // 实现循环调用单次
        ConsumptionLogic consumptionSuccessResult = null;
        bool result = false;
        foreach (var item in splitDepositData)
        {
            // The first split entry uses the main order's selected item; each later entry gets a
            // newly created hang order.
            var order = splitDepositData.IndexOf(item) == 0 ? Service.OrderLogic.MainOrder.SelectedItem :
            Container.GetService<IOrderFactoryService>().NewHangOrder(new(orderType: (int)DataBaseOrderTypes.HangOrder));

            // If any order cannot consume, the whole confirmation returns null, even when earlier
            // entries were already applied.
            if (order.CheckCanConsumption() == false)
                return null;

            // result is OR-accumulated, so once an entry succeeds it stays true; from then on each
            // iteration runs CheckModifyAmountFail and returns the first non-null result. With
            // entries A failing and B succeeding, the check first runs on B.
            result = result | await base.StartOrderAction(() => ConsumptionDepositLogic(item), null);

            if (result == true)
            {
                consumptionSuccessResult = order.CheckModifyAmountFail();
                if (consumptionSuccessResult != null)
                {
                    return consumptionSuccessResult;
                }
            }
        }

        // Null when no entry produced a non-null check result.
        return null;
    }

    /// <summary>
    /// 拆分储值/次卡逻辑
    /// </summary>
    /// <param name="deposit"></param>
    /// <returns></returns>
    private List<ConsumptionDepositData> DepositSplit(DepositOrderListViewModel deposit)
    {
        // Null or non-Credit deposits give an empty list, which ConsumptionDepositConfirm consumes
        // directly.
        if (deposit == null || deposit.DepositType != DepositTypes.Credit)
        {
            return new();
        }

        List<ConsumptionDepositData> value = new();
        var fMbrLeveldId = ((CardVModel)Service.OrderLogic.CardInfo).MemberRankId;
        // Splitting by dish runs only when the current card has a positive rank that differs from
        // the deposit's rank; otherwise only the Count check further down applies.
        if (deposit.MbrRankId != fMbrLeveldId && fMbrLeveldId > 0)
        {
            // Each selected quantity becomes an entry whose cloned DepositInfo keeps just that
            // dish in its category slot; unselected items give blank entries, which the filter
            // drops by keeping only entries with this deposit's log id and a non-empty
            // DishQuantity.
            var detailList = deposit.DishCategorys.SelectMany(it => it.EegisterOrderQuantities.Select(oit =>
            {
                if (oit.Selected == true)
                {
                    var data = new ConsumptionDepositData() { DishGroup = DishGroupHelper.ParseDishGroup(deposit.DepositInfo.DishGroup) };
                    var copyDeposit = deposit.Clone();
                    copyDeposit.DishQuantity[copyDeposit.DishCategorys.IndexOf(it)].Clear();
                    copyDeposit.DishQuantity[copyDeposit.DishCategorys.IndexOf(it)].Add(new(oit.Clone().IntAddOrderCategory().Result, oit.Quantity));
                    data.R_DepositLogId = deposit.DepositLogId;
                    data.R_DepositInfo = copyDeposit.DepositInfo;
                    data.Residue = deposit.Residue;
                    return data;
                }
                return new();
            }).Where(it => (it.R_DepositLogId == deposit.DepositLogId && it.R_DepositInfo.DishQuantity.IsNotEmpty()))).ToList();

            // The first entry's log id and residue are kept as fallbacks for the leading entry
            // built further down.
            long originDepositLogId = detailList.FirstOrDefault()?.R_DepositLogId ?? 0;
            string originResidue = detailList.FirstOrDefault()?.Residue;

            // No selected dish gives one Credit placeholder entry with null DepositInfo and the
            // deposit's residue.
            if (detailList.Count == 0)
            {
                var emptyData = new ConsumptionDepositData() { R_DepositInfo = null, Residue = deposit.Residue, DepositType = DepositTypes.Credit.SToDepositType() };
                return new() { emptyData };
            }

            // One entry is returned as-is, so the caller applies it directly.
            if (detailList.Count == 1)
            {
                return detailList;
            }

            (ConsumptionDepositData item, decimal deosiotPackageValue) firstRemark = (detailList.FirstOrDefault(), deposit.DepositeValue);

            // firstRemark starts as the first entry with the deposit's full value; with selected
            // orders, SplitFirst on the manager (or the first order) yields a name and a value,
            // and the entry whose ExchangeName contains that name replaces it, falling back to the
            // first entry.
            var orderList = CheckIsEmptyMulptileSelectedItem(false, "");
            if (orderList != null && orderList.Count > 0)
            {
                var consumptionCalculator = (HangOrderConsumptionManagers.Instance as HangOrderConsumptionManagers).Manager ?? orderList.First();
                (var first, var d) = HangOrderConsumptionManagers.SplitFirst(deposit.DepositeValue, consumptionCalculator.Item);
                firstRemark = (detailList.Where(x => x.R_DepositInfo.ExchangeName.Contains(first.name)).FirstOrDefault() ?? detailList[0], d);
            }

            ConsumptionDepositData tempData = null;
            // Entries with firstRemark's exchange name and the same original price are set aside
            // as tempData, the last match winning; every other entry is copied into value.
            foreach (var item in detailList)
            {
                if (firstRemark.item.R_DepositInfo.ExchangeName == item.R_DepositInfo.ExchangeName)
                {
                    if (firstRemark.item.R_DepositInfo.OriginalPrice == item.R_DepositInfo.OriginalPrice)
                    {
                        tempData = item; //膨胀价格
                        continue;
                    }

                    value.Add(new ConsumptionDepositData() { R_DepositLogId = item.R_DepositLogId, R_DepositInfo = item.R_DepositInfo, Residue = item.Residue, Exchange = item.Exchange, StockType = item.StockType, DishGroup = item.DishGroup }); //需要扣除的菜
                    continue;
                }

                value.Add(new ConsumptionDepositData() { R_DepositLogId = item.R_DepositLogId, R_DepositInfo = item.R_DepositInfo, Residue = item.Residue, Exchange = item.Exchange, StockType = item.StockType, DishGroup = item.DishGroup }); //需要扣除的菜
            }
            // 如果最小差额项需要统一扣除次数
            firstRemark.item =
                new ConsumptionDepositData()
                {
                    R_DepositLogId = tempData?.R_DepositLogId ?? originDepositLogId,
                    R_DepositInfo = tempData?.R_DepositInfo ?? new(ModelsConfigurationStore.BaseConfig, null),
                    Residue = tempData?.Residue ?? originResidue,
                    Exchange = new(),
                    StockType = tempData?.StockType ?? 0,
                    DishGroup = tempData?.DishGroup ?? DishGroupHelper.ParseDishGroup(0)
                }; // 差额扣除次数所有菜跟随次数一起扣减

            // The leading entry comes from tempData or, with no match, from the saved fallbacks
            // and a new DepositInfo, and is inserted at index 0 so it is consumed first.
            value.Insert(0, firstRemark.item);
            // A length of 1 makes each copied template detail skip the first detail entry.
            int length = 1;
            // With more than one selected order, every order after the first gets the detail list
            // minus its first entry; otherwise the main selected item gets it. SplitLevel then
            // runs in both branches.
            if (orderList.Count > 1)
            {
                foreach (var it in orderList.Skip(1))
                {
                    CopyDepositConsumption(detailList, length, it);
                }

                // 循环判断添加点餐剩余
                SplitLevel(orderList, tempData, value, firstRemark.deosiotPackageValue);
            }
            else
            {
                CopyDepositConsumption(detailList, length, Service.OrderLogic.MainOrder.SelectedItem);

                // 循环判断添加点餐剩余
                SplitLevel(orderList, tempData, value, firstRemark.deosiotPackageValue);
            }

            return value;
        }

        // A Credit deposit not split above with Count 0 yields the same placeholder entry; any
        // other count returns empty for direct consumption.
        if (deposit.Count == 0)
        {
            var emptyData = new ConsumptionDepositData() { R_DepositInfo = null, Residue = deposit.Residue, DepositType = DepositTypes.Credit.SToDepositType() };
            return new() { emptyData };
        }

        return new();
    }

    /// <summary>
    /// 任意菜消费模式切分等级模式
    /// </summary>
    /// <param name="orderList"></param>
    /// <param name="tempData"></param>
    /// <param name="value"></param>
    /// <param name="deosiotPackageValue"></param>
    private void SplitLevel(List<ConsumptionOrderViewModel> orderList, ConsumptionDepositData tempData, List<ConsumptionDepositData> value, decimal deosiotPackageValue)
    {
        // Selected orders and all their hang orders are ranked by product amount, largest first;
        // for amounts 80, 120 and 50, the 120 order receives value[0] as its only template detail.
        var allOrders = orderList.Select(it => (it, it.Order.GetProductAmount())).ToList();
        allOrders.AddRange(orderList.SelectMany(it => it.Order.HangOrders).Select(it => (it.Value, it.Value.Order.GetProductAmount())));
        var sortedOrders = allOrders.OrderByDescending(it => it.Item2).ToList();

        (var first, _) = HangOrderConsumptionManagers.SplitFirst(deosiotPackageValue, sortedOrders[0].it);
        var orderData = value.First();
        foreach (var it in sortedOrders)
        {
            if (it.it.OrderId == sortedOrders[0].it.OrderId)
            {
                it.it.Logic.DepositTemlpateDetail = new() { orderData };
                continue;
            }

            // For each other order, a copy of the first entry, with its dish group parsed from
            // DepositInfo, is appended to the template detail of the order at first's position.
            sortedOrders[sortedOrders.IndexOf(first)].it.Logic.DepositTemlpateDetail.Add(new() { R_DepositLogId = orderData.R_DepositLogId, R_DepositInfo = orderData.R_DepositInfo, DishGroup = DishGroupHelper.ParseDishGroup(orderData.R_DepositInfo.DishGroup), Residue = orderData.Residue });
            // The order's own template detail is replaced by one entry built from tempData, or
            // from BaseConfig, zero ids and the fixed residue literal when tempData is null.
            it.it.Logic.DepositTemlpateDetail = new() { new() { R_DepositLogId = tempData?.R_DepositLogId ?? 0, R_DepositInfo = tempData?.R_DepositInfo ?? new(ModelsConfigurationStore.BaseConfig, null), Residue = tempData?.Residue ?? "0000000000", Exchange = new(), StockType = tempData?.StockType ?? 0, DishGroup = tempData?.DishGroup ?? DishGroupHelper.ParseDishGroup(0) } };
            // A matching entry without a dish group is appended to value, so value grows by one
            // for each order other than the largest.
            value.Add(new() { R_DepositLogId = tempData?.R_DepositLogId ?? 0, R_DepositInfo = tempData?.R_DepositInfo ?? new(ModelsConfigurationStore.BaseConfig, null), Residue = tempData?.Residue ?? "0000000000", Exchange = new(), StockType = tempData?.StockType ?? 0 });
        }
    }

    /// <summary>
    /// copy任意菜信息 
    /// </summary>
    /// <param name="detailList"></param>
    /// <param name="length"></param>
    /// <param name="it"></param>
    private void CopyDepositConsumption(List<ConsumptionDepositData> detailList, int length, ConsumptionOrderViewModel it)
    {
        // Replaces the order's template detail with detailList minus its first length entries;
        // with four entries and length 1, entries two to four remain.
        it.Logic.DepositTemlpateDetail = detailList.Skip(length).ToList();
    }

    /// <summary>
    /// 消费储值或者次卡
    /// </summary>
    /// <param name="logic"></param>
    /// <returns></returns>
    private async Task<ConsumptionLogic> ConsumptionDepositLogic(ConsumptionDepositData deposit)
    {
        // 更新当前客单的使用次卡卡包信息，如果为null则请求时传入0
        ((MemoryCacheService)Container.CacheService).Set(GlobalCacheKeys.DepositTemlpateDetail + Service.OrderLogic.MainOrder.Order.Key,
                                                       new List<ConsumptionDepositData>() { deposit });

        // Each dish in the group is added to the main order's temporary cart under the key dish
        // key plus order key in brackets, for example "D1[K9]", priced by summing TablewarePrice
        // over its PriceSystem.
        if (deposit.DishGroup != null)
        {
            foreach (var dq in deposit.DishGroup.Orders)
            {
                var key = $"{dq.Dish.Key}[{Service.OrderLogic.MainOrder.Order.Key}]";
                await (Service.OrderLogic as OrderController).MainOrder.TempShoppingCartLogic!.AddDish(dq.Dish.Key, dq.Quantity, dq.Dish.PriceSystem.Select(it => it.TablewarePrice).Sum(), dq.Dish.Prices, key, key, key, this.GetOrderType(), ((OrderController)Service.OrderLogic).MainOrder.Logic);
            }
        }

        // Interval remark keys are captured before OnHangOrders, and only those are removed
        // afterwards, so remarks added during the call remain.
        List<string> _removeKeys = Service.OrderLogic.IntervalRemarks.Select(it => it.Key).ToList();
        await OnHangOrders(["Price", "ActualPrice"], [.. Service.OrderLogic.IntervalRemarks.Where(x => x.Item.PriceText is not null).Select(it => it.Item.PriceText)]);
        Service.OrderLogic.IntervalRemarks.RemoveAll(it => _removeKeys.Contains(it.Key));

        // When the stock limit check fails, the main order is hung with null.
        if (await CheckHasStockLimit() == false)
        {
            var order = Service.OrderLogic.MainOrder;
            if (order is not null)
            {
                order.HangOrder(null);
            }
        }

        ((MemoryCacheService)Container.CacheService).Remove(GlobalCacheKeys.DepositTemlpateDetail + Service.OrderLogic.MainOrder.Order.Key);

        // The template detail cache entry is removed first; a failed upload check then returns an
        // empty ConsumptionLogic rather than null.
        if (await Service.OrderLogic.MainOrder.CheckUploadSelsEvent(true) == false)
        {
            return new();
        }

        // A failed UseDepositLogic returns null with no cancel, while a failed make check
        // afterwards cancels the main order's transaction.
        var consumptionResult = await Service.OrderLogic.MainOrder.UseDepositLogic(deposit.R_DepositLogId);
        if (consumptionResult.IsSuccess == false)
            return null;

        if (await this.ConsumptionMakeCheck(Service.OrderLogic.MainOrder, default) == false)
        {
            await Service.OrderLogic.MainOrder.CancelTransaction();
            return null;
        }

        // With no main paid order, the order is disposed.
        if (Service.OrderPaidLogic.MainOrder == null)
        {
            // 验证会员有效期。如果失效，则会员些可使用菜？清空会员。
            await DisposeOrderAsync();
        }

        // Only Consumption-type results call RequireTime with a DepositLog for this log id.
        if (consumptionResult.ConsumptionType == DepositConsumptionTypes.Consumption)
        {
            await consumptionResult.RequireTime(new DepositLog(deposit.R_DepositLogId, ""));
        }

        return consumptionResult;
    }

    /// <summary>
    /// 打印下单单
    /// </summary>
    /// <param name="freeDishSave"></param>
    /// <param name="o"></param>
    /// <returns></returns>
    private async Task PrintTempOrderSublist(bool freeDishSave, PosHangOrderInfo? o, bool needMantualPrintRemake = false)
    {
        // A null hang order prints nothing.
        if (o is null)
        {
            return;
        }

        // 需要根据hang order不同时间添加打印信息。
        var pl = new PrintSubList();

        pl.NeedMantualPrintRemake = needMantualPrintRemake;

        // The PDF path joins the order category (TableOrder when missing), order id and interval
        // count; order 1001 at interval 2 with no category gives TableOrder_1001_2.pdf under
        // wwwroot\temp.
        pl.LocalPath = $"wwwroot\\temp\\{o.Order.ConsumptionMessage?.OrderCategory?.To<DataBaseOrderTypes>() ?? DataBaseOrderTypes.TableOrder}_{o.Order.OrderId}_{o.IntervalTimes}.pdf";

        var paths = await BootstrapUploadAddress("UploadAddress");

        // Success is added to the status before rendering, so it is present even when printing
        // later fails.
        pl.Status = StautsBit.Add(pl.Status, PrintSubListStauts.Success);
        (_, pl.OutFile) = PrintHelper.HangOrderPrint(paths, pl.LocalPath, o, out var images);

        // Notice, Publish and the kitchen broadcast run before the try block, so their exceptions
        // are not caught by the print error handler.
        await OrderBusinessActionService.Notice(pl);

        OrderBusinessActionService.Publish();

        await RemoteBroadcastProxy.Broadcast(SignalRCommands.PrintToKitchen, new
        {
            intervarl = pl.IntervalTime,
            datetime = pl.DateCreated
        });
        try
        {
            PrintMessage printMessage = new(BootstrapSettingBase.Name, true);

            // Barcode mode prints the kitchen list of the current interval, adds PrintSuccessed
            // only when that print succeeds, then returns without image printing.
            if (pl.PrintMode == ParamValues.BarCode)
            {
                pl.Status = StautsBit.Add(pl.Status, await PrintHelper.CustomPrintBarCode(new(new(pl, pl.OutFile), this.GetOrderType())
                { PrintKitchen = true, KitchenList = o.Order.IntervalPrint.GetInterval(pl.IntervalTime).Details })
                        ? PrintSubListStauts.PrintSuccessed : string.Empty);

                return;
            }

            bool result = false;
            // When displayImg is false, no image ticket is printed and result stays false.
            if (displayImg)
            {
                // A manual reprint request forces autoPrint on whatever the setting says.
                bool autoPrint = await SettingAppConfigs.GetValue(SettingAppConfigs.BackEnd.AutoPrintKitchenOrderWhenTableOrder, BootstrapSettingBase.Get<bool>);
                if (pl.NeedMantualPrintRemake)
                {
                    autoPrint = true;
                }
                // The copy count comes from settings, defaulting to PrintDefaultCount.
                OrderPrintSettings orderPrintSettings = new()
                {
                    IsWeightSet = autoPrint,
                    Amount = await SettingAppConfigs.GetValue(SettingAppConfigs.BackEnd.AutoPrintKitchenOrderNumber,
                                                              () => new PrintHelper().PrintDefaultCount(),
                                                              BootstrapSettingBase.Get<int>),
                    Template = "Img",
                    OrderCategory = (DataBaseOrderTypes)o.Order.OrderCategory
                };

                // Under the ValueAdded extension, an interval holding a free-meal extra-kitchen
                // dish flagged free in Extra prints the free list instead of the annex.
                if (ModelsConfigurationStore.BaseConfig.CustomExtensionEnum == CustomExtension.ValueAdded && o.Order.IntervalPrint.GetInterval(pl.IntervalTime).Details.Any(x=>x.Dish.IsFreeMealExtraKitchen && x.Extra.ContainsKey(ExtraKey.extendOrderExtraDishIsFree)))
                {
                    result = await printMessage.KitchenPrintFreeList(o.Order, orderPrintSettings);
                } 
                else
                {
                    // The callback stores each reported value in PrintAmountDetailMap.Key,
                    // creating the map on its first call.
                    result = await printMessage.KitchenAnnexPrint(new PrintAnnex(images, o.Order.IntervalPrint.GetInterval(pl.IntervalTime).Details) { IntervalType = pl.IntervalTime }, orderPrintSettings, a =>
                    {
                        if (pl.PrintAmountDetailMap == null)
                        {
                            pl.PrintAmountDetailMap = new();
                        }

                        pl.PrintAmountDetailMap.Key = a;
                    });
                }
            }
            else
            {
                result = false;
            }
        }
        catch (Exception ex)
        {
            // Any print exception shows an error, logs the stack trace, adds PrintFailed to the
            // status and appends a failure timestamp to OutFile.
            await CrossProcessHandler.BootstrapMessage(PrintLocalization.PrintError, SwalCategory.Error);

            KernelCore.Instance.Logger.Notice("王总来电：OrderDishInteractive.PrintTempOrderSublist。打印失败，审查异常", new { ex.StackTrace }, Array.Empty<string>());

            pl.Status = StautsBit.Add(pl.Status, PrintSubListStauts.PrintFailed);
            pl.OutFile = pl.OutFile + $"_(失败{DateTime.Now.ToString("G")})";
        }
    }

    /// <summary>
    /// 拒绝打印下单单
    /// </summary>
    /// <param name="freeDishSave"></param>
    /// <param name="o"></param>
    /// <param name="needMantualPrintRemake"></param>
    /// <returns></returns>
    private async Task RefusalPrintTempOrderSublist(bool freeDishSave, PosHangOrderInfo? o, bool needMantualPrintRemake = false)
    {
        // Follows PrintTempOrderSublist except that stock is cleared after the notice instead of
        // calling Publish, there is no free-list branch, the category goes through ToPrintModel
        // and the stock category is marked Out.
        if (o is null)
        {
            return;
        }

        // 需要根据hang order不同时间添加打印信息。
        var pl = new PrintSubList();

        pl.NeedMantualPrintRemake = needMantualPrintRemake;

        pl.LocalPath = $"wwwroot\\temp\\{o.Order.ConsumptionMessage?.OrderCategory?.To<DataBaseOrderTypes>() ?? DataBaseOrderTypes.TableOrder}_{o.Order.OrderId}_{o.IntervalTimes}.pdf";

        var paths = await BootstrapUploadAddress("UploadAddress");

        pl.Status = StautsBit.Add(pl.Status, PrintSubListStauts.Success);
        (_, pl.OutFile) = PrintHelper.HangOrderPrint(paths, pl.LocalPath, o, out var images);
        await OrderBusinessActionService.Notice(pl);
        // Stock is cleared right after listeners are notified and before the kitchen broadcast.
        await InvokeRequestStockEvent(RequestType.Clear, -1);


        await RemoteBroadcastProxy.Broadcast(SignalRCommands.PrintToKitchen, new
        {
            intervarl = pl.IntervalTime,
            datetime = pl.DateCreated
        });
        try
        {
            PrintMessage printMessage = new(BootstrapSettingBase.Name, true);

            if (pl.PrintMode == ParamValues.BarCode)
            {
                pl.Status = StautsBit.Add(pl.Status, await PrintHelper.CustomPrintBarCode(new(new(pl, pl.OutFile), this.GetOrderType())
                { PrintKitchen = true, KitchenList = o.Order.IntervalPrint.GetInterval(pl.IntervalTime).Details })
                        ? PrintSubListStauts.PrintSuccessed : string.Empty);

                return;
            }

            bool result = false;
            if (displayImg)
            {
                bool autoPrint = await SettingAppConfigs.GetValue(SettingAppConfigs.BackEnd.AutoPrintKitchenOrderWhenTableOrder, BootstrapSettingBase.Get<bool>);
                if (pl.NeedMantualPrintRemake)
                {
                    autoPrint = true;
                }
                OrderPrintSettings orderPrintSettings = new()
                {
                    IsWeightSet = autoPrint,
                    Amount = await SettingAppConfigs.GetValue(SettingAppConfigs.BackEnd.AutoPrintKitchenOrderNumber,
                                                              () => new PrintHelper().PrintDefaultCount(),
                                                              BootstrapSettingBase.Get<int>),
                    Template = "Img",
                    OrderCategory = ((DataBaseOrderTypes)o.Order.OrderCategory).ToPrintModel(),
                    IsInStockCategory = PrintInStockCategory.Out //出库
                };

                // Always prints the image annex in this method, storing reported values through
                // the same callback.
                result = await printMessage.KitchenAnnexPrint(new PrintAnnex(images, o.Order.IntervalPrint.GetInterval(pl.IntervalTime).Details) { IntervalType = pl.IntervalTime }, orderPrintSettings, a =>
                {
                    if (pl.PrintAmountDetailMap == null)
                    {
                        pl.PrintAmountDetailMap = new();
                    }

                    pl.PrintAmountDetailMap.Key = a;
                });
            }
            else
            {
                result = false;
            }
        }
        catch (Exception ex)
        {
            await CrossProcessHandler.BootstrapMessage(PrintLocalization.PrintError, SwalCategory.Error);

            KernelCore.Instance.Logger.Notice("王总来电：OrderDishInteractive.PrintTempOrderSublist。打印失败，审查异常", new { ex.StackTrace }, Array.Empty<string>());
            pl.Status = StautsBit.Add(pl.Status, PrintSubListStauts.PrintFailed);
            pl.OutFile = pl.OutFile + $"_(失败{DateTime.Now.ToString("G")})";
        }
	}

	#region 数据验证

	/// <summary>
	/// 验证是否可用免单
	/// </summary>
	/// <param name="message"></param>
	/// <returns></returns>
	private Task<bool> PrevFreeOrder(ConsumptionOrderViewModel message)
    {
        // A free order is allowed only for an order that is not comped, has nothing paid (even
        // 0.01 paid blocks it) and has no printed interval.
        Func<bool> funs = () =>
        {
            if (message.Order.Sales.IsComp)
            {
                return false;
            }

            if (message.Order.Sales.Paided > 0)
            {
                return false;
            }

            // 已经下单的数据之后使用免单强制请求制作动作
            if (message.Order.IntervalPrint.Any(it => it.Status == IntervalPrintStatus.Printed))
            {
                return false;
            }

            return true;
        };

        // The checks run only when the logic is in open-dish mode or has new dishes; otherwise the
        // result is false.
        return message.Logic.OpenDish
            ? Task.FromResult(funs())
            : message.Logic.IsNewDish()
            ? Task.FromResult(funs())
            : Task.FromResult(false);
    }

    private bool CheckIsBrushCardLimits(long dishId)
    {
        // A dish in the restricted list shows the production-limit message, which is not awaited,
        // and returns false at once.
        if (ActivationProduct.Instance.Current.GetRestrictedDishes().Contains(dishId) == true)
        {
            CrossProcessHandler.BootstrapMessage(Localization.ProductionLimitCount(CardDetailDialog.COUNT), SwalCategory.Error).ConfigureAwait(false);
            return false;
        }

        return true;
    }

    #endregion
}
