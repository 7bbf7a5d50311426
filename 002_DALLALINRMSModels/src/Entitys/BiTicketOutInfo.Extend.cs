using DALLALIN.RMS.BusinessLogicCommon.Models;
using Newtonsoft.Json;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    public partial class BiTicketOutInfo
    {
        /// <summary>
        /// 关联小票（由 RelatedTicketListJson 解析，为空或无效时为 null）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public List<TicketOutPrintConfig> TicketConfigs
        {
            get
            {
                if (string.IsNullOrWhiteSpace(RelatedTicketListJson))
                {
                    return null;
                }
                try
                {
                    return JsonConvert.DeserializeObject<List<TicketOutPrintConfig>>(RelatedTicketListJson);
                }
                catch (JsonException)
                {
                    return null;
                }
            }
        }
    }
}
