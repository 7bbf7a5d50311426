/*
 * Shows the reason and notice lists for online orders, with reasonNoticeType choosing which tab
 * set is drawn: 1 for the eleven reason tabs and 2 for the two notice tabs, with 0 turned into 1
 * during loading. After the first render the page reads the cached Reasons list, selects a default
 * tab and redraws. Selecting a tab runs GoReasonDetail, which stores the type, sets a title and
 * filters reasons down to that type. The filtered list and the type are then passed as parameters
 * to OnlineReasonComp.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Pages.ShopSetting.BusinessSetting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public class OnlineReasonPage:POS.Components.Cores.BaseComponent
    {
        /// <summary>
        /// Chooses the tab set: 1 for reasons, 2 for notices. LoadData turns 0 into 1, and any
        /// other value renders no tabs while CustomNoticeOrderFood is still selected.
        /// </summary>
        [Parameter]
        public int reasonNoticeType { get; set; }

        /// <summary>
        /// Every reason read from the cache; each tab shows the subset whose ReasonType equals the
        /// numeric value of the tab's enum.
        /// </summary>
        public List<BiReasonInfo> reasons = new List<BiReasonInfo>();


        private string CurrentTitle { get; set; } = "";
        private List<BiReasonInfo> CurrentReasons { get; set; } = new List<BiReasonInfo>();
        /// <summary>
        /// Selected tab type; it drives the active class on the tabs and is passed to
        /// OnlineReasonComp.
        /// </summary>
        private ReasonTypeEnum reasonType;

        /// <summary>
        /// Reason tabs in display order; each label is the tab text and each type is the filter key
        /// handed to GoReasonDetail.
        /// </summary>
        private static readonly (ReasonTypeEnum Type, string Label)[] ReasonTabs =
        {
            (ReasonTypeEnum.CustomOrder, "整单备注"),
            (ReasonTypeEnum.CustomTable, "桌台备注"),
            (ReasonTypeEnum.FoodDiscount, "单品折扣理由"),
            (ReasonTypeEnum.WholeFoodDiscount, "整单折扣理由"),
            (ReasonTypeEnum.Present, "赠菜理由"),
            (ReasonTypeEnum.Free, "免单理由"),
            (ReasonTypeEnum.Back, "退菜理由"),
            (ReasonTypeEnum.CancelThirdPartyOrder, "退单理由"),
            (ReasonTypeEnum.CancelOrder, "订单作废理由"),
            (ReasonTypeEnum.CheckOutReverse, "反结账理由"),
            (ReasonTypeEnum.Reservation, "取消预订理由"),
        };

        /// <summary>
        /// Tabs drawn when reasonNoticeType is 2.
        /// </summary>
        private static readonly (ReasonTypeEnum Type, string Label)[] NoticeTabs =
        {
            (ReasonTypeEnum.CustomNoticeOrderFood, "常用单品通知"),
            (ReasonTypeEnum.CustomNoticeOrder, "常用整单通知"),
        };


        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }


        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                //注册数据加载
                await LoadData();
                // Default selection after loading: a parameter of 0 has already become 1 here, so
                // CustomOrder is chosen, while 2 picks the first notice tab. The later
                // StateHasChanged is needed because the first render ran with the default
                // reasonType and an empty CurrentReasons, and with no tabs at all if the parameter
                // was 0.
                if (reasonNoticeType == 1)
                {
                    //默认First
                    await GoReasonDetail(ReasonTypeEnum.CustomOrder);
                }
                else
                {
                    await GoReasonDetail(ReasonTypeEnum.CustomNoticeOrderFood);
                }
              
                StateHasChanged();
            }
        }

        /// <summary>
        /// 加载并显示页面数据
        /// </summary>
        private async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {

                // Fallback for an unset parameter: 0 becomes 1, so the page shows the reason tabs.
                reasonNoticeType = reasonNoticeType == 0 ? 1 : reasonNoticeType;
                //获取数据
                await RefreshReason();
              
            }, "加载中，请稍候...", null, null, 200);

        }


        private async Task RefreshReason()
        {
            // Filled once per page load; GoReasonDetail filters this field, not the cache, on
            // every tab click.
            reasons = Business.DataCache.Instance.Reasons;
            await Task.CompletedTask;
        }

        private async Task GoReasonDetail(ReasonTypeEnum type)
        {

            reasonType = type;
            // The title switch also maps CancelThirdOrderFood and CancelDistribution, which
            // neither tab array lists; any unmatched type gets the generic title.
            switch (type)
            {
                case ReasonTypeEnum.CustomOrder:
                    CurrentTitle = "整单备注";
                    break;
                case ReasonTypeEnum.CustomTable:
                    CurrentTitle = "桌台备注";
                    break;
                case ReasonTypeEnum.FoodDiscount:
                    CurrentTitle = "单品折扣理由";
                    break;
                case ReasonTypeEnum.WholeFoodDiscount:
                    CurrentTitle = "整单折扣理由";
                    break;
                case ReasonTypeEnum.Present:
                    CurrentTitle = "赠菜理由";
                    break;
                case ReasonTypeEnum.Free:
                    CurrentTitle = "免单理由";
                    break;
                case ReasonTypeEnum.Back:
                    CurrentTitle = "退菜理由";
                    break;
                case ReasonTypeEnum.CancelThirdPartyOrder:
                    CurrentTitle = "退单理由";
                    break;
                case ReasonTypeEnum.CancelThirdOrderFood:
                    CurrentTitle = "拒单理由";
                    break;
                case ReasonTypeEnum.CancelOrder:
                    CurrentTitle = "订单作废理由";
                    break;
                case ReasonTypeEnum.CheckOutReverse:
                    CurrentTitle = "反结账理由";
                    break;
                case ReasonTypeEnum.Reservation:
                    CurrentTitle = "取消预订理由";
                    break;
                case ReasonTypeEnum.CancelDistribution:
                    CurrentTitle = "取消配送理由";
                    break;
                case ReasonTypeEnum.CustomNoticeOrderFood:
                    CurrentTitle = "常用单品通知";
                    break;
                case ReasonTypeEnum.CustomNoticeOrder:
                    CurrentTitle = "常用整单通知";
                    break;
                default:
                    CurrentTitle = "备注设置";
                    break;
            }
            // Compares the stored int ReasonType with the enum's numeric value; ToList builds a
            // new list on each call, so OnlineReasonComp receives a different list instance
            // whenever the tab changes.
            CurrentReasons = reasons.Where(r => r.ReasonType == (int)type).ToList();
            await Task.CompletedTask;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "b-setting-panel");
            builder.AddAttribute(2, "data-flag", "OnlineReasonPage");

            builder.OpenElement(3, "section");
            builder.AddAttribute(4, "class", "b-setting-panel__body panel-body");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "reson");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "reson__body");

            //理由分类
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "reson-type");
            // The two checks are separate, so a value other than 1 or 2 draws an empty reson-type
            // div.
            if (reasonNoticeType == 1)
            {
                BuildReasonTabs(builder, ReasonTabs);
            }
            if (reasonNoticeType == 2)
            {
                BuildReasonTabs(builder, NoticeTabs);
            }
            builder.CloseElement();

            //理由列表
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "reson-list");
            // The child component gets the current filtered list and type as parameters on every
            // render of this page.
            builder.OpenComponent<OnlineReasonComp>(13);
            builder.AddComponentParameter(14, "CurrentReasons", CurrentReasons);
            builder.AddComponentParameter(15, "ReasonType", reasonType);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Tabs are added in array order, each using the same sequence numbers 20 to 23, because
        /// the loop body is a single source location.
        /// </summary>
        private void BuildReasonTabs(RenderTreeBuilder builder, (ReasonTypeEnum Type, string Label)[] tabs)
        {
            foreach (var tab in tabs)
            {
                // A per-iteration local, so each click handler calls GoReasonDetail with its own
                // tab's type.
                var type = tab.Type;
                builder.OpenElement(20, "div");
                // Only the tab whose type equals reasonType gets "active"; a click updates
                // reasonType through GoReasonDetail, and the highlight moves on the next render.
                builder.AddAttribute(21, "class", "reson-type__item " + (reasonType == type ? "active" : ""));
                builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoReasonDetail(type)));
                builder.AddContent(23, tab.Label);
                builder.CloseElement();
            }
        }
    }
}
