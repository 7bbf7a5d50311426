using System;
using System.Collections.Generic;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.DTOs.SaleOutGetConfig
{
    /// <summary>
    /// 点餐配置（移动点餐保存订单时补充订单扩展信息用）
    /// </summary>
    public class SaleoutConfigDTO
    {
        /// <summary>门店网络节点ID</summary>
        public long OrgId { get; set; }
        /// <summary>门店编码</summary>
        public string ShopCode { get; set; }
        /// <summary>门店名称</summary>
        public string ShopName { get; set; }
        /// <summary>营业日期</summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>当前市别ID，不在任何市别内时为 0</summary>
        public long BusinessTimespanId { get; set; }
        /// <summary>当前市别名称</summary>
        public string BusinessTimespanName { get; set; }
        /// <summary>是否开启交班</summary>
        public bool IsOpenHandover { get; set; }
        /// <summary>启用的支付方式</summary>
        public List<BiPaymentPatternInfo> Payments { get; set; } = new List<BiPaymentPatternInfo>();
        /// <summary>当前有效的售罄</summary>
        public List<SaleOutVModel> SaleOuts { get; set; } = new List<SaleOutVModel>();
    }
}
