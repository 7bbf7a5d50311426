namespace DALLALIN.RMS.POS.WinForms.Controls
{
}
