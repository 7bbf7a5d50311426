using DALLALIN.RMS.BusinessLogicCommon.Enums;

using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class OrderFeeData
{
    /// <summary>
    /// 计时服务费的计时记录（由 TimeFeeExtra 解析；没有时为未开始的空记录）
    /// </summary>
    [JsonIgnore]
    public ServiceTimeRecordVModel ServiceTimeRecord
    {
        get
        {
            if (_serviceTimeRecord == null)
            {
                try
                {
                    _serviceTimeRecord = string.IsNullOrWhiteSpace(TimeFeeExtra) ? null : JsonConvert.DeserializeObject<ServiceTimeRecordVModel>(TimeFeeExtra);
                }
                catch (JsonException)
                {
                    _serviceTimeRecord = null;
                }
                _serviceTimeRecord ??= new ServiceTimeRecordVModel();
            }
            return _serviceTimeRecord;
        }
    }

    private ServiceTimeRecordVModel _serviceTimeRecord;

    /// <summary>
    /// 更新计时记录（写回 TimeFeeExtra）
    /// </summary>
    public void RefreshServiceTimeRecord(ServiceTimeRecordVModel record)
    {
        _serviceTimeRecord = record;
        TimeFeeExtra = record == null ? null : JsonConvert.SerializeObject(record);
    }
}

/// <summary>
/// 计时服务费的计时记录
/// </summary>
public class ServiceTimeRecordVModel
{
    /// <summary>
    /// 计时状态
    /// </summary>
    public ServiceFeeTimeStatus Status { get; set; }

    /// <summary>
    /// 开始计时时间
    /// </summary>
    public DateTime BeginTime { get; set; }

    /// <summary>
    /// 结束（或计算到）的时间
    /// </summary>
    public DateTime EndTime { get; set; }

    /// <summary>
    /// 暂停后自动恢复计时的时间
    /// </summary>
    public DateTime AutoStartTime { get; set; }

    /// <summary>
    /// 暂停时长（分钟）
    /// </summary>
    public int StopDuration { get; set; }

    /// <summary>
    /// 暂停（不计费）的时间段
    /// </summary>
    public List<ServiceTimeRangeVModel> StopTimes { get; set; } = new List<ServiceTimeRangeVModel>();

    /// <summary>
    /// 计费明细
    /// </summary>
    public List<ServiceTimeChargeFlowVModel> ServiceTimeChargeFlows { get; set; } = new List<ServiceTimeChargeFlowVModel>();
}

/// <summary>
/// 时间段
/// </summary>
public class ServiceTimeRangeVModel
{
    /// <summary>
    /// 开始时间
    /// </summary>
    public DateTime BeginTime { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>
    public DateTime EndTime { get; set; }
}

/// <summary>
/// 一段计费明细
/// </summary>
public class ServiceTimeChargeFlowVModel
{
    /// <summary>
    /// 计费时间段
    /// </summary>
    public ServiceTimeRangeVModel TimeRange { get; set; } = new ServiceTimeRangeVModel();

    /// <summary>
    /// 计费说明
    /// </summary>
    public List<string> Desciptions { get; set; } = new List<string>();
}
