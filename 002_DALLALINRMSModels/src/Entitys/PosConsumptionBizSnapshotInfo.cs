/*
 * Maps a pos_consumption_biz_snapshot row through SqlSugar and adds two computed views over its
 * string columns. BizExtraVm parses BizExtra as JSON into ConsumptionBizSnapshotExtraVModel, and
 * OrderLogic turns ConsumptionData into a ConsumptionLogic object. SetBizExtra is the write path
 * back into BizExtra. The two JsonIgnore aliases let the Newtonsoft and System.Text.Json
 * attributes sit on the same property without a name clash.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using IJsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;
using ITextJson = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace DALLALIN.RMS.Models.Entitys;

[SugarTable("pos_consumption_biz_snapshot")]
public class PosConsumptionBizSnapshotInfo : Model
{
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }
    [SugarColumn(ColumnName = "consumption_id")]
    public long ConsumptionId { get; set; }
    [SugarColumn(ColumnName = "consumption_data")]
    public string ConsumptionData { get; set; }
    [SugarColumn(ColumnName = "consumption_business_date")]
    public DateTime ConsumptionBusinessDate { get; set; }
    [SugarColumn(ColumnName = "current_business_date")]
    public DateTime CurrentBusinessDate { get; set; }
    [SugarColumn(ColumnName = "biz_type")]
    public int BizType { get; set; }
    [SugarColumn(ColumnName = "biz_extra")]
    public string BizExtra { get; set; }
    [SugarColumn(ColumnName = "reason_id")]
    public long ReasonId { get; set; }
    [SugarColumn(ColumnName = "reason_name")]
    public string ReasonName { get; set; }
    [SugarColumn(ColumnName = "auth_id")]
    public long AuthId { get; set; }
    [SugarColumn(ColumnName = "auth_name")]
    public string AuthName { get; set; }
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    [SugarColumn(ColumnName = "created_name")]
    public string CreatedName { get; set; }
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    [SugarColumn(ColumnName = "terminal_id")]
    public long TerminalId { get; set; }
    [SugarColumn(ColumnName = "terminal_name")]
    public string TerminalName { get; set; }
    /// <summary>
    /// IsIgnore keeps this property off the table, and the two JSON attributes keep it out of
    /// serialized output, so it exists only in memory.
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    [IJsonIgnore]
    [ITextJson]
    public ConsumptionBizSnapshotExtraVModel BizExtraVm
    {
        get
        {
            if (string.IsNullOrWhiteSpace(BizExtra))
            {
                return null;
            }

            // Each read parses BizExtra again and returns a new object. Edits to that object are
            // lost unless they are passed back through SetBizExtra.
            return JsonConvert.DeserializeObject<ConsumptionBizSnapshotExtraVModel>(BizExtra);
        }
    }

    /// <summary>
    /// Passing null stores the JSON text null, which BizExtraVm then reads back as null.
    /// </summary>
    public void SetBizExtra(ConsumptionBizSnapshotExtraVModel model)
    {
        BizExtra = JsonConvert.SerializeObject(model);
    }

    private ConsumptionLogic _orderLogic;

    [SugarColumn(IsIgnore = true)]
    [IJsonIgnore]
    [ITextJson]
    public ConsumptionLogic OrderLogic
    {
        get
        {
            // The parsed result is cached on the first read, so changing ConsumptionData
            // afterwards does not refresh it.
            if (_orderLogic == null)
            {
                try
                {
                    _orderLogic = ConsumptionLogic.DeserializeAmountLogic(ConsumptionData);
                }
                catch (Exception e)
                {
                    // A parse failure is logged and swallowed, so the property returns null.
                    // Because the cache stays empty, the next read tries parsing again.
                    LogHelper.Default.Error("", e);
                }
            }

            return _orderLogic;
        }
    }
}

public class ConsumptionBizSnapshotExtraVModel
{
    public List<ConsumptionBizSnapshotReturnItemVModel> ReturnItems { get; set; }
}

public class ConsumptionBizSnapshotReturnItemVModel
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string SpecName { get; set; }
    public string UnitName { get; set; }
    public decimal Num { get; set; }
}
