/*
 * Pairs an optional serialized order logic result with a message text.
 */
namespace DALLALIN.RMS.Models.ViewModels.MPos;
/// <summary>
/// 订单操作结果
/// </summary>
public class OrderOperationResult
{
    public OrderLogicResult LogicResult { get; set; }
    public string Msg { get; set; }
}
