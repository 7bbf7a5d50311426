/*
 * Manages dispatch tickets in the cloud "ticketOut" area: save, delete and dish linking. Each call
 * returns what the cloud stored so the caller can mirror it locally.
 */
using DALLALIN.RMS.Models.ParamModel.TicketOut;
using DALLALIN.RMS.Models.ResponseModel.TicketOut;
using DALLALIN.RMS.Models.ViewModels.Print;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 出品单接口（云端保存，成功后调用方同步到本地库）
    /// </summary>
    public class TicketOutApi : BaseApi
    {
        private const string Area = "ticketOut";

        /// <summary>
        /// 保存出品单，返回云端保存后的出品单、明细与打印机关联
        /// </summary>
        public async Task<TicketOutResponseModel> SaveTicketOut(TicketOutViewModel model)
        {
            // The whole view model is posted; the reply carries the ticket, its details and its
            // printer links.
            return await PostAsync<TicketOutResponseModel>($"{Area}/SaveTicketOut", model);
        }

        /// <summary>
        /// 删除出品单
        /// </summary>
        public async Task<bool> DeleteTicketOut(long id)
        {
            // Only the id is sent, wrapped as { id }.
            return await PostAsync<bool>($"{Area}/DeleteTicketOut", new { id });
        }

        /// <summary>
        /// 菜品关联出品单，返回新的关联明细
        /// </summary>
        public async Task<List<TicketOutRelatedDishReponseModel>> RelatedDish(TicketOutRelatedDishParamModel param)
        {
            // Returns the new link details rather than a success flag.
            return await PostAsync<List<TicketOutRelatedDishReponseModel>>($"{Area}/RelatedDish", param);
        }
    }
}
