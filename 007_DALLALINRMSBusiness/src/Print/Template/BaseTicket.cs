namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 小票/标签样式模板基类（BmTicketStyleInfo.ContentJson 反序列化得到）
    /// </summary>
    public abstract class BaseTicket
    {
    }
}
