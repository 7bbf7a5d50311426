/*
 * Order helpers for copying an order and for editing an item's cooking and feeding rows. DeepClone
 * round-trips through Json.NET, so anything Json.NET skips when writing, such as properties whose
 * ShouldSerialize returns false, comes back at its default in the copy. GetItemAllSubItems
 * flattens a dish tree depth first. AddOrderItemCookingOrFeeding and ChangeOrderItemFeedingNum
 * merge rows or enforce the dish's must-choose limits, and link newly added rows to the dish's Id
 * and GroupUniFlag. Neither of them refreshes amounts; CalcFeedingOrCookingAmount does that when
 * called.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class OrderModel
{
    /// <summary>
    /// 深拷贝（经 json 复制，修改拷贝不影响原订单）
    /// </summary>
    public OrderModel DeepClone()
    {
        return JsonConvert.DeserializeObject<OrderModel>(JsonConvert.SerializeObject(this));
    }

    /// <summary>
    /// 菜品的全部下级菜品（子菜、打包盒，逐级展开）：containSelf 为 true 时包含菜品本身，
    /// containFeedAndCook 为 true 时包含各级的加料与做法
    /// </summary>
    public static List<OrderItemData> GetItemAllSubItems(OrderItemData item, bool containSelf, bool containFeedAndCook)
    {
        var result = new List<OrderItemData>();
        // A null item gives an empty list rather than null.
        if (item == null)
        {
            return result;
        }
        if (containSelf)
        {
            result.Add(item);
        }
        if (containFeedAndCook)
        {
            // For each level, that level's feedings come before its cookings, and both come before
            // its child rows.
            result.AddRange(item.FeedItems ?? new List<OrderItemData>());
            result.AddRange(item.CookItems ?? new List<OrderItemData>());
        }
        // Child items come before box items, and each is followed right away by its own subtree.
        // Recursion always passes containSelf true so nested rows list themselves. Example: dish A
        // with feeding F and child B, where B has cooking C, with both flags true, gives A, F, B,
        // C.
        foreach (var child in (item.ChildItems ?? new List<OrderItemData>()).Concat(item.BoxItems ?? new List<OrderItemData>()))
        {
            result.AddRange(GetItemAllSubItems(child, true, containFeedAndCook));
        }
        return result;
    }

    /// <summary>
    /// 把一个做法或加料加到菜品的做法/加料列表（items 为做法与加料合在一起的列表）：
    /// 加料已有同一加料时数量相加，做法已有同一做法时替换；
    /// 同一做法类别有最多选择数要求时，最多选 1 个的替换该类别已选的，已选满的去掉最早选的
    /// </summary>
    /// <param name="items">菜品的做法与加料</param>
    /// <param name="dish">所属菜品</param>
    /// <param name="request">要加的做法或加料（BusinessLogicBiz.OrderOneRequest 生成）</param>
    /// <param name="mustRequestExtraVm">菜品的必选做法要求（没有要求时为 null）</param>
    public static void AddOrderItemCookingOrFeeding(List<OrderItemData> items, OrderItemData dish, OrderItemData request, DishMustRequestExtraVModel mustRequestExtraVm)
    {
        if (items == null || request == null)
        {
            return;
        }
        // The request is linked to the dish before matching, so a replacing cooking row already
        // carries the parent Id. When an existing feeding absorbs the count, this request is not
        // added.
        if (dish != null)
        {
            request.ParentItemId = dish.Id;
            request.PrincipalChildUniFlag = dish.GroupUniFlag;
        }
        var isFeeding = request.ItemType == OrderDishItemType.Feeding;
        // Matching uses type and RequestId; feedings must also match ItemId, so two feedings with
        // the same RequestId but different ItemId stay separate rows.
        var same = items.FirstOrDefault(t => t.ItemType == request.ItemType && t.RequestId == request.RequestId && (!isFeeding || t.ItemId == request.ItemId));
        if (same != null)
        {
            if (isFeeding)
            {
                // Example: an existing feeding with ItemNum 1 plus a request with ItemNum 2 gives
                // 3. Quantity is kept equal to ItemNum.
                same.ItemNum += request.ItemNum;
                same.Quantity = same.ItemNum;
            }
            else
            {
                // A matching cooking row is replaced in place, so it keeps its position in the
                // list.
                items[items.IndexOf(same)] = request;
            }
            return;
        }
        // A limit applies only when the dish has a must-choose entry for the request's ItemTypeId,
        // of the matching cooking or feeding kind, with a positive MaxNum.
        var mustType = mustRequestExtraVm?.MustRequestTypes?.FirstOrDefault(t => t.TypeId == request.ItemTypeId
            && t.Type == (isFeeding ? RomRequestType.Feeding : RomRequestType.Cooking));
        if (mustType != null && mustType.MaxNum > 0)
        {
            var sameType = items.Where(t => t.ItemType == request.ItemType && t.ItemTypeId == request.ItemTypeId).ToList();
            if (mustType.MaxNum == 1)
            {
                // With MaxNum 1, every chosen row of that type is removed, so the new request
                // becomes the only choice.
                sameType.ForEach(t => items.Remove(t));
            }
            else if (sameType.Count >= mustType.MaxNum)
            {
                // Example: with MaxNum 3 and three rows of the type already chosen, the first one
                // in list order is removed before the new one is added, which keeps the count at
                // 3.
                items.Remove(sameType[0]);
            }
        }
        items.Add(request);
    }

    /// <summary>
    /// 改加料数量：changeType 为 1 时加 1 份，为 2 时减 1 份；减到 0 时去掉该加料；列表中没有该加料时加 1 份即加入；
    /// 同一加料类别有最多选择数要求时，加后的总数量不能超过它（超过时不改）
    /// </summary>
    /// <param name="feedItems">菜品的加料</param>
    /// <param name="dish">所属菜品</param>
    /// <param name="feeding">要改数量的加料</param>
    /// <param name="changeType">1 增加，2 减少</param>
    /// <param name="mustRequestExtraVm">菜品的必选做法要求（没有要求时为 null）</param>
    public static void ChangeOrderItemFeedingNum(List<OrderItemData> feedItems, OrderItemData dish, OrderItemData feeding, int changeType, DishMustRequestExtraVModel mustRequestExtraVm)
    {
        // Any changeType other than 1 or 2 gives offset 0, and the method then does nothing.
        var offset = changeType == 1 ? 1 : changeType == 2 ? -1 : 0;
        if (feedItems == null || feeding == null || offset == 0)
        {
            return;
        }
        // The row is looked up first by reference, then by a non-empty GroupUniFlag, then by type,
        // RequestId and ItemId. This way an equivalent feeding object still finds the row already
        // in the list.
        var target = feedItems.FirstOrDefault(t => t == feeding)
            ?? feedItems.FirstOrDefault(t => !string.IsNullOrEmpty(feeding.GroupUniFlag) && t.GroupUniFlag == feeding.GroupUniFlag)
            ?? feedItems.FirstOrDefault(t => t.ItemType == feeding.ItemType && t.RequestId == feeding.RequestId && t.ItemId == feeding.ItemId);
        if (offset > 0)
        {
            // Only increases are checked. The total adds the ItemNum of every row with the same
            // ItemTypeId. Example: with MaxNum 3 and rows of that type totalling 3, adding 1 would
            // give 4, so the call returns without a change.
            var mustType = mustRequestExtraVm?.MustRequestTypes?.FirstOrDefault(t => t.TypeId == feeding.ItemTypeId && t.Type == RomRequestType.Feeding);
            if (mustType != null && mustType.MaxNum > 0)
            {
                var typeNum = feedItems.Where(t => t.ItemTypeId == feeding.ItemTypeId).Sum(t => t.ItemNum);
                if (typeNum + offset > mustType.MaxNum)
                {
                    return;
                }
            }
        }
        if (target == null)
        {
            // A feeding that is not yet in the list is added only on an increase, with ItemNum and
            // Quantity 1. A decrease for it does nothing.
            if (offset > 0)
            {
                if (dish != null)
                {
                    feeding.ParentItemId = dish.Id;
                    feeding.PrincipalChildUniFlag = dish.GroupUniFlag;
                }
                feeding.ItemNum = offset;
                feeding.Quantity = offset;
                feedItems.Add(feeding);
            }
            return;
        }
        var num = target.ItemNum + offset;
        // Reaching zero or below removes the row instead of keeping it at zero.
        if (num <= 0)
        {
            feedItems.Remove(target);
            return;
        }
        target.ItemNum = num;
        target.Quantity = num;
    }

    /// <summary>
    /// 重新计算做法或加料（及其下级）的金额
    /// </summary>
    public static void CalcFeedingOrCookingAmount(OrderItemData item)
    {
        // A null item is ignored.
        item?.RefreshAmount();
    }
}
