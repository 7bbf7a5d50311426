/*
 * Shows a dialog where the user picks a year in a number box and then clicks one of twelve month
 * tiles to set a pending month. The chosen year and month are kept in private state until Confirm
 * copies the pending month into SelectedMonth and closes the dialog with a Yes result. The markup
 * is built by hand in BuildRenderTree rather than from a Razor template.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Booking
{
    public class BookingMonthPickerDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// This one value is added as a valueless attribute to each plain element and to the
        /// button, but it is not passed to the number input component.
        /// </summary>
        private const string ScopeAttribute = "b-ja8m8ihwji";

        [Microsoft.AspNetCore.Components.Parameter]
        public DateTime SelectedMonth { get; set; }
        /// <summary>
        /// Set from SelectedMonth and changed by the number input, but it only affects PickerMonth
        /// once a tile is clicked.
        /// </summary>
        private int Year { get; set; }
        /// <summary>
        /// A tile click always sets day 1, but the copy taken from SelectedMonth keeps whatever day
        /// and time that value had.
        /// </summary>
        private DateTime PickerMonth { get; set; }
        protected override async Task OnInitializedAsync()
        {
            Year = SelectedMonth.Year;
            PickerMonth = SelectedMonth;
            await base.OnInitializedAsync();
        }
        /// <summary>
        /// These are four rows of three month numbers, and the render loop draws each inner list as
        /// one row of tiles.
        /// </summary>
        private List<List<int>> MonthDatas = new List<List<int>>() { new List<int>() { 1, 2, 3 }, new List<int>() { 4, 5, 6 }, new List<int>() { 7, 8, 9 }, new List<int>() { 10, 11, 12 } };
        private void SelectMonth(int month)
        {
            // For example, with Year at 2024 a click on tile 3 gives 2024-03-01; changing the year
            // afterwards leaves this value at 2024.
            this.PickerMonth = new DateTime(this.Year, month, 1);
        }
        public async Task Confirm()
        {
            // If no tile was clicked, PickerMonth still holds the initial month, so that value is
            // what gets stored.
            SelectedMonth = PickerMonth;
            await this.Close(DialogResult.Yes);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "month");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenComponent<BootstrapInputNumber<int>>(3);
            builder.AddComponentParameter(4, "ShowButton", true);
            builder.AddComponentParameter(5, "Min", "1991");
            builder.AddComponentParameter(6, "Value", Year);
            // ValueChanged, together with ValueExpression, keeps Year in step with the input, like
            // a two-way bind.
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Year = value));
            builder.AddComponentParameter(8, "ValueExpression", (Expression<Func<int>>)(() => Year));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, ScopeAttribute);
            foreach (var row in MonthDatas)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, ScopeAttribute);
                foreach (var month in row)
                {
                    builder.OpenElement(14, "div");
                    // Each foreach pass gets its own month variable, so every tile's handler sends
                    // its own number rather than the last value, 12.
                    builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectMonth(month)));
                    builder.AddAttribute(16, ScopeAttribute);
                    builder.AddContent(17, month);
                    builder.AddMarkupContent(18, "月");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, ScopeAttribute);
            builder.OpenElement(22, "button");
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            builder.AddAttribute(24, ScopeAttribute);
            builder.AddMarkupContent(25, "确认");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
