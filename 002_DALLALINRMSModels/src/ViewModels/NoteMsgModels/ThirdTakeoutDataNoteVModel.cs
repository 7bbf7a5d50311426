/*
 * Message payload pairing a bill id with a text third-party takeout order id.
 */
namespace DALLALIN.RMS.Models.ViewModels.NoteMsgModels;


public class ThirdTakeoutDataNoteVModel
{
    /// <summary>
    /// 根据第三方订单编号发送刷新外卖订单列表
    /// </summary>
    public long ConsumptionId { get; set; } //第三方外卖订单
    public string ThirdTakeoutId { get; set; } //第三方外卖订单Id
}
