/*
 * Lets the user narrow an already loaded list of booking orders by area, status, table choice and
 * pre-ordered dishes, then prints the remaining orders as one list ticket. OnInitializedAsync
 * creates the filter model and builds the area list from cached floors. BuildRenderTree draws the
 * option groups, and their click handlers change the shared ParamModel so the next render shows
 * the new selection. Confirm applies each active filter in turn to BookingOrders, builds the
 * ticket through BuildPrintContent, queues and saves the print task, then closes the dialog with
 * the filter model as its result. Empty lists and -1 both mean no filter.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Models.ViewModels.Booking;
using AlertDialog = DALLALIN.RMS.POS.Components.Cores.AlertDialog;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Business;
using System.Linq;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business.Infrastructure;

namespace DALLALIN.RMS.POS.Pages.Booking
{
	public class PrintBookingOrderListDialog : BaseDialog<PrintBookingOrderListParamModel>
	{
		/// <summary>
		/// Added as a bare attribute to every element rendered here, including those inside raw
		/// markup strings, so style rules keyed on that attribute match them.
		/// </summary>
		private const string CssScope = "b-29bow615dz";

		/// <summary>
		/// Printed as BookingTime on the ticket; it plays no part in filtering.
		/// </summary>
		[Parameter] public DateTime SelectedDate { get; set; }

		/// <summary>
		/// Source list for Confirm, which never changes it because each filter step builds a new
		/// list; Confirm calls Where on it directly, so it must not be null.
		/// </summary>
		[Parameter] public List<BookingOrderLisViewModel> BookingOrders { get; set; }

		private PrintBookingOrderListParamModel ParamModel { get; set; }
		private List<BookingAreaViewModel> Areas { get; set; }

		protected override async Task OnInitializedAsync()
		{
			// Empty lists and -1 values start every group on 全部, so confirming without changes
			// prints every order in BookingOrders.
			this.ParamModel = new PrintBookingOrderListParamModel
			{
				AreaIds = new List<long>(),
				OrderStatusItems = new List<BookingOrderStatus>(),
				IsChooseTable = -1,
				IsOrderDish = -1
			};

			// Floors double as areas: an order matches an area filter when one of its table
			// configs has an AreaId equal to a selected FloorId.
			this.Areas = DataCache.Instance.Floors.Select(x => new BookingAreaViewModel() { AreaId = x.FloorId, AreaName = x.FloorName}).ToList();

			await base.OnInitializedAsync();
		}
		private void OnAreaClick(long id)
		{
			// Id 0 is the 全部 option, and clearing the list is how all areas is represented. Any
			// other id toggles, so a second click deselects it, and removing the last area falls
			// back to all.
			if (id == 0)
			{
				ParamModel.AreaIds.Clear();
			}
			else
			{
				if (ParamModel.AreaIds.Contains(id))
				{
					ParamModel.AreaIds.Remove(id);
				}
				else
				{
					ParamModel.AreaIds.Add(id);
				}
			}
		}

		private void OnBookingOrderStatusClick(BookingOrderStatus status)
		{
			// Same toggle rule as OnAreaClick; 全部 clears the selection and is never stored in the
			// list.
			if (status == BookingOrderStatus.全部)
			{
				ParamModel.OrderStatusItems.Clear();
			}
			else
			{
				if (ParamModel.OrderStatusItems.Contains(status))
				{
					ParamModel.OrderStatusItems.Remove(status);
				}
				else
				{
					ParamModel.OrderStatusItems.Add(status);
				}
			}
		}

		/// <summary>
		/// Closes with a null result, which tells a cancel apart from Confirm, which passes
		/// ParamModel.
		/// </summary>
		public override async Task Close()
		{
			await base.Close(null);
		}

		private async Task Confirm()
		{
			try
			{
				var orders = BookingOrders;
				// 根据条件筛选数据
				if (ParamModel.AreaIds.Any())
				{
					// Keeps an order when at least one of its tables lies in any selected area;
					// with {2} selected, an order with tables in areas {1,2} stays and one with
					// tables only in {1} is dropped.
					orders = orders.Where(x =>
						x.BookingTableConfigObject.Select(t => t.AreaId).Intersect(ParamModel.AreaIds).Any()).ToList();
				}

				if (ParamModel.OrderStatusItems.Any())
				{
					orders = orders.Where(x => ParamModel.OrderStatusItems.Contains(x.Status)).ToList();
				}

				// Tri-state: 1 keeps orders with a non-empty BookingTableNameItems, 0 keeps those
				// without, and -1 skips the filter.
				if (ParamModel.IsChooseTable != -1)
				{
					orders = orders.Where(x => ParamModel.IsChooseTable == 1
						? !string.IsNullOrEmpty(x.BookingTableNameItems)
						: string.IsNullOrEmpty(x.BookingTableNameItems)).ToList();
				}

				if (ParamModel.IsOrderDish != -1)
				{
					// Exact match on the order's flag, so 1 and 0 keep only orders holding that
					// value.
					orders = orders.Where(x => x.IsOrderDish == ParamModel.IsOrderDish).ToList();
				}

				// Returns before base.Close, so the dialog stays open for the user to change the
				// filters.
				if (!orders.Any())
				{
					await AlertDialog.ShowErrorMessage("暂无可打印的预订单数据");
					return;
				}

				// 构建打印内容
				var printContent = BuildPrintContent(orders);

				// 使用PrintService进行打印
				var printService = new PrintService();
				await printService.AddTicketPrintTask(printContent, PrintTicketType.预订单列表);
				await printService.BatchSaveRecord();

				await AlertDialog.ShowInfoMessage("打印预订列表成功");
			}
			catch (Exception ex)
			{
				// A failure in filtering, building or printing ends up here; unlike the empty
				// case, the dialog still closes below with ParamModel.
				await AlertDialog.ShowErrorMessage($"打印失败: {ex.Message}");
			}

			await base.Close(ParamModel);
		}

		private BookingListPrintModel BuildPrintContent(List<BookingOrderLisViewModel> orders)
		{
			// BookingOrderCount counts the filtered orders passed in, not BookingOrders.
			var printModel = new BookingListPrintModel()
			{
                BookingTime = SelectedDate.ToDateString(),
				BookingOrderCount = $"{orders.Count}",
				OperatorName = ServiceContext.Current.User.DisplayName,
				OrderItems = new List<BookingOrderItemPrintModel>()
			};
			orders.ForEach(order =>
			{
				// A 普通预订 order gets fixed text; for other types it is BanquetName|BanquetTypeName,
				// or just the type when there is no name, then the diner count. For example, name
				// A, type B and 10 diners give "A|B|10人".
				var item = new BookingOrderItemPrintModel()
				{
					BaseInfo = order.GetBaseInfo(),
					BookingStatus = order.Status.GetDescription(),
					BookingTypeDesc = $"{(order.Type == BookingOrderType.普通预订 ? "普通预订" : order.BanquetName.IsNullOrEmpty() ? order.BanquetTypeName : $"{order.BanquetName}|{order.BanquetTypeName}")}|{order.DinerCount}人",
					BookingTableNames = $"{order.BookingTableCount}桌",
				};

				// 处理餐桌信息
				if (!order.BookingTableNameItems.IsNullOrEmpty())
				{
					// Builds "N桌：" and then, for each distinct area name in first-seen order,
					// "area(t1、t2)" followed by "；". Tables A1 and A2 in Hall plus B1 in Room give
					// "3桌：Hall(A1、A2)；Room(B1)". The check reads BookingTableNameItems, but the
					// text comes from BookingTableConfigObject.
					item.BookingTableNames += "：";
					order.BookingTableConfigObject.Select(x => x.AreaName).Distinct().ToList().ForEach(areaName =>
					{
						item.BookingTableNames +=
							$"{areaName}({order.BookingTableConfigObject.Where(x => x.AreaName == areaName).Select(x => x.TableName).JoinString("、")})；";
					});
					// Removes the separator left after the last area.
					item.BookingTableNames = item.BookingTableNames.TrimEnd('；');
				}

				// 替补桌信息
				if (order.SpareColdTableCount > 0 || order.SpareEmptyTableCount > 0 || order.SpareWholeTableCount > 0)
				{
					var coldStr = order.SpareColdTableCount > 0 ? $"冷座x{order.SpareColdTableCount} " : "";
					var emptyStr = order.SpareEmptyTableCount > 0 ? $"空座x{order.SpareEmptyTableCount} " : "";
					var wholeStr = order.SpareWholeTableCount > 0 ? $"整座x{order.SpareWholeTableCount} " : "";
					// Each non-zero count adds its label followed by a space, so the text ends in
					// a space; cold 2 and whole 1 give "冷座x2 整座x1 ".
					item.BackupTables = $"{coldStr}{emptyStr}{wholeStr}";
				}

				//REMARK  餐标 || 预点菜
				if (order.TableStandardAmount > 0 || order.IsOrderDish == 1)
				{
					var tableStandardAmount = order.TableStandardAmount > 0 ? $"餐标标准：{order.TableStandardAmount}/桌" : "";
					var isOrderDish = order.IsOrderDish == 1 ? "预点餐：已预点菜品" : "";
					// The two parts are joined with one space even when one is empty, so a lone
					// part carries a leading or trailing space.
					item.TableStandardAmountDesc = tableStandardAmount + " " + isOrderDish;
				}

				// 其他信息
				item.DepositAmount = order.DepositAmount > 0 ? order.DepositAmount.ToString("F2") : string.Empty;
				item.Remark = order.Remark.IsNullOrEmpty() ? string.Empty : order.Remark;
				item.TerminalTypeDesc = order.TerminalType.GetDescription() + " 预订";

				printModel.OrderItems.Add(item);
			});

			return printModel;
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Sequence numbers are fixed per source position so the renderer can match elements
			// between renders; the helpers wrap their output in regions so their own numbers can
			// restart at 0.
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "m-modal print-booking-order-modal");
			builder.AddAttribute(2, "data-flag", "PrintBookingOrderListDialog");
			builder.AddAttribute(3, CssScope);

			// 标题栏
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "m-modal__header");
			builder.AddAttribute(6, CssScope);
			builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>打印预订列表</div>");
			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "m-modal__close-btn");
			// The header close icon and the footer cancel button both call Close, so both return
			// null.
			builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
			builder.AddAttribute(11, CssScope);
			builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
			builder.CloseElement();
			builder.CloseElement();

			// 筛选条件
			builder.OpenElement(13, "div");
			builder.AddAttribute(14, "class", "m-modal__body print-booking-order-modal__body");
			builder.AddAttribute(15, CssScope);
			builder.OpenElement(16, "div");
			builder.AddAttribute(17, "class", "filter-form");
			builder.AddAttribute(18, CssScope);

			// 全部 is highlighted while no area is selected. Every area option uses sequence 1
			// inside its own region, so repeated loop items don't clash.
			RenderFilterItem(builder, 19, "区域", b =>
			{
				RenderOption(b, 0, !ParamModel.AreaIds.Any(), "全部", () => OnAreaClick(0));
				foreach (var area in Areas)
				{
					RenderOption(b, 1, ParamModel.AreaIds.Contains(area.AreaId), area.AreaName, () => OnAreaClick(area.AreaId));
				}
			});

			RenderFilterItem(builder, 20, "预订单状态", b =>
			{
				RenderOption(b, 0, !ParamModel.OrderStatusItems.Any(), "全部", () => OnBookingOrderStatusClick(BookingOrderStatus.全部));
				// 已删除 is never offered as a choice; with 全部 active no status filter applies, so
				// orders of that status in BookingOrders still pass.
				foreach (var status in Enum.GetValues<BookingOrderStatus>().Where(x => x != BookingOrderStatus.已删除))
				{
					RenderOption(b, 1, ParamModel.OrderStatusItems.Contains(status), status.GetDescription(), () => OnBookingOrderStatusClick(status));
				}
			});

			RenderFilterItem(builder, 21, "选桌状态", b =>
			{
				// These handlers assign rather than toggle, so clicking an option that is already
				// selected keeps it selected.
				RenderOption(b, 0, ParamModel.IsChooseTable == -1, "全部", () => ParamModel.IsChooseTable = -1);
				RenderOption(b, 1, ParamModel.IsChooseTable == 1, "已选桌台", () => ParamModel.IsChooseTable = 1);
				RenderOption(b, 2, ParamModel.IsChooseTable == 0, "未选桌台", () => ParamModel.IsChooseTable = 0);
			});

			RenderFilterItem(builder, 22, "预点餐状态", b =>
			{
				RenderOption(b, 0, ParamModel.IsOrderDish == -1, "全部", () => ParamModel.IsOrderDish = -1);
				RenderOption(b, 1, ParamModel.IsOrderDish == 1, "已预点餐", () => ParamModel.IsOrderDish = 1);
				RenderOption(b, 2, ParamModel.IsOrderDish == 0, "未预点餐", () => ParamModel.IsOrderDish = 0);
			});

			builder.CloseElement();
			builder.CloseElement();

			// 底部按钮
			builder.OpenElement(23, "div");
			builder.AddAttribute(24, "class", "m-modal__footer");
			builder.AddAttribute(25, CssScope);
			builder.OpenElement(26, "div");
			builder.AddAttribute(27, "class", "m-modal__btns m-modal__btns--avg");
			builder.AddAttribute(28, CssScope);
			builder.OpenElement(29, "button");
			builder.AddAttribute(30, "class", "m-modal__btn m-modal__btn--default");
			builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
			builder.AddAttribute(32, CssScope);
			builder.AddContent(33, "取消");
			builder.CloseElement();
			builder.OpenElement(34, "button");
			builder.AddAttribute(35, "class", "m-modal__btn m-modal__btn--primary");
			builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
			builder.AddAttribute(37, CssScope);
			builder.AddContent(38, "确定打印");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
		}

		/// <summary>
		/// Opens a region at the caller's sequence so the numbers 0 to 12 used inside don't clash
		/// with the outer builder's; renderOptions then writes its options into the innermost div.
		/// </summary>
		private void RenderFilterItem(RenderTreeBuilder builder, int sequence, string label, Action<RenderTreeBuilder> renderOptions)
		{
			builder.OpenRegion(sequence);
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "filter-form__item");
			builder.AddAttribute(2, CssScope);
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "filter-form__label");
			builder.AddAttribute(5, CssScope);
			builder.AddContent(6, label);
			builder.CloseElement();
			builder.OpenElement(7, "div");
			builder.AddAttribute(8, "class", "filter-form__control");
			builder.AddAttribute(9, CssScope);
			builder.OpenElement(10, "div");
			builder.AddAttribute(11, "class", "filter-form__options");
			builder.AddAttribute(12, CssScope);
			renderOptions(builder);
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseRegion();
		}

		private void RenderOption(RenderTreeBuilder builder, int sequence, bool selected, string text, Action onClick)
		{
			builder.OpenRegion(sequence);
			builder.OpenElement(0, "div");
			// A selected option gets "filter-form__option selected", and others keep a trailing
			// space in the class value.
			builder.AddAttribute(1, "class", "filter-form__option " + (selected ? "selected" : ""));
			// An EventCallback created with this as receiver re-renders the component after the
			// click, which is how the highlighted options update.
			builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
			builder.AddAttribute(3, CssScope);
			builder.AddContent(4, text);
			builder.CloseElement();
			builder.CloseRegion();
		}
	}
}
