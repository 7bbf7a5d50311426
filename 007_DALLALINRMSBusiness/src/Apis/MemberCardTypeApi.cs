/*
 * Lists the member card types from the cloud by posting an empty body to
 * memberCardType/GetAllList; a null result becomes an empty list.
 */
using DALLALIN.RMS.Models.ResponseModel.Member;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 会员卡类型接口（云端）
    /// </summary>
    public class MemberCardTypeApi : BaseApi
    {
        /// <summary>
        /// 门店可开的全部会员卡类型
        /// </summary>
        public async Task<List<MemberCardTypeResponse>> GetAllList()
        {
            return await PostAsync<List<MemberCardTypeResponse>>("memberCardType/GetAllList", null) ?? new List<MemberCardTypeResponse>();
        }
    }
}
