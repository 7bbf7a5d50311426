/*
 * One dish line of a print record, linked to its parent by PrintOrderRecordId and to a printer by
 * PrinterId, with its own status and error text.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ViewModels.Print;

/// <summary>
/// 订单打印菜品清单
/// </summary>
public class PrintOrderDishRecordViewModel
{
    //打印菜品ID
    public long PrintDishRecordId { get; set; }

    //打印记录ID
    public long PrintOrderRecordId { get; set; }

    //打印机ID
    public long PrinterId { get; set; }
    /// <summary>
    /// This is an int here, while PrintOrderRecordViewModel types the same-named property as an
    /// enum, so mapping between them needs a cast.
    /// </summary>
    public int PrintTicketType { get; set; }
    
    public long OrderId { get; set; }
    
    public long DishId { get; set; }
    
    //订单菜品id
    public string OrderDishIds { get; set; }

    public string DishName { get; set; }

    public BusinessLogicCommon.Enums.Print.PrintStatusEnum PrintStatus { get; set; }

    //打印错误消息
    public string PrintErrorMsg { get; set; }

    public long CreatedOrg { get; set; }
    public long CreatedBy { get; set; }
    public DateTime CreatedOn { get; set; }
    public long ModifiedBy { get; set; }
    public DateTime ModifiedOn { get; set; }
    
    public int StatusCode { get; set; }
}
