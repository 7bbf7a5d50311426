/*
 * Carries one decimal quantity together with a list of Saleout entries, and that list starts empty
 * rather than null.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.MPos;

public class UpdateSaleoutLeftNumRequest
{
    /// <summary>
    /// 数量内容
    /// </summary>
    public decimal Num { get; set; }

    /// <summary>
    /// 沽清数据列表
    /// </summary>
    public List<SaleOutVModel> Saleouts { get; set; } = [];
}
