namespace DALLALIN.RMS.POS.Pages.Print.Printer
{
    #pragma warning disable 1591
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using DALLALIN.RMS.Common.Extends;
    #nullable restore
    #nullable disable
    public partial class PrinterManagePage : DALLALIN.RMS.POS.Components.Cores.BasePage
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "section");
            __builder.AddAttribute(1, "class", "page");
            __builder.AddAttribute(2, "data-flag", "PrinterManagePage");
            __builder.AddAttribute(3, "b-q5jvaymghb");
            __builder.OpenElement(4, "header");
            __builder.AddAttribute(5, "class", "page__header");
            __builder.AddAttribute(6, "b-q5jvaymghb");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "operation-btns");
            __builder.AddAttribute(9, "b-q5jvaymghb");
            __builder.OpenElement(10, "button");
            __builder.AddAttribute(11, "class", "m-btn m-btn--md m-btn--primary");
            __builder.AddAttribute(12, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ManuallyAddPrinter()));
            __builder.AddAttribute(13, "b-q5jvaymghb");
            __builder.AddMarkupContent(14, "<i class=\"iconfont icon-plus\" b-q5jvaymghb></i>新增打印机");
            __builder.CloseElement();
            __builder.AddMarkupContent(15, "\r\n            ");
            __builder.OpenElement(16, "button");
            __builder.AddAttribute(17, "class", "m-btn m-btn--md m-btn--primary");
            __builder.AddAttribute(18, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => AddPrinter()));
            __builder.AddAttribute(19, "b-q5jvaymghb");
            __builder.AddMarkupContent(20, "搜索并添加打印机");
            __builder.CloseElement();
            __builder.AddMarkupContent(21, "\r\n            ");
            __builder.OpenElement(22, "button");
            __builder.AddAttribute(23, "class", "m-btn m-btn--md m-btn--default");
            __builder.AddAttribute(24, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => PrintSealLabel()));
            __builder.AddAttribute(25, "b-q5jvaymghb");
            __builder.AddMarkupContent(26, "打印封签单");
            __builder.CloseElement();
            __builder.AddMarkupContent(27, "\r\n            ");
            __builder.OpenElement(28, "button");
            __builder.AddAttribute(29, "class", "m-btn m-btn--md m-btn--default");
            __builder.AddAttribute(30, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => PrintDishCodeLabel()));
            __builder.AddAttribute(31, "b-q5jvaymghb");
            __builder.AddMarkupContent(32, "打印菜品码标签");
            __builder.CloseElement();
            __builder.AddMarkupContent(33, "\r\n            ");
            __builder.OpenElement(34, "button");
            __builder.AddAttribute(35, "class", "m-btn m-btn--md m-btn--default");
            __builder.AddAttribute(36, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => RefreshClick()));
            __builder.AddAttribute(37, "b-q5jvaymghb");
            __builder.AddMarkupContent(38, "<i class=\"iconfont icon-refresh\" b-q5jvaymghb></i>刷新\r\n            ");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(39, "\r\n\r\n        ");
            __builder.OpenElement(40, "div");
            __builder.AddAttribute(41, "class", "search-tab");
            __builder.AddAttribute(42, "b-q5jvaymghb");
            __builder.OpenElement(43, "div");
            __builder.AddAttribute(44, "class", "search-tab__container");
            __builder.AddAttribute(45, "b-q5jvaymghb");
            foreach (var item in viewModels)
            {
                __builder.OpenElement(46, "div");
                __builder.AddAttribute(47, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => PrinterTypeClick(item)));
                __builder.AddAttribute(48, "class", " search-tab__item " + (item.IsSelect ? "selected" : ""));
                __builder.AddAttribute(49, "b-q5jvaymghb");
                __builder.OpenElement(50, "span");
                __builder.AddAttribute(51, "b-q5jvaymghb");
                __builder.AddContent(52, item.PrinterConnectTypeName);
                __builder.CloseElement();
                __builder.OpenElement(53, "span");
                __builder.AddAttribute(54, "b-q5jvaymghb");
                __builder.AddContent(55, "(");
                __builder.AddContent(56, item.PrinterCount);
                __builder.AddContent(57, ")");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(58, "\r\n\r\n    ");
            __builder.OpenElement(59, "main");
            __builder.AddAttribute(60, "class", "page__body");
            __builder.AddAttribute(61, "b-q5jvaymghb");
            if (showPrinterViews.Count > 0)
            {
                __builder.OpenElement(62, "div");
                __builder.AddAttribute(63, "class", "print-list j-mouse-y-scroll j-wheel-y-scroll");
                __builder.AddAttribute(64, "b-q5jvaymghb");
                __builder.OpenElement(65, "div");
                __builder.AddAttribute(66, "class", "print-grid");
                __builder.AddAttribute(67, "b-q5jvaymghb");
                foreach (var printer in showPrinterViews)
                {
                    __builder.OpenElement(68, "div");
                    __builder.AddAttribute(69, "class", "print");
                    __builder.AddAttribute(70, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ViewPrinter(printer)));
                    __builder.AddAttribute(71, "b-q5jvaymghb");
                    __builder.OpenElement(72, "div");
                    __builder.AddAttribute(73, "class", "print__type-tag");
                    __builder.AddAttribute(74, "b-q5jvaymghb");
                    __builder.AddContent(75, printer.PrinterConnectName);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(76, "\r\n                            ");
                    __builder.OpenElement(77, "div");
                    __builder.AddAttribute(78, "class", "print__top");
                    __builder.AddAttribute(79, "b-q5jvaymghb");
                    __builder.OpenElement(80, "span");
                    __builder.AddAttribute(81, "class", "print__name");
                    __builder.AddAttribute(82, "b-q5jvaymghb");
                    __builder.AddContent(83, printer.PrinterName);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(84, "\r\n                            ");
                    __builder.OpenElement(85, "div");
                    __builder.AddAttribute(86, "class", "print__middle");
                    __builder.AddAttribute(87, "b-q5jvaymghb");
                    __builder.OpenElement(88, "div");
                    __builder.AddAttribute(89, "class", "print__left");
                    __builder.AddAttribute(90, "b-q5jvaymghb");
                    __builder.OpenElement(91, "div");
                    __builder.AddAttribute(92, "class", "print__logo");
                    __builder.AddAttribute(93, "b-q5jvaymghb");
                    __builder.OpenElement(94, "img");
                    __builder.AddAttribute(95, "src", "/images/print/" + GetPrintConnectTypeIconName(printer.ConnectType));
                    __builder.AddAttribute(96, "b-q5jvaymghb");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(97, "\r\n                                ");
                    __builder.OpenElement(98, "div");
                    __builder.AddAttribute(99, "class", "print__right");
                    __builder.AddAttribute(100, "b-q5jvaymghb");
                    __builder.OpenElement(101, "div");
                    __builder.AddAttribute(102, "class", "print__tags");
                    __builder.AddAttribute(103, "b-q5jvaymghb");
                    __builder.OpenElement(104, "span");
                    __builder.AddAttribute(105, "class", "print__tag");
                    __builder.AddAttribute(106, "b-q5jvaymghb");
                    __builder.AddContent(107, printer.PrinterBrand.GetDescription());
                    __builder.CloseElement();
                    if (!string.IsNullOrWhiteSpace(printer.TicketOutNameStr))
                    {
                        __builder.OpenElement(108, "span");
                        __builder.AddAttribute(109, "class", "print__tag");
                        __builder.AddAttribute(110, "b-q5jvaymghb");
                        __builder.AddContent(111, printer.TicketOutNameStr);
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.AddMarkupContent(112, "<span class=\"print__tag\" b-q5jvaymghb>未配置打印方案</span>");
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(113, "\r\n                                    ");
                    __builder.OpenElement(114, "div");
                    __builder.AddAttribute(115, "class", "print__ip");
                    __builder.AddAttribute(116, "b-q5jvaymghb");
                    __builder.AddContent(117, printer.NetPrinterIp);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(118, "\r\n\r\n                                    ");
                    __builder.OpenElement(119, "div");
                    __builder.AddAttribute(120, "class", "print__desc");
                    __builder.AddAttribute(121, "b-q5jvaymghb");
                    __builder.AddContent(122, printer.TicketTypeStr);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(123, "\r\n                            ");
                    __builder.OpenElement(124, "div");
                    __builder.AddAttribute(125, "class", "print__bottom");
                    __builder.AddAttribute(126, "b-q5jvaymghb");
                    __builder.OpenElement(127, "div");
                    __builder.AddAttribute(128, "class", "print__status");
                    __builder.AddAttribute(129, "b-q5jvaymghb");
                    if (printer.IsEnable == 0)
                    {
                        __builder.AddMarkupContent(130, "<div class=\"print__status print__status--stop\" b-q5jvaymghb><i class=\"iconfont icon-attention\" b-q5jvaymghb></i>\r\n                                            停用\r\n                                        </div>");
                    }
                    else
                    {
                        switch (printer.PrinterStatus)
                        {
                            case BusinessLogicCommon.Enums.Print.PrinterStatus.None:
                                __builder.OpenElement(131, "div");
                                __builder.AddAttribute(132, "class", "print__status");
                                __builder.AddAttribute(133, "b-q5jvaymghb");
                                __builder.AddContent(134, printer.PrinterStatus.GetDescription());
                                __builder.CloseElement();
                                break;
                            case BusinessLogicCommon.Enums.Print.PrinterStatus.Success:
                                __builder.OpenElement(135, "div");
                                __builder.AddAttribute(136, "class", "print__status");
                                __builder.AddAttribute(137, "b-q5jvaymghb");
                                __builder.AddMarkupContent(138, "<i class=\"iconfont icon-success\" b-q5jvaymghb></i>\r\n                                                    ");
                                __builder.AddContent(139, printer.PrinterStatus.GetDescription());
                                __builder.CloseElement();
                                break;
                            case BusinessLogicCommon.Enums.Print.PrinterStatus.TimedOut:
                                __builder.OpenElement(140, "div");
                                __builder.AddAttribute(141, "class", "print__status print__status--fail");
                                __builder.AddAttribute(142, "b-q5jvaymghb");
                                __builder.AddMarkupContent(143, "<i class=\"iconfont icon-attention\" b-q5jvaymghb></i>\r\n                                                    ");
                                __builder.AddContent(144, printer.PrinterStatus.GetDescription());
                                __builder.CloseElement();
                                break;
                            case BusinessLogicCommon.Enums.Print.PrinterStatus.Faild:
                                __builder.OpenElement(145, "div");
                                __builder.AddAttribute(146, "class", "print__status print__status--fail");
                                __builder.AddAttribute(147, "b-q5jvaymghb");
                                __builder.AddMarkupContent(148, "<i class=\"iconfont icon-attention\" b-q5jvaymghb></i>\r\n                                                    ");
                                __builder.AddContent(149, printer.PrinterStatus.GetDescription());
                                __builder.CloseElement();
                                break;
                            case BusinessLogicCommon.Enums.Print.PrinterStatus.Unknown:
                                __builder.OpenElement(150, "div");
                                __builder.AddAttribute(151, "class", "print__status print__status--fail");
                                __builder.AddAttribute(152, "b-q5jvaymghb");
                                __builder.AddMarkupContent(153, "<i class=\"iconfont icon-attention\" b-q5jvaymghb></i>\r\n                                                    ");
                                __builder.AddContent(154, printer.PrinterStatus.GetDescription());
                                __builder.CloseElement();
                                break;
                        }
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(155, "\r\n                                ");
                    __builder.OpenElement(156, "div");
                    __builder.AddAttribute(157, "class", "print__btns");
                    __builder.AddAttribute(158, "b-q5jvaymghb");
                    __builder.OpenElement(159, "button");
                    __builder.AddAttribute(160, "class", "m-btn m-btn--xs m-btn--default print__btn");
                    __builder.AddEventStopPropagationAttribute(161, "onclick", true);
                    __builder.AddAttribute(162, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => PrintTest(printer)));
                    __builder.AddAttribute(163, "b-q5jvaymghb");
                    __builder.AddMarkupContent(164, "打印测试单");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(165, "\r\n                                    ");
                    __builder.OpenElement(166, "button");
                    __builder.AddAttribute(167, "class", "m-btn m-btn--xs m-btn--default print__btn");
                    __builder.AddEventStopPropagationAttribute(168, "onclick", true);
                    __builder.AddAttribute(169, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ViewPrinter(printer)));
                    __builder.AddAttribute(170, "b-q5jvaymghb");
                    __builder.AddMarkupContent(171, "\r\n                                        详情<i class=\"iconfont icon-detail-link\" b-q5jvaymghb></i>");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                __builder.AddMarkupContent(172, "<div class=\"m-empty print-empty\" b-q5jvaymghb><div class=\"m-empty__text\" b-q5jvaymghb>暂无打印机</div></div>");
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
