/*
 * Plain view-model classes with no behaviour: a dish type with a count, a dish carrying printer
 * ids, a printer-name string and ticket-output entries, and a ticket output holding three flags.
 */
using System.Collections.Generic;

namespace DALLALIN.RMS.POS.Pages.Print.DishPrintConfig
{
    internal class DishTypeViewModel
    {
        public long DishTypeId { get; set; }

        public string DishTypeName { get; set; }

        public int DishCount { get; set; }
    }

    internal class DishViewModel
    {
        public long DishId { get; set; }

        public string DishName { get; set; }

        public string DishSerial { get; set; }

        public long DishSubTypeId { get; set; }

        public long DishTypeId { get;set; }

        public string MnemonicCode { get; set; }

        public string PrinterNameStr { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until assigned, unlike TicketOuts below.
        /// </summary>
        public List<long> PrinterIds { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add to or enumerate it on a new dish without a
        /// null check.
        /// </summary>
        public List<TicketOutVmodel> TicketOuts { get; set; }=new List<TicketOutVmodel>();

        public bool IsChecked { get; set; }
    }

    internal class TicketOutVmodel
    {
        public long TicketOutId { get; set; }
        public string TicketOutName { get; set; }

        public bool HaveTotalOrder { get; set; }

        public bool HaveSplitOrder { get; set; }

        public bool HaveLabelOrder { get; set; }
    }
}
