/*
 * Print history models. PrintOrderRecordViewModel is one printed order ticket, holding its dish
 * lines and its individual print attempts. PrintRecordViewModel is one such attempt, with begin
 * and end times and two printer id and name pairs. Both expose computed helpers for list display.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ViewModels.Print;

/// <summary>
/// 订单打印记录
/// </summary>
public class PrintOrderRecordViewModel
{
    public long PrintOrderRecordId { get; set; }
    public long OrderId { get; set; }
    public long PrinterId { get; set; }
    public string PrinterName { get; set; }
    public int OrderType { get; set; }
    public long TicketOutId { get; set; }
    public string TicketOutName { get; set; }

    public string PrintContent { get; set; }

    public string PrintTicketStyle { get; set; }
    /// <summary>
    /// PrintModelData and OpertionName are the only strings in this class marked nullable, so they
    /// are optional under nullable reference types.
    /// </summary>
    public string? PrintModelData { get; set; }

    public string DishJson { get; set; }

    public string SerialNumber { get; set; }

    //打印标题
    public string Title { get; set; }

    public PrintStatusEnum PrintStatus { get; set; }

    //打印错误消息
    public string PrintErrorMsg { get; set; }
    
    //是否订单补单
    public int IsOrderRepair { get; set; }
    //是否手动打印补单
    public int IsManualRepair { get; set; }
    //是否失败自动补单
    public int IsErrorRepair { get; set; }

    public long OperationBy { get; set; }
    public string? OpertionName { get; set; }
    public DateTime OperationOn { get; set; }

    public int OperationSource { get; set; }//1、手动打印 2、失败自动重打印 3：漏单自动重打印

    public BusinessLogicCommon.Enums.PrintTicketType PrintTicketType { get; set; }
    
    /// <summary>
    /// Neither child list has an initializer, so both are null until assigned.
    /// </summary>
    public List<PrintOrderDishRecordViewModel> PrintOrderDishRecordViewModels { get; set; }
    public List<PrintRecordViewModel> PrintRecordViewModels { get; set; }

    public long CreatedOrg { get; set; }
    
    public long CreatedBy { get; set; }
    
    public DateTime CreatedOn { get; set; }
    
    public long ModifiedBy { get; set; }
    
    public DateTime ModifiedOn { get; set; }
    
    public string PrintDishNameStr { get; set; }
    
    /// <summary>
    /// True only when PrintDishNameStr is non-null and longer than 9 characters. A 10-character
    /// string gives true, while a 9-character string or null gives false, because a lifted
    /// comparison with null is false.
    /// </summary>
    public bool CanShowFullButton
    {
        get { return PrintDishNameStr?.Length > 9; }
    }

    /// <summary>
    /// Picks the style class from IsShowFullDishName alone. CanShowFullButton does not feed into
    /// it, so the view must set IsShowFullDishName itself.
    /// </summary>
    public string DishNameClassName
    {
        get
        {
            if (IsShowFullDishName) return "record-dish--full";
            return "record-dish";
        }
    }
    
    public bool  IsShowFullDishName { get; set; }
}

public class PrintRecordViewModel
{
    public long PrintRecordId { get; set; }
    public long PrintOrderRecordId { get; set; }
    public PrintStatusEnum PrintStatus { get; set; }

    //打印错误消息
    public string PrintErrorMsg { get; set; }

    public DateTime PrintBeginTime { get; set; }
    public DateTime PrintEndTime { get; set; }

    public string TicketOutName { get; set; }
    public long PrinterId { get; set; }
    public string PrinterName { get; set; }
    
    public long UsePrinterId { get; set; }
    public string UsePrinterName { get; set; }

    public string PrintContent { get; set; }
    public string TableNo { get; set; }
    public string OrderNo { get; set; }
    /// <summary>
    /// Returns the last four characters only when OrderNo is longer than four. "A12345" gives
    /// "2345", while "1234", shorter strings and null all give an empty string.
    /// </summary>
    public string OrderNoLast
    {
        get
        {
            if (OrderNo?.Length > 4)
            {
                return OrderNo.Substring(OrderNo.Length - 4, 4);
            }
            return "";
        }
    }
    
    public string DishJson { get; set; }
    public BusinessLogicCommon.Enums.PrintTicketType PrintTicketType { get; set; }
    public string CreatedName { get; set; }
    public string DishNameStr { get; set; }
    public long CreatedOrg { get; set; }

    public long CreatedBy { get; set; }

    public DateTime CreatedOn { get; set; }

    public long ModifiedBy { get; set; }

    public DateTime ModifiedOn { get; set; }
    
    public int StatusCode { get; set; }
}
