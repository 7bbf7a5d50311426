/*
 * Record carrying a shop configuration string and the names of the properties to update.
 */
namespace DALLALIN.RMS.Models.ViewModels.ShopConfig
{
    public sealed record ShopConfigViewModel
    {
        public string? ShopConfig { get; set; }

        public string[]? UpdateProperties { get; set; }
    }
}
