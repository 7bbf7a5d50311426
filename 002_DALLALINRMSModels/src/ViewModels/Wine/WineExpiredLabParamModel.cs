/*
 * Names one expiry label; its Day count is added to the current time when the label is chosen.
 */
using System.ComponentModel.DataAnnotations;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineExpiredLabParamModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public int Day { get; set; }
    }
}
