/*
 * Paged query for one member's consumptions, optionally bounded by begin and end times.
 */
using System;

namespace DALLALIN.RMS.Models.ViewModels.Consumption
{
    public class QueryConsumePageListVModel: BaseListParamModel
    {
        public long MemberId { get; set; }

        public DateTime? BeginTime { get; set; }
        public DateTime? EndTime { get; set; }


    }
}
