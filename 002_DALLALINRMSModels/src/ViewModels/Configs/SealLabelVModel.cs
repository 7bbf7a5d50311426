/*
 * Seal label content: a logo image, organisation name and custom text.
 */
namespace DALLALIN.RMS.Models.ViewModels.Configs
{
    public class SealLabelVModel
    {
        public string LogoImg { get; set; }
        public string OrgName { get; set; }
        public string CustomText { get; set; }
    }
}
