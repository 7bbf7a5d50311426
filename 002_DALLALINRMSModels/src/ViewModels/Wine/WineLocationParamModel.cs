/*
 * Names one location option by id and name; save lines deserialize lists of these from JSON.
 */
using System.ComponentModel.DataAnnotations;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineLocationParamModel
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }
}
