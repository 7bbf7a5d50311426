/*
 * Returns operation log entries in a list that starts empty rather than null.
 */
using DALLALIN.RMS.Models.Entitys;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    public class OrderOperationLogResult
    {
        public List<PosOrderOperationLogInfo> List { get; set; } = new List<PosOrderOperationLogInfo>();
    }
}
