/*
 * Builds display-ready ticket-out scheme view models for the POS from the shared DataCache
 * singleton. GetAllTicketOutViewModel walks every cached TicketOutVModel and hands each one to
 * GetTicketOutViewModel. That method copies the scheme's own fields, then turns the ID lists held
 * in its detail rows into matching ID lists and joined name strings, using the cached dishes,
 * categories, cooking requests, printers, terminals, tables and floors. It also expands the
 * comma-separated order source and order type fields into enum lists, and builds tip titles from
 * the ticket type and print configs.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Print;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 数据赋值工具类
    /// </summary>
    public class InitViewModelUtils
    {

        /// <summary>
        /// 获取所有出票方案列表
        /// </summary>
        public static List<TicketOutViewModel> GetAllTicketOutViewModel()
        {
            //获取出票方案数据
            List<TicketOutVModel> ticketOuts = DataCache.Instance.TicketOutModels;

            // The result keeps the cache's order, one view model per cached scheme; an empty cache
            // gives an empty list.
            List<TicketOutViewModel> ticketOutViewModels = new List<TicketOutViewModel>();
            foreach (var ticketOut in ticketOuts)
            {
                ticketOutViewModels.Add(GetTicketOutViewModel(ticketOut));
            }
            return ticketOutViewModels;

        }

        /// <summary>
        /// 获取出票方案
        /// </summary>
        /// <returns></returns>
        public static TicketOutViewModel GetTicketOutViewModel(TicketOutVModel ticketOutVModel)
        {
            // Detail rows hold mixed data; each section below picks its own rows by DataType
            // before matching them against a cache.
            var tickout = ticketOutVModel.TicketOut;
            List<TicketOutDetailsModel> TicketOutDetailses = ticketOutVModel.TicketOutDetails;


            // Copies the scalar fields straight across; every related ID and name field below is
            // filled only by the branch that matches.
            TicketOutViewModel ticketOutViewModel = new TicketOutViewModel
            {
                Id = tickout.Id,
                DishMappingType = tickout.DishMappingType,
                TicketOutId = tickout.TicketOutId,
                DishMerge = tickout.DishMerge,
                DishSortType = tickout.DishSortType,
                IsPrintDishAlias = tickout.IsPrintDishAlias,
                OrderSourceList = tickout.OrderSourceList,
                IsPrintNetDish = tickout.IsPrintNetDish,
                RelatedDiningTable = tickout.RelatedDiningTable,
                OrderTypeList = tickout.OrderTypeList,
                RelatedTerminal = tickout.RelatedTerminal,
                OrgId = tickout.OrgId,
                TicketOutName = tickout.TicketOutName,
                TicketOutType = tickout.TicketOutType,
            };
            // All lookups read the cache at call time, so the names reflect whatever the cache
            // holds now.
            var dishes = DataCache.Instance.Dishes;
            var dishTypes = DataCache.Instance.DishTypes;
            var cookings = DataCache.Instance.Cookings;
            var printerInfos = DataCache.Instance.PrinterInfos;
            var printerTicketOutMaps = DataCache.Instance.PrinterTicketOutMaps;
            var terminalInfos = DataCache.Instance.Terminals;
            // These are separate checks rather than else-ifs; a DishMappingType outside 0 to 3
            // leaves every dish, category and request field unset.
            if (tickout.DishMappingType == 0)
            {
                ticketOutViewModel.RelatedDishName = "全部菜品";
            }
            if (tickout.DishMappingType == 1)
            {
                //菜品id集合
                var dishIds = TicketOutDetailses.Where(h => h.DataType == (int)DataType.Dish).Select(h => h.DataId).ToList();
                // Filtering the cache rather than the detail rows drops IDs with no cached dish,
                // ignores repeated detail IDs, and orders results by the cache, not by the
                // details.
                var relatedDishes = dishes.Where(u => dishIds.Contains(u.DishId)).ToList();
                ticketOutViewModel.RelatedDishIds = relatedDishes.Select(h => h.DishId).ToList();
                // Names are joined with the "、" separator; for dishes A and B this gives "A、B",
                // and no match gives an empty string.
                ticketOutViewModel.RelatedDishName = string.Join("、", relatedDishes.Select(h => h.DishName).ToList());
            }
            // Category mode resolves rows of DataType.Category against the cached dish types in
            // the same way.
            if (tickout.DishMappingType == 2)
            {
                var dishTypeIds = TicketOutDetailses.Where(h => h.DataType == (int)DataType.Category).Select(h => h.DataId).ToList();
                var relatedDishTypes = dishTypes.Where(u => dishTypeIds.Contains(u.DishTypeId)).ToList();
                ticketOutViewModel.RelatedDishTypeIds = relatedDishTypes.Select(h => h.DishTypeId).ToList();
                ticketOutViewModel.RelatedDishTypeName = string.Join("、", relatedDishTypes.Select(h => h.DishTypeName).ToList());
            }
            // Request mode matches rows of DataType.Request against the cached cooking requests.
            if (tickout.DishMappingType == 3)
            {
                var requestIds = TicketOutDetailses.Where(h => h.DataType == (int)DataType.Request).Select(h => h.DataId).ToList();
                var relatedRequests = cookings.Where(u => requestIds.Contains(u.RequestId)).ToList();
                ticketOutViewModel.RelatedRequestIds = relatedRequests.Select(h => h.RequestId).ToList();
                ticketOutViewModel.RelatedRequestName = string.Join("、", relatedRequests.Select(h => h.RequestName).ToList());
            }
            // Printers come from the printer-to-scheme map, not from the detail rows; an empty map
            // leaves the printer ID and name fields unset.
            if (printerTicketOutMaps.Count > 0)
            {
                // Only map entries whose TicketOutId equals this scheme's ID are used.
                var printerIds = printerTicketOutMaps.Where(e => e.TicketOutId == ticketOutVModel.TicketOut.TicketOutId).Select(h => h.PrinterId).ToList();
                var relatedPrinters = printerInfos.Where(u => printerIds.Contains(u.PrinterId)).ToList();
                ticketOutViewModel.RelatedPrinterIds = relatedPrinters.Select(h => h.PrinterId).ToList();
                ticketOutViewModel.RelatedPrinterName = string.Join("、", relatedPrinters.Select(h => h.PrinterName).ToList());
            }
            // Only the Device setting resolves specific terminals; any other value means the
            // scheme applies to all terminals and gets a fixed label.
            if (ticketOutViewModel.RelatedTerminal == (int)RelatedTerminal.Device)
            {
                //设备id集合
                var terminalIds = TicketOutDetailses.Where(h => h.DataType == (int)DataType.Device).Select(h => h.DataId).ToList();
                var relatedTerminals = terminalInfos.Where(u => terminalIds.Contains(u.TerminalId)).ToList();
                ticketOutViewModel.RelatedTerminalIds = relatedTerminals.Select(h => h.TerminalId).ToList();
                ticketOutViewModel.RelatedTerminalName = string.Join("、", relatedTerminals.Select(h => h.TerminalName).ToList());
            }
            else
            {
                ticketOutViewModel.RelatedTerminalName = "全部设备";
            }
            //关联桌台
            if (ticketOutViewModel.RelatedDiningTable == (int)RelatedDiningTable.Table)
            {
                //桌台id集合
                var tableIds = TicketOutDetailses.Where(h => h.DataType == (int)DataType.Table).Select(h => h.DataId).ToList();
                var tables = DataCache.Instance.Tables;
                // Table mode fills only the table fields; floors and excluded tables stay unset.
                var relatedTables = tables.Where(u => tableIds.Contains(u.DiningTableId)).ToList();
                ticketOutViewModel.RelatedTableIds = relatedTables.Select(h => h.DiningTableId).ToList();
                ticketOutViewModel.RelatedTableName = string.Join("、", relatedTables.Select(h => h.TableName).ToList());
            }
            else if (ticketOutViewModel.RelatedDiningTable == (int)RelatedDiningTable.DiningHall)
            {
                //楼层id集合
                var floorIds = TicketOutDetailses.Where(h => h.DataType == (int)DataType.Floor).Select(h => h.DataId).ToList();
                var floors = DataCache.Instance.Floors;
                // Dining-hall mode resolves the chosen floors and also the tables excluded from
                // them, which come from rows of DataType.OutTable.
                var relatedFloors = floors.Where(u => floorIds.Contains(u.FloorId)).ToList();
                ticketOutViewModel.RelatedFloorIds = relatedFloors.Select(h => h.FloorId).ToList();
                ticketOutViewModel.RelatedFloorName = string.Join("、", relatedFloors.Select(h => h.FloorName).ToList());

                var removeTableIds = TicketOutDetailses.Where(h => h.DataType == (int)DataType.OutTable).Select(h => h.DataId).ToList();
                var tables = DataCache.Instance.Tables;
                var removeTables = tables.Where(u => removeTableIds.Contains(u.DiningTableId)).ToList();
                ticketOutViewModel.RemoveTableIds = removeTables.Select(h => h.DiningTableId).ToList();
                ticketOutViewModel.RemoveTableName = string.Join("、", removeTables.Select(h => h.TableName).ToList());
            }
            else
            {
                // Any value other than Table or DiningHall gets the fixed all-tables label and no
                // IDs.
                ticketOutViewModel.RelatedTableName = "全部桌台";
            }

            // A null config list is replaced with an empty one, so TicketConfigs is never null for
            // the Exists checks further down.
            var ticketConfigs = tickout.TicketConfigs != null ? tickout.TicketConfigs : new List<TicketOutPrintConfig>();
            // Each entry becomes the ticket type description plus "*" and the print count, so a
            // type printed twice ends in "*2".
            var ticketTypeNames = ticketConfigs.Select(h => ((PrintTicketType)h.TicketType).GetDescription() + $"*{h.PrintCount}").ToList();
            ticketOutViewModel.RelatedTicketTypeName = string.Join("、", ticketTypeNames);
            ticketOutViewModel.TicketConfigs = ticketConfigs;
            //订单来源转集合
            var orderSources = tickout.OrderSourceList.Split(",").ToList();
            // OrderSourceList must be non-null because Split is called on it directly; "1,3"
            // yields two entries, values 1 and 3.
            var orderSourceList = new List<OrderSourceType>();
            foreach (var listItem in orderSources)
            {
                // A piece that fails to parse, including the single empty piece from an empty
                // string, leaves val at 0 and adds the enum value 0.
                int.TryParse(listItem, out var val);
                var item = (OrderSourceType)val;
                orderSourceList.Add(item);
            }
            ticketOutViewModel.RelatedOrderSourceTypes = orderSourceList;
            ticketOutViewModel.RelatedOrderSourceTypeName = string.Join("、", orderSourceList.Select(h => h.GetDescription()).ToList());
            // Order types are parsed the same way, with the same fallback to 0 for pieces that
            // fail to parse.
            var orderTypes = tickout.OrderTypeList.Split(",").ToList();
            var orderTypeList = new List<OrderType>();
            foreach (var listItem in orderTypes)
            {
                int.TryParse(listItem, out var val);
                var item = (OrderType)val;
                orderTypeList.Add(item);
            }
            ticketOutViewModel.RelatedOrderTypes = orderTypeList;
            ticketOutViewModel.RelatedOrderTypeName = string.Join("、", orderTypeList.Select(h => h.GetDescription()).ToList());
            // The list starts empty, so scheme types other than Tag and KitchenDocket return with
            // no tip titles.
            ticketOutViewModel.TipTitleList = new List<string>();
            if (ticketOutViewModel.TicketOutType == RomTicketOutType.Tag)
            {
                ticketOutViewModel.TipTitleList.Add("标签");
            }

            // A kitchen docket can get up to two titles, in this order: one if a make-ticket
            // config exists and one if a clip-order config exists.
            if (ticketOutViewModel.TicketOutType == RomTicketOutType.KitchenDocket)
            {
                if (ticketOutViewModel.TicketConfigs.Exists(h => h.TicketType == (int)PrintTicketType.KitchenticketMake) == true)
                {
                    ticketOutViewModel.TipTitleList.Add("总单");
                }
                if (ticketOutViewModel.TicketConfigs.Exists(h => h.TicketType == (int)PrintTicketType.KitchenticketClipOrder) == true)
                {
                    ticketOutViewModel.TipTitleList.Add("分单");
                }
            }
            // The returned object is newly built on each call, though its TicketConfigs is the
            // same list object held by the cached scheme whenever that list is non-null.
            return ticketOutViewModel;
        }
    }
}
