/*
 * Wraps one OrderItemData for the reprint dialog with a mutable tick flag and nested child rows.
 * IsDisabled is derived on every read, and reading it with OrderItemData unset throws.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Pages.Order;

public class ChoiceReprintDishViewModel
{ 
    public bool IsChecked { get; set; }
    
    public OrderItemData OrderItemData { get; set; }
    
    public bool IsDisabled 
    {
        get
        {
            if (OrderItemData.CohereFlag == BusinessLogicCommon.Enums.OrderDishCohereFlag.JointPackage)
            {
                return true;
            }
            return false;
        } 
    }
    
    public List<ChoiceReprintDishViewModel> ChildItems { get; set; } = new();
}
