using AngleSharp.Dom.Events;
using AngleSharp.Html.Dom;
using BootstrapBlazor.Components;
using DorteNia.AppStore.Api;
using Microsoft.Extensions.Configuration;
using DALLALIN.RMS.BusinessLogicCommon.AuthLogins;
using DALLALIN.RMS.BusinessLogicCommon.AuthLogins.Handlers;
using DALLALIN.RMS.BusinessLogicCommon.AutomaticJobs;
using DALLALIN.RMS.BusinessLogicCommon.Consumptions;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Messages;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.Printings;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.DineIn;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.CoreBusiness.Enums;
using DALLALIN.RMS.DAL;
using DALLALIN.RMS.DAL.Config;
using DALLALIN.RMS.DAL.Dtos;
using DALLALIN.RMS.DAL.Enums;
using DALLALIN.RMS.DAL.Models;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Defines;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Helpers;
using DALLALIN.RMS.POS.Models;
using DALLALIN.RMS.POS.Pages.Services;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.TablePages.Models;
using DALLALIN.RMS.POS.Pages.TablePages.Models.Constants;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.POS.Pages.TablePages.Printings;
using DALLALIN.RMS.Print;
using DALLALIN.RMS.Print.Services;
using DALLALIN.RMS.WebSocket;
using SkiaSharp;
using SqlSugar;
using System.Collections.Concurrent;
using Zxing.Helpers;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// OrderDishInteractive。 不可重写，重写会丢失数据的。可以按需求重新方法，并赋值即可。
    /// </summary>
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
    }
}
