/*
 * Base for the print services. It gives every subclass a database client, the list of active
 * printers, the rule for which printers this process prints to, and the step that turns a
 * TicketDocument into printer bytes. IsHandledPrinter combines the static IsMainServicePrint flag
 * with the local terminal id. Until that flag is set to true, only printers bound to this terminal
 * are handled. RenderTicket sizes lines with TicketDocument.GetLineWidth and builds commands with
 * GetPosCommands.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Print;
using SqlSugar;

namespace DALLALIN.RMS.Business.Services.Print
{
    /// <summary>
    /// 打印服务基类：数据库、打印机查询及本进程负责的打印机判断
    /// </summary>
    public class PrintBaseService
    {
        /// <summary>
        /// 本进程是否为门店主服务（API 主服务所在机器）的打印；
        /// 主服务负责所有网口打印机，其他终端只负责绑定在本终端上的打印机
        /// </summary>
        public static bool IsMainServicePrint { get; set; }

        /// <summary>
        /// 数据库
        /// </summary>
        protected static ISqlSugarClient Db => new CommonBusiness().GetDb();

        /// <summary>
        /// 本机终端Id
        /// </summary>
        protected static long LocalTerminalId
        {
            get
            {
                // The requesting terminal's device id wins over the running terminal's id. A
                // result of 0 means no terminal is known.
                var deviceId = ServiceContext.Current?.RequestTerminal?.DeviceId ?? 0;
                if (deviceId > 0) return deviceId;
                return ServiceContext.CurrentRunTerminalInfo?.TerminalId ?? 0;
            }
        }

        /// <summary>
        /// 有效的打印机
        /// </summary>
        protected static async Task<List<BiPrinterInfo>> GetValidPrintersAsync()
        {
            // Only printers with StatusCode 1 are returned. Printers in any other status are left
            // out entirely.
            return await Db.Queryable<BiPrinterInfo>().Where(x => x.StatusCode == 1).ToListAsync();
        }

        /// <summary>
        /// 本进程是否负责该打印机的打印
        /// </summary>
        protected static bool IsHandledPrinter(BiPrinterInfo printer)
        {
            if (printer == null) return false;
            var localTerminalId = LocalTerminalId;
            // For example, with local id 5, a printer whose TerminalId is 5 is handled whatever
            // its connection. A network printer bound to terminal 7 is handled only when
            // IsMainServicePrint is true.
            if (localTerminalId > 0 && printer.TerminalId == localTerminalId) return true;
            return IsMainServicePrint && printer.ConnectType == (int)PrinterConnectType.Net;
        }

        /// <summary>
        /// 打印机的指令集
        /// </summary>
        protected static PosCommands GetPosCommands(BiPrinterInfo printer)
        {
            // A printer counts as LAN if either its type is Lan or its connection is Net.
            int isLan = printer.PrinterType == (int)PrinterType.Lan || printer.ConnectType == (int)PrinterConnectType.Net ? 1 : 0;
            return EscPosCommandHelper.GetCommandByPrinterBrand((PrinterBrandType)printer.PrinterBrand, isLan, printer.PrinterType == (int)PrinterType.Label);
        }

        /// <summary>
        /// 按打印机设置把小票转成打印指令
        /// </summary>
        protected static byte[] RenderTicket(TicketDocument document, BiPrinterInfo printer, bool openCashBox)
        {
            var lineWidth = TicketDocument.GetLineWidth(printer.PaperType, printer.PrinterType);
            // The cash box opens only when the caller asks for it and the printer has
            // IsOpenCashBox set to 1. The beep count and bottom blank lines come from the printer
            // record.
            return document.ToEscPos(GetPosCommands(printer), lineWidth, printer.BeepCount, openCashBox && printer.IsOpenCashBox == 1, printer.BottomBlankCount);
        }
    }
}
