using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 表名：pos_shop_cart
    /// 当前表注释：服务端临时购物车数据
    /// </summary>
    [SugarTable("pos_shop_cart")]
    public class PosShopCartInfo:Model
    {
        /// <summary>
        /// 主键id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 业务类型\n 堂食，点单时默认传堂食ordertype=1;  7-自助机/8-扫码点餐机/9-小程序/10-扫码点餐平板 销售类型与自助机一致
        /// </summary>
        [SugarColumn(ColumnName = "order_type")]
        public int OrderType { get; set; }
        /// <summary>
        /// 购物车存储标识 0正常/1挂单
        /// </summary>
        [SugarColumn(ColumnName = "is_hang")]
        public int IsHang { get; set; }
        /// <summary>
        /// 账单ID
        /// 业务账单ID
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 机台id
        /// 登录商米云sdk登录完返回的机台id
        /// </summary>
        [SugarColumn(ColumnName = "terminal_id")]
        public long TerminalId { get; set; }
        /// <summary>
        /// 设备唯一号
        /// </summary>
        [SugarColumn(ColumnName = "device_sn")]
        public string DeviceSn { get; set; }
        /// <summary>
        /// 购物车数据---json(不压缩，用二进制)
        /// </summary>
        [SugarColumn(ColumnName = "content")]
        public string Content { get; set; }
        /// <summary>
        /// 逻辑删除状态 0正常 1删除
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
        /// <summary>
        /// 锁定状态
        /// 通过机台选单进入点单的会立即生成购物车数据然后锁定购物车，此时只有非此机台可以操作此购物车数据，解锁购物车会清除购物车数据，点单完成删除购物车数据。锁定接口以当前值为准，同时设置即解锁。
        /// </summary>
        [SugarColumn(ColumnName = "lock_status")]
        public int LockStatus { get; set; }
        /// <summary>
        /// 首次同步时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }
    }
}
