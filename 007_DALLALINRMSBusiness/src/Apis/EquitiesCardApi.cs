/*
 * Fetches one equity card from the cloud by posting its id, as a field named equitiesCardId, to
 * the fixed route equitiesCard/QueryById; callers must handle a null result.
 */
using DALLALIN.RMS.Models.ResponseModel.Member;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 权益卡接口（云端）
    /// </summary>
    public class EquitiesCardApi : BaseApi
    {
        /// <summary>
        /// 权益卡详情；不存在时返回 null
        /// </summary>
        public async Task<EquitiesCardListResponse> QueryById(long equitiesCardId)
        {
            return await PostAsync<EquitiesCardListResponse>("equitiesCard/QueryById", new { equitiesCardId });
        }
    }
}
