/*
 * Result of opening a table: the order id and the next action.
 */
using DALLALIN.RMS.POS.Cores;

namespace DALLALIN.RMS.POS.Cores.Models
{
    public class OpenTableResultVModel
    {
        public long OrderId { get; set; }

        public OpenTableAfterAction AfterAction { get; set; }
    }
}
