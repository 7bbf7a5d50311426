/*
 * Holds the navigation page's device, version and function-type state, and loads whether the shop
 * has reservations enabled. GetBookModule asks ShopApi for the shop, stores its reservation flag
 * in isOpenBookModule, then requests a re-render so the page shows it.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels.Sys;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.FuncSelfDefine;
using DALLALIN.RMS.POS.Pages;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Diagnostics.Metrics;

namespace DALLALIN.RMS.POS.Pages
{
	public partial class NavigationPage : BasePage
	{
		#region 变量
		/// <summary>
		/// Static, so one map is shared by every NavigationPage instance; keys are NavPageFuncType
		/// values cast to int.
		/// </summary>
		static Dictionary<int/* NavPageFuncType */, string> iconImageMap = new();

		/// <summary>
		/// 设备sn
		/// </summary>
		private string deviceSn = string.Empty;

		/// <summary>
		/// 设备名
		/// </summary>
		private string deviceName = string.Empty;

		/// <summary>
		/// 版本号
		/// </summary>
		private string version = string.Empty;

		/// <summary>
		/// 对接商家名
		/// </summary>
		private string oemContact = string.Empty;

		/// <summary>
		/// 功能类型项
		/// </summary>
		private List<NavPageFuncType> funcTypeItems = Enum.GetValues<NavPageFuncType>().ToList();

		/// <summary>
		/// Static, like the page index below, so the value outlives any single page instance.
		/// </summary>
		private static string lastBackPage = "table-index";

		private static int _currentPageIndex = 0;
		#endregion "变量"

		/// <summary>
		/// 获取预订模块开关
		/// </summary>
		private async Task GetBookModule()
		{
			try
			{
				var api = new ShopApi();
				var shop = await api.GetShop(true);
				// A null shop or a null flag also counts as closed.
				isOpenBookModule = shop?.IsOpenReservation ?? false;
			}
			catch (Exception ex)
			{
				LogUtil.Error("获取预订模块开关失败", ex);
				// Any failure leaves the module closed instead of rethrowing.
				isOpenBookModule = false;
			}

			// InvokeAsync runs the re-render through the component's dispatcher, since the await
			// above may resume off it.
			await InvokeAsync(StateHasChanged);
		}
	}
}
