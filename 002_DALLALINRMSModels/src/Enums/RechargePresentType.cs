namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 会员充值类型
/// </summary>
public enum RechargePresentType
{
    Amount = 1,    //充值金额
    Ticket = 2,    //代金券
    TicketPackage = 3,  //代金券礼包
    
    /// <summary>
    /// These are combinations: 4 is amount plus ticket, 5 is amount plus package, 6 is ticket plus
    /// package, and 7 is all three. They are plain numbers, not bits; 1|2 would give 3, which is
    /// TicketPackage.
    /// </summary>
    AmountTicket=4,             
    AmountTicketPackage=5,      
    TicketTicketPackage=6,      

    AmountTicketTicketPackage=7,        //充值送优惠卷和代金卷礼包
}
