namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;

/// <summary>
/// 批量沽清的一个菜品
/// <para>The request carries the list; no part of the program reads a member of it yet.</para>
/// </summary>
public class BatchSaleoutDishModel
{
}
