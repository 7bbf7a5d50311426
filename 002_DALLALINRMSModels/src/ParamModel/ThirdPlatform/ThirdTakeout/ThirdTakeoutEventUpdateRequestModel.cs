/*
 * Carries the event ids to mark as succeeded and those to mark as failed, in one request.
 */
namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout
{
    /// <summary>
    /// 覆盖事件状态Dto
    /// </summary>
    public class ThirdTakeoutEventUpdateRequestModel
    {
        public List<long> SuccessEventIds { get; set; }
        public List<long> FailedEventIds { get; set; }
    }
}
