/*
 * Shows the details of one ticket-out setting in a dialog and lets the user open a second dialog
 * listing what that setting covers. On initialization the setting is looked up by id among all
 * view models from InitViewModelUtils. showDetail then takes one of four related-id lists from it:
 * dishes, dish categories, cooking requests or tables. It groups the matching cached items under a
 * parent: category, top-level category, request type or floor. The groups and a title go to
 * TicketOutDetialItemMoreDialog.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Print.TicketOut
{
    /// <summary>
    /// 出单设置详情弹框
    /// </summary>
    public partial class TicketOutDetialDialog 
        : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        /// <summary>
        /// Read once during initialization to pick the view model; an id with no match leaves an
        /// empty model.
        /// </summary>
        [Parameter]
        public long TicketOutId { get; set; }

        /// <summary>
        /// Not read in this code-behind; starts at 1.
        /// </summary>
        public int tabtype = 1;


        /// <summary>
        /// Starts as an empty instance so the component has a non-null model before initialization
        /// finishes.
        /// </summary>
        private TicketOutViewModel ticketOut = new TicketOutViewModel();

        protected override async Task OnInitializedAsync()
        {
            // The lambda does no real awaiting; Task.CompletedTask only gives the async lambda
            // something to await.
            await base.Invoke(async () =>
            {
                // FirstOrDefault takes the first setting whose id matches, and the ?? fallback
                // keeps ticketOut non-null when nothing matches.
                ticketOut = InitViewModelUtils.GetAllTicketOutViewModel().FirstOrDefault(x => x.TicketOutId == TicketOutId) ?? new TicketOutViewModel();
                await Task.CompletedTask;
            });

            // The base initialization runs only after the lookup, so ticketOut is set by then.
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 查看关联范围详情
        /// </summary>
        private async Task showDetail(int type)
        {
            // For a type other than 1 to 4, no case matches, and the dialog still opens with an
            // empty title and an empty group list.
            var title = "";
            var viewModels = new List<TicketOutDetialItemMoreDialog.TicketOutDetialItemMoreViewModel>();
            switch (type)
            {
                case 1:
                    title = "菜品范围[按菜品]";
                    var dishes = DataCache.Instance.Dishes;
                    // Where and ToList build a new list, so reassigning the local narrows it to
                    // the related dishes without changing the cached collection.
                    dishes = dishes.Where(x => ticketOut.RelatedDishIds.Contains(x.DishId)).ToList();
                    var dishTypeIds = dishes.Select(x => x.DishTypeId).Distinct().ToList();
                    //分类
                    viewModels = DataCache.Instance.DishTypes
                        .Where(x => x.ParentId > 0 && dishTypeIds.Contains(x.DishTypeId)).ToList()
                        .Select(x =>
                        {
                            return new TicketOutDetialItemMoreDialog.TicketOutDetialItemMoreViewModel
                            {
                                TypeId = x.DishTypeId,
                                TypeName = x.DishTypeName,
                                DataNameList = dishes.Where(w => w.DishTypeId == x.DishTypeId).Select(w => w.DishName)
                                .ToList()
                            };
                        }).ToList();

                    break;
                case 2:
                    title = "菜品范围[按分类]";
                    var dishTypes = DataCache.Instance.DishTypes;
                    dishTypes = dishTypes.Where(x => ticketOut.RelatedDishTypeIds.Contains(x.DishTypeId)).ToList();
                    // Related categories are grouped under their parents, so a top-level category
                    // appears only as the head of related sub-categories whose ParentId is its id.
                    var bigDishTypeIds = dishTypes.Select(x => x.ParentId).Distinct().ToList();

                    viewModels = DataCache.Instance.DishTypes
                        .Where(x => x.ParentId == 0 && bigDishTypeIds.Contains(x.DishTypeId)).ToList()
                        .Select(x =>
                        {
                            return new TicketOutDetialItemMoreDialog.TicketOutDetialItemMoreViewModel
                            {
                                TypeId = x.DishTypeId,
                                TypeName = x.DishTypeName,
                                DataNameList = dishTypes.Where(w => w.ParentId == x.DishTypeId).Select(w => w.DishTypeName)
                                .ToList()
                            };
                        }).ToList();
                    break;
                case 3:
                    title = "菜品范围[按做法]";
                    var cookings = DataCache.Instance.Cookings;
                    cookings = cookings.Where(x => ticketOut.RelatedRequestIds.Contains(x.RequestId)).ToList();
                    // Requests are grouped by their request type. Each group lists only the
                    // related requests of that type.
                    var requestTypeIds = cookings.Select(x => x.RequestTypeId).Distinct().ToList();

                    viewModels = DataCache.Instance.RequestTypes
                        .Where(x => requestTypeIds.Contains(x.RequestTypeId)).ToList()
                        .Select(x =>
                        {
                            return new TicketOutDetialItemMoreDialog.TicketOutDetialItemMoreViewModel
                            {
                                TypeId = x.RequestTypeId,
                                TypeName = x.RequestTypeName,
                                DataNameList = cookings.Where(w => w.RequestTypeId == x.RequestTypeId).Select(c => c.RequestName)
                                .ToList()
                            };
                        }).ToList();
                    break;
                case 4:
                    title = "桌台范围";
                    var tables = DataCache.Instance.Tables;
                    tables = tables.Where(x => ticketOut.RelatedTableIds.Contains(x.DiningTableId)).ToList();
                        // Tables are grouped by floor. A floor is listed only if at least one
                        // related table is on it.
                        var floorIds = tables.Select(x => x.FloorId).Distinct().ToList();
                    viewModels = DataCache.Instance.Floors
                        .Where(x => floorIds.Contains(x.FloorId)).ToList()
                        .Select(x =>
                        {
                            return new TicketOutDetialItemMoreDialog.TicketOutDetialItemMoreViewModel
                            {
                                TypeId = x.FloorId,
                                TypeName = x.FloorName,
                                DataNameList = tables.Where(w => w.FloorId == x.FloorId).Select(w => w.TableName)
                                .ToList()
                            };
                        }).ToList();
                    break;
            }

              // The dictionary keys "Title" and "ViewModels" are passed as parameters to
              // TicketOutDetialItemMoreDialog, so they have to match that component's parameter
              // names.
              var option = new DialogCompOption
            {
                Title = title,
                Size = BootstrapBlazor.Components.Size.Medium,
                ComponentParamters = new Dictionary<string, object>
                {
                    { "Title",  title},
                    { "ViewModels",  viewModels }


                },
            };

            // The dialog is awaited, but its DialogResult is discarded.
            await AlertDialog.ShowDialog<TicketOutDetialItemMoreDialog, BootstrapBlazor.Components.DialogResult>(option);
        }
    }
}
