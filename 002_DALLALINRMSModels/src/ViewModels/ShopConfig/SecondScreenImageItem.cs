/*
 * Holds one second-screen image, set either by a Url or by a locally picked LocalPath; both flags
 * are recomputed from these strings on every read.
 */
using DALLALIN.RMS.Models.Enums;

namespace DALLALIN.RMS.Models.ViewModels.ShopConfig
{
    public class SecondScreenImageItem
    {
        public bool IsNew => !string.IsNullOrWhiteSpace(LocalPath);
        /// <summary>
        /// The strings default to empty, so a new item has no image, and a whitespace-only value
        /// counts as unset.
        /// </summary>
        public bool HasImage => IsNew || !string.IsNullOrWhiteSpace(Url);
        public string Url { get; set; } = "";
        public string LocalPath { get; set; } = "";
        public string Base64 { get; set; } = "";
    }
}
