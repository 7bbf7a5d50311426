/*
 * Sends kitchen-state changes for order items to the service: urgent, call-up, return and
 * reminder. Each action first awaits the service call, then sets isSuccess and reloads the dishes
 * through RefreshOrderDishes. The call-up and reminder actions then show a confirmation message.
 * The parameterless versions act on every entry in items by its GroupUniFlag, while the overloads
 * take a list of flags that is already built.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using BootstrapBlazor.Components;

using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.POS.Components;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 订单点菜交互类（已重构）
    /// 
    /// 负责订单点菜模块的所有用户交互操作，包括：
    /// - 订单菜品操作：添加、删除、更新菜品（BaseOrderDishInteractive.cs）
    /// - 起菜、催菜、退菜等订单操作
    /// - 订金支付处理（BasePayCashInteractive.cs）
    /// - 菜品规格选择和特殊要求设置
    /// - 订单状态管理和同步
    /// 
    /// 使用部分类设计，按功能分离到不同文件，提高代码可维护性。
    /// 通过继承共享类减少代码重复，统一逻辑处理。
    /// </summary>
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        #region 订单操作

        public async Task ChangeOrderStateToUrgent()
        {
            // If at least one entry is already urgent, only those entries are sent, with the flag
            // set to true. For example, with A urgent and B not, only A's GroupUniFlag is sent.
            if (items.Any(a => a.Item.IsUrgent == 1))
            {
                await this.Service.SetItemIsUrgent(this.items.Where(a => a.Item.IsUrgent == 1).Select(a => a.Item.GroupUniFlag).ToList(), true);
            }
            else
            {
                // No entry in items is urgent here, so every flag is sent with a value taken from
                // the single field item rather than from the entries themselves.
                await this.Service.SetItemIsUrgent(this.items.Select(a => a.Item.GroupUniFlag).ToList(), this.item.Item.IsUrgent == 1);
            }

            // The flag is set before the refresh, so it is already true while the dishes reload.
            this.isSuccess = true;
            await this.RefreshOrderDishes();
        }

        public async Task ChangeOrderStateToCallUp()
        {
            await this.Service.SetItemCallUp(items.Select(a => a.Item.GroupUniFlag).ToList());

            this.isSuccess = true;
            await this.RefreshOrderDishes();
            await this.Container.AlertDialog.ShowInfoMessage("起菜成功");
        }

        public async Task ChangeOrderStateToReturn(ReturnOrderItemParamVModel param)
        {
            // The return parameters go to the service as given; no flag list is built from items.
            await this.Service.ReturnOrderItem(param);

            this.isSuccess = true;
            await this.RefreshOrderDishes();
        }

        /// <summary>
        /// Unlike the parameterless version, this one refreshes before setting isSuccess.
        /// </summary>
        public async Task ChangeOrderStateToCallUp(List<string> result)
        {
            await this.Service.SetItemCallUp(result);
            await this.RefreshOrderDishes();
            this.isSuccess = true;
            await this.Container.AlertDialog.ShowInfoMessage("起菜成功");
        }

        public async Task ChangeOrderStateToRemind()
        {
            await this.Service.ReminderOrderItem(items.Select(a => a.Item.GroupUniFlag).ToList());

            this.isSuccess = true;
            await this.RefreshOrderDishes();
            await this.Container.AlertDialog.ShowInfoMessage("催菜成功");
        }

        /// <summary>
        /// 提醒上菜带弹框返回结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public async Task ChangeOrderStateToRemind(List<string> result)
        {
            // Takes the flags chosen in a dialog instead of reading them from items.
            await this.Service.ReminderOrderItem(result);
            await this.RefreshOrderDishes();

            this.isSuccess = true;
            await this.Container.AlertDialog.ShowInfoMessage("催菜成功");
        }
        #endregion
    }
}
