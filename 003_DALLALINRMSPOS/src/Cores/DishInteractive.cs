using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// Callbacks a child view uses to refresh the ordering screen it belongs to. The refreshes are
    /// async and should be awaited before relying on updated state.
    /// </summary>
    public interface ICommonOrderDishInteractive
    {
        // 容器狀態改變
        void ContainerStateHasChanged();

        /// <summary>
        /// 刷新點餐區
        /// </summary>
        Task RefreshOrderDishes();

        /// <summary>
        /// 刷新點餐區
        /// </summary>
        Task RefreshOrderDishes(ShowOrderItemVModel item);

        /// <summary>
        /// 刷新菜品售罄緩存數據
        /// </summary>
        /// <returns></returns>
        Task RefreshDishSaleOutCacheData();

        /// <summary>
        /// 檢測是否為空
        /// </summary>
        ShowOrderItemVModel CheckIsEmptySelectedDish(string errMsg = "", bool throwErrMsg = true);
    }

    /// <summary>
    /// Same refresh contract for views working on OrderItemData rather than ShowOrderItemVModel.
    /// </summary>
    public interface IOrderChildDishInteractive
    {
        // 容器狀態改變
        void ContainerStateHasChanged();

        /// <summary>
        /// 刷新點餐區
        /// </summary>
        Task RefreshOrderDishes();

        /// <summary>
        /// 刷新菜品售罄緩存數據
        /// </summary>
        /// <returns></returns>
        Task RefreshDishSaleOutCacheData();

        /// <summary>
        /// 檢測是否為空
        /// </summary>
        OrderItemData CheckIsEmptySelectedDish(string errMsg = "", bool throwErrMsg = true);
    }

    /// <summary>
    /// 點餐模式
    /// </summary>
    public interface IOrderDishInteractive
    {
        /// <summary>
        /// 開啟或關閉多選
        /// </summary>
        Task SetOrCancelMultiSelect();

        /// <summary>
        /// 重置結算
        /// </summary>
        Task ResetSettle();

        /// <summary>
        /// 刷新點餐區
        /// </summary>
        Task RefreshOrderDishes(ShowOrderItemVModel defaultSelected);

        /// <summary>
        /// 刷新點餐區
        /// </summary>
        Task RefreshOrderDishes();

        /// <summary>
        /// 刷新菜品售罄緩存數據
        /// </summary>
        /// <returns></returns>
        Task RefreshDishData();

        /// <summary>
        /// 刷新菜品售罄緩存數據 ， 如 FromDB = true 則重新從DB加載
        /// </summary>
        /// <returns></returns>
        Task RefreshDishSaleOutCacheData(bool refreshFromDb = false);

        /// <summary>
        /// 點菜後操作
        /// </summary>
        Task AfterOrderDish();

        /// <summary>
        /// 結算後操作
        /// </summary>
        Task AfterSettled();

        /// <summary>
        /// 刷新消費劵項目
        /// </summary>
        Task RefreshConsumptionService();

        /// <summary>
        /// 刷新會員卡詳細
        /// </summary>
        Task RefreshMemberCardDetailInfo(CardDetailVModel card);

        /// <summary>
        /// 選中的點單
        /// </summary>
        ShowOrderItemVModel SelectedItem { get; }

        /// <summary>
        /// Async so the container can refresh dependent areas before the call completes.
        /// </summary>
        Task SetSelectedItem(ShowOrderItemVModel item);

        /// <summary>
        /// 檢測是否為空
        /// </summary>
        ShowOrderItemVModel CheckIsEmptySelectedDish(bool throwErrMsg = true, string errMsg = "");

        /// <summary>
        /// 批量選中檢測是否為空
        /// </summary>
        /// <param name="throwErrMsg"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        List<ShowOrderItemVModel> CheckIsEmptyMulptileSelectedItem(bool throwErrMsg, string errMsg);

        // 容器狀態改變
        void ContainerStateHasChanged();

        /// <summary>
        /// 固定烹饪方式容器
        /// </summary>
        bool IsFixedCookingContainter { get; }

        /// <summary>
        /// 固定烹饪方式
        /// </summary>
        Task RefreshFixedCookingContainer(ShowOrderItemVModel item);

        /// <summary>
        /// 點餐容器頁面類型
        /// </summary>
        int ContainerPageType { get; }
    }
}
