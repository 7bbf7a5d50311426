/*
 * Shows a dialog that gets the machine's IPv4 address through WindowsHelper and lists the entries
 * in ips, each with a button that closes the dialog and returns that string. SearchPrinter runs
 * during initialization and again after the first render. It clears isSearching on every path, and
 * when ips holds exactly one entry it closes the dialog with that entry without waiting for a
 * choice. BuildRenderTree shows one of three views, chosen from isSearching and ips: a waiting
 * message, a red not-found message, or the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BootstrapBlazor.Components;

namespace DALLALIN.RMS.POS.Pages.Common
{
    public class SearchNetPrinterDialog : BaseDialog<string>
    {
        /// <summary>
        /// Candidate addresses drawn as the list; a single entry makes SearchPrinter close the
        /// dialog with it straight away.
        /// </summary>
        private List<string> ips = new List<string>();
        private bool isSearching = false;
        protected override async Task OnInitializedAsync()
        {
            // Set before awaiting the search, so a render that happens while it runs shows the
            // waiting message instead of the empty-list message.
            isSearching = true;
            await SearchPrinter();
            await base.OnInitializedAsync();
        }
        private async Task SearchPrinter()
        {
            string currentIPv4 = string.Empty;
            if (string.IsNullOrWhiteSpace(currentIPv4))
            {
                currentIPv4 = WindowsHelper.GetIPAddress();
            }
            // With no local address the search ends here with isSearching cleared, so the next
            // render falls through to the not-found message while ips is empty.
            if (string.IsNullOrWhiteSpace(currentIPv4))
            {
                isSearching = false;
                return;
            }

            isSearching = false;
            // Exactly one entry is returned at once; with zero or several, the dialog stays open
            // and waits for the user.
            if (!ips.IsNullOrEmpty() && ips.Count == 1)
            {
                await Close(ips[0]);
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await SearchPrinter();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-container");
            if (isSearching)
            {
                builder.AddMarkupContent(2, "<div class=\"loading\">正在搜索打印机，请稍候...</div>");
            }
            else if (ips.IsNullOrEmpty())
            {
                builder.AddMarkupContent(3, "<div class=\"loading\" style=\"color:red\">未搜索到打印机</div>");
            }
            else
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "ip-list");
                foreach (var ip in ips)
                {
                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "class", "ip-item");

                    builder.OpenElement(8, "span");
                    builder.AddContent(9, ip);
                    builder.CloseElement();

                    builder.OpenComponent<Button>(10);
                    // The lambda captures this iteration's ip, so each button closes the dialog
                    // with the address shown in its own row.
                    builder.AddComponentParameter(11, "OnClickWithoutRender", new Func<Task>(() => Close(ip)));
                    builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(13, "选择")));
                    builder.CloseComponent();

                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
