/*
 * Backs a dialog for picking one dining table, filtered by floor and by search text. On init it
 * copies the cached tables and floors, prepends a 「全部」 floor, and fills displayTables through
 * SearchTable. OnSelectFloor reruns SearchTable, OnSelectTable toggles selectedTable, and Submit
 * closes with a SelectTableForBrandNoDialogResult holding that table or null.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Pages.Snack;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Snack
{
    public partial class SelectTableForBrandNoDialog
    {
        private List<BiDiningTableInfo> tables = new();
        private List<BiFloorInfo> floors = new();
        private string searchKey = string.Empty;
        private BiDiningTableInfo? selectedTable = null;
        /// <summary>
        /// A value of 0 means no floor filter, because SearchTable only filters by floor when this
        /// is above 0.
        /// </summary>
        private long selectedAreaId = 0;

        /// <summary>
        /// 桌台ID（通过参数传入）
        /// </summary>
        [Parameter] public long TableId { get; set; }

        /// <summary>
        /// 过滤后的桌台列表
        /// </summary>
        private List<BiDiningTableInfo> displayTables = new();

        /// <summary>
        /// 弹窗初始化
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            await Invoke(async () =>
            {
                //深拷贝，避免修改原数据
                tables = ObjectCopyUtil.DeepCloneByEmit(DataCache.Instance.Tables);
                floors = ObjectCopyUtil.DeepCloneByEmit(DataCache.Instance.Floors);
                // The entry goes into the copy, not the cache, and sets no FloorId, so with a
                // default of 0 picking it clears the floor filter.
                floors.Insert(0, new BiFloorInfo { FloorName = "全部" });
                SearchTable();
                await Task.CompletedTask;
            }, null, null);
        }

        /// <summary>
        /// 搜索区域和桌台的内部逻辑（可公用）
        /// </summary>
        private void SearchTable()
        {
            IEnumerable<BiDiningTableInfo> filterTables = tables.AsEnumerable();
            // A blank key skips text matching; otherwise a table passes if its name, serial or
            // memory code contains the key in any case, e.g. key "a1" matches name "A1".
            if (!searchKey.IsNullOrWhiteSpace())
                filterTables = filterTables.Where(tbl => tbl.TableName.Contains(searchKey, System.StringComparison.OrdinalIgnoreCase) ||
                tbl.TableSerial.Contains(searchKey, System.StringComparison.OrdinalIgnoreCase) ||
                tbl.MemoryCode.Contains(searchKey, System.StringComparison.OrdinalIgnoreCase));

            if (selectedAreaId > 0)
                filterTables = filterTables.Where(t => t.FloorId == selectedAreaId);

            // Both filters combine: key "a1" with floor 3 keeps only floor-3 tables that match
            // "a1".
            displayTables = filterTables.ToList();
        }

        /// <summary>
        /// 选择区域
        /// </summary>
        /// <param name="floorInfo"></param>
        /// <returns></returns>
        private Task OnSelectFloor(BiFloorInfo floorInfo)
        {
            this.selectedAreaId = floorInfo.FloorId;
            SearchTable();
            return Task.CompletedTask;
        }

        /// <summary>
        /// 选择桌台
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private Task OnSelectTable(BiDiningTableInfo table)
        {
            // Clicking the selected table again clears it; with nothing selected the ids never
            // match, so the clicked table becomes selected.
            if (selectedTable?.DiningTableId == table.DiningTableId)
            {
                selectedTable = null;
            }
            else
            {
                selectedTable = table;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 提交选择
        /// </summary>
        /// <returns></returns>
        public override async Task Submit()
        {
            // SelectedTable is null when the user submits without a pick or after deselecting.
            await Close(new SelectTableForBrandNoDialogResult() { SelectedTable = selectedTable });
        }
    }
}
