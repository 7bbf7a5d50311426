/*
 * Stored-value activity response whose settings travel as JSON strings. Only the reward settings
 * get a typed view, and two JsonIgnore aliases mirror the begin and end dates.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing;
using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
using Newtonsoft.Json;


namespace DALLALIN.RMS.Models.ResponseModel.Activity
{
    public class StoredValueActivityResponse
    {
        public long ActivityId { get; set; }
        public MarketingActivityType ActivityType { get; set; }
        public string ActivityName { get; set; }
        public string ActivitySerial { get; set; }
        public string ActivityTitle { get; set; }
        public string ActivityRemark { get; set; }
        public string ActivityDescription { get; set; }
        /// <summary>
        /// These also back ActivityBeginTime and ActivityEndTime, so setting either date changes
        /// its alias as well.
        /// </summary>
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public string BasicConfig { get; set; }
        public string TimeConfig { get; set; }
        public string ScopeConfig { get; set; }
        public string ShareConfig { get; set; }
        public string ThemeDecorationConfig { get; set; }

        public string RewardConfig { get; set; }

        /// <summary>
        /// Parses RewardConfig on every read and returns a new default object when the text is null
        /// or empty. Unlike the time aliases, it carries no JsonIgnore.
        /// </summary>
        public StoredValueRewardConfig RewardConfigModel
        {
            get
            {
                if (string.IsNullOrEmpty(RewardConfig))
                    return new StoredValueRewardConfig();
                return JsonConvert.DeserializeObject<StoredValueRewardConfig>(RewardConfig);
            }
        }
        public string OtherConfig { get; set; }
        public string AdvancedConfig { get; set; }

        /// <summary>
        /// 活动开始时间（同 BeginDate）
        /// </summary>
        [JsonIgnore]
        public DateTime ActivityBeginTime => BeginDate;

        /// <summary>
        /// 活动结束时间（同 EndDate）
        /// </summary>
        [JsonIgnore]
        public DateTime ActivityEndTime => EndDate;
    }
}
