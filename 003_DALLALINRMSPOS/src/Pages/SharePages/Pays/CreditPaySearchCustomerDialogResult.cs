/*
 * Result of CreditPaySearchCustomerDialog: the credit customer that was found or picked.
 */
using DALLALIN.RMS.Models.ViewModels.Credit;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

public class CreditPaySearchCustomerDialogResult
{
	/// <summary>
	/// 挂账人
	/// </summary>
	public CreditCustomerListViewModel Customer { get; set; }
}
