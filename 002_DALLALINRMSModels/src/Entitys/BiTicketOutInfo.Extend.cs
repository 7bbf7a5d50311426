/*
 * Adds members that are not stored to BiTicketOutInfo. TicketConfigs parses RelatedTicketListJson
 * into print configs on demand, while Tip, RelatedTicketTypeName and RelatedTableName hold display
 * text that is set elsewhere. All four carry IsIgnore and JsonIgnore, so SqlSugar skips them as
 * columns and they stay out of serialized output.
 */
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
            // Parses on every read and returns a new list each time, so edits made to a returned
            // list are not kept.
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
                    // Only JsonException is caught, so malformed text yields null in the same way
                    // as blank text.
                    return null;
                }
            }
        }

        /// <summary>
        /// 显示在方案名称旁的标签（出品类型名称）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public string Tip { get; set; }

        /// <summary>
        /// 方案打印的票据类型名称（类型名称*份数，顿号分隔）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public string RelatedTicketTypeName { get; set; }

        /// <summary>
        /// 方案关联的桌台/区域名称（全部桌台时为“全部桌台”）
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [JsonIgnore]
        public string RelatedTableName { get; set; }
    }
}
