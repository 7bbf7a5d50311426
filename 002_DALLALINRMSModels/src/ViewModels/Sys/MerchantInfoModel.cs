/*
 * Serializable merchant summary with an optional code and name and an integer type.
 */
namespace DALLALIN.RMS.Models.ViewModels.Sys
{

    [Serializable]
    public class MerchantInfoModel
    {
        public string? Code { get; set; }

        public string? Name { get; set; }

        public int Type { get; set; }
    }
}
