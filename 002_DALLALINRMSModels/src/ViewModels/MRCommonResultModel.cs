namespace DALLALIN.RMS.Models.ViewModels
{
}
