/*
 * Multi-select dialog over the cached dish types that have a parent, shown as clickable tiles. It
 * copies the incoming SelectedDishTypeIds into its own selectedIds list and toggles ids there on
 * each click. When the confirm button is pressed, Submit passes that list to Close.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Generic;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public class BaseDishTypeSelectDialog : BaseDialog<List<long>>
    {
        [Parameter]
        public List<long> SelectedDishTypeIds { get; set; }
        List<BiDishTypeInfo> dishTypes = new();
        List<long> selectedIds = new();
        protected override Task OnInitializedAsync()
        {
            // Only dish types with ParentId above zero are listed.
            dishTypes = DataCache.Instance.DishTypes.FindAll(t=>t.ParentId > 0);
            if(SelectedDishTypeIds != null)
            {
                // Ids are copied one by one, so toggling never changes the caller's list. A null
                // parameter leaves the selection empty.
                SelectedDishTypeIds.ForEach(t=>selectedIds.Add(t));
            }
            return base.OnInitializedAsync();
        }

        /// <summary>
        /// Toggles the clicked tile: a selected id is removed and any other is added, and the next
        /// render updates the tile's selected class.
        /// </summary>
        private Task DishTypeClick(BiDishTypeInfo dishType)
        {
            if(selectedIds.Contains(dishType.DishTypeId))
            {
                selectedIds.Remove(dishType.DishTypeId);
            }
            else
            {
                selectedIds.Add(dishType.DishTypeId);
            }
            return Task.CompletedTask;
        }

        public override Task Submit()
        {
            return Close(selectedIds);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dialog-main");
            // With no eligible dish types the main area stays empty, but confirm still returns the
            // current selection.
            if (!dishTypes.IsNullOrEmpty())
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "dish-type-grid");
                foreach (var dishType in dishTypes)
                {
                    var isSelected = selectedIds.Contains(dishType.DishTypeId);
                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "class", "dish-type-item " + (isSelected ? "selected" : ""));
                    builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DishTypeClick(dishType)));
                    builder.AddContent(9, dishType.DishTypeName);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "dialog-footer");
            builder.OpenComponent<Button>(12);
            builder.AddComponentParameter(13, "Size", Size.Large);
            // Submit is passed as the click delegate through OnClickWithoutRender.
            builder.AddComponentParameter(14, "OnClickWithoutRender", (Func<Task>)Submit);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(content => content.AddContent(0, "确定")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
