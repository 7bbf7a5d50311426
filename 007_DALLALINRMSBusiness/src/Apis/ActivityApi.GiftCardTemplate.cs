/*
 * Adds to ActivityApi a lookup of one gift card template by id, sent through the shared activity
 * path prefix.
 */
using DALLALIN.RMS.Models.ResponseModel.Activity;

namespace DALLALIN.RMS.Business.Apis
{
    public partial class ActivityApi
    {
        /// <summary>
        /// 礼品卡模板；不存在时返回 null
        /// </summary>
        public async Task<GiftCardTemplateResponse> GetGiftCardTemplate(long templateId)
        {
            // Sent as {templateId}. Missing or null data gives null, and a failing envelope status
            // throws MessageException.
            return await PostAsync<GiftCardTemplateResponse>($"{Area}/GetGiftCardTemplate", new { templateId });
        }
    }
}
