using System;

using DALLALIN.RMS.BusinessLogicCommon.Enums;

using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class OrderFeeData
{
    /// <summary>
    /// 费用编码：费用类型对应的 OrderFeeCode 名称（未定义编码的类型为其数值）
    /// </summary>
    [JsonIgnore]
    public string FeeCode => Enum.IsDefined(typeof(OrderFeeCode), (int)FeeType)
        ? ((OrderFeeCode)FeeType).ToString()
        : ((int)FeeType).ToString();

    /// <summary>
    /// 费用项编码：服务费为其服务费方式（service_fee_type），其它费用为 0（见 FeeCodeConstant）
    /// </summary>
    [JsonIgnore]
    public int FeeItemCode => FeeType == OrderFeeType.ServiceFee ? ServiceFeeType : 0;
}
