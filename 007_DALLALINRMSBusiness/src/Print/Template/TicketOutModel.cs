using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 出品方案（出品方案实体，预览等场景直接新建）
    /// </summary>
    public class TicketOutModel : BiTicketOutInfo
    {
    }
}
