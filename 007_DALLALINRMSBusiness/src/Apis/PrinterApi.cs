/*
 * Wraps the cloud printer endpoints for saving, deleting, enabling and linking printers to
 * ticket-out entries. Calls post to Area plus the endpoint name through PostAsync with no local
 * state. Save and link return the stored entities, for callers to write to the local database.
 */
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Print;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 打印机接口（云端保存，成功后调用方同步到本地库）
    /// </summary>
    public class PrinterApi : BaseApi
    {
        /// <summary>
        /// Route prefix for every call here, for example printer/SavePrinter.
        /// </summary>
        private const string Area = "printer";

        /// <summary>
        /// 保存打印机，返回云端保存后的打印机（含 Id）
        /// </summary>
        public async Task<BiPrinterInfo> SavePrinter(PrinterViewModel printer)
        {
            // The response is read as the entity type BiPrinterInfo, so a new printer comes back
            // carrying the Id given to it by the cloud.
            return await PostAsync<BiPrinterInfo>($"{Area}/SavePrinter", printer);
        }

        /// <summary>
        /// 删除打印机
        /// </summary>
        public async Task<bool> DeletePrinter(long printerId)
        {
            return await PostAsync<bool>($"{Area}/DeletePrinter", new { printerId });
        }

        /// <summary>
        /// 启用/停用打印机（enable：1 启用，0 停用）
        /// </summary>
        public async Task<bool> EnbalePrinter(long printerId, int enable)
        {
            // enable is sent as an int, 1 or 0, in a field named enable.
            return await PostAsync<bool>($"{Area}/EnbalePrinter", new { printerId, enable });
        }

        /// <summary>
        /// 设置打印机关联的出品单，返回打印机的全部关联
        /// </summary>
        public async Task<List<BiPrinterTicketOutMapInfo>> RelatedTicketOut(long printerId, List<long> ticketOutIds)
        {
            // A null ticketOutIds is sent as an empty list, so the request always carries the
            // field. The full set of links for the printer comes back.
            return await PostAsync<List<BiPrinterTicketOutMapInfo>>($"{Area}/RelatedTicketOut", new { printerId, ticketOutIds = ticketOutIds ?? new List<long>() });
        }
    }
}
