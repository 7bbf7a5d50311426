/*
 * Carries one credit payment from CreditPayDialog to OnSubmit: the dialog itself, the amount, the
 * customer and the remark.
 */
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.Models.ViewModels.Credit;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;
public class CreditPayDialogEventArgs : BasePayEventArgs
{
	public CreditPayDialog Sender { get; set; }

	public decimal PayAmount { get; set; }
	public CreditCustomerListViewModel Customer { get; set; }
	public string Remark { get; set; }
}
