using SqlSugar;
using System;
using DALLALIN.RMS.BusinessLogicCommon;
using BaseModel = DALLALIN.RMS.Models.Entitys.Model;
using System.ComponentModel.DataAnnotations.Schema;
namespace DALLALIN.RMS.Models.Entitys
{
    // ！此类切勿手动修改

    ///<summary>
    ///取号记录
    /// </summary>
    [SugarTable("pos_take_number_record")]
    public class PosTakeNumberRecordInfo : BaseModel
    {
        ///<summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 组织ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 取号表ID
        /// </summary>
        [SugarColumn(ColumnName = "take_number_id")]
        public long TakeNumberId { get; set; }

        /// <summary>
        /// 消费ID
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 消费流水号
        /// </summary>
        [SugarColumn(ColumnName = "consumption_serial_number")]
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [SugarColumn(ColumnName = "order_type")]
        public int OrderType { get; set; }

        /// <summary>
        /// 号牌
        /// </summary>
        [SugarColumn(ColumnName = "snack_take_number")]
        public string SnackTakeNumber { get; set; }


        /// <summary>
        /// 操作类型 0=呼号 1=取餐
        /// </summary>
        [SugarColumn(ColumnName = "operate_type")]
        public int OperateType { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        [SugarColumn(ColumnName = "operate_time")]
        public DateTime OperateTime { get; set; }

        /// <summary>
        /// "呼号类型，0-不呼号，1-语音播报，2-2官方打印小票，3-官方打印价签
        /// </summary>
        [SugarColumn(ColumnName = "call_number_type")]
        public int CallNumberType { get; set; }
        /// <summary>
        /// "取餐类型，0-不取餐，1-取餐机，2-扣件，3-App取餐，4-扣件压
        /// </summary>
        [SugarColumn(ColumnName = "take_meel_type")]
        public int TakeMeelType { get; set; }

        /// <summary>
        /// "至.呼号状态,0-呼号端尚未呼号，1-已呼号。"
        /// </summary>
        [SugarColumn(ColumnName = "call_number_status")]
        public int CallNumberStatus { get; set; }

        /// <summary>
        /// "取餐状态,0-取餐端尚未呼号，1-已呼号。"
        /// </summary>
        [SugarColumn(ColumnName = "take_meel_status")]
        public int TakeMeelStatus { get; set; }
        /// <summary>
        /// The column name in the attribute must match the table. Renaming the property alone does
        /// not change the mapped column.
        /// </summary>
        [SugarColumn(ColumnName = "call_content")]
        public string CallContent { get; set; }

        /// <summary>
        /// 营业日期
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 所属交接记录ID 对应HandoveRecordInfo表的ID
        /// </summary>
        [SugarColumn(ColumnName = "handover_id")]
        public long HandoverId { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [SugarColumn(ColumnName = "operator_name")]
        public string OperatorName { get; set; }

        /// <summary>
        /// 操作终端id
        /// </summary>
        [SugarColumn(ColumnName = "terminal_id")]
        public long TerminalId { get; set; }
        /// <summary>
        /// 操作终端名称
        /// </summary>
        [SugarColumn(ColumnName = "terminal_name")]
        public string TerminalName { get; set; }
        /// <summary>
        /// 终端类型
        /// </summary>
        [SugarColumn(ColumnName = "terminal_type")]
        public int TerminalType { get; set; }

        /// <summary>
        /// 创建组织
        /// </summary>
        [SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 状态 0删除 1正常
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// 状态 0未同步 1已同步 
        /// </summary>
        [SugarColumn(ColumnName = "sync_status")]
        public int SyncStatus { get; set; }
    }

    // ！此类切勿手动修改
    ///<summary>
    ///tp外卖配送记录
    /// </summary>
    [SugarTable("pos_takeout_delivery")]
    public class PosTakeoutDeliveryInfo : BaseModel
    {
        ///<summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 品牌ID
        /// </summary>
        [SugarColumn(ColumnName = "brand_id")]
        public long BrandId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 门店编码
        /// </summary>
        [SugarColumn(ColumnName = "shop_code")]
        public string ShopCode { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [SugarColumn(ColumnName = "shop_name")]
        public string ShopName { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 消费ID
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 消费流水号
        /// </summary>
        [SugarColumn(ColumnName = "consumption_serial_number")]
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// Rms订单ID
        /// </summary>
        [SugarColumn(ColumnName = "rms_order_id")]
        public long RmsOrderId { get; set; }

        /// <summary>
        /// 收货人地址
        /// </summary>
        [SugarColumn(ColumnName = "recipient_address")]
        public string RecipientAddress { get; set; }

        /// <summary>
        /// 收货人姓名
        /// </summary>
        [SugarColumn(ColumnName = "recipient_name")]
        public string RecipientName { get; set; }

        /// <summary>
        /// 收货人电话
        /// </summary>
        [SugarColumn(ColumnName = "recipient_phone")]
        public string RecipientPhone { get; set; }

        /// <summary>
        /// 配送时间
        /// </summary>
        [SugarColumn(ColumnName = "delivery_time")]
        public DateTime DeliveryTime { get; set; }

        /// <summary>
        /// 配送员ID
        /// </summary>
        [SugarColumn(ColumnName = "deliveryman_id")]
        public int DeliverymanId { get; set; }

        /// <summary>
        /// 第三方订单Id
        /// </summary>
        [SugarColumn(ColumnName = "third_order_id")]
        public string ThirdOrderId { get; set; }

        /// <summary>
        /// 外卖平台1.美团外卖 2.饿了么
        /// </summary>
        [SugarColumn(ColumnName = "third_takeout_type")]
        public int ThirdTakeoutType { get; set; }

        /// <summary>
        /// 0未配送 1已配送
        /// </summary>
        [SugarColumn(ColumnName = "delivery_status")]
        public int DeliveryStatus { get; set; }


        /// <summary>
        /// 配送开始时间
        /// </summary>
        [SugarColumn(ColumnName = "delivery_start_time")]
        public DateTime DeliveryStartTime { get; set; }

        /// <summary>
        /// 配送结束时间
        /// </summary>
        [SugarColumn(ColumnName = "delivery_end_time")]
        public DateTime DeliveryEndTime { get; set; }

        /// <summary>
        /// 运费
        /// </summary>
        [SugarColumn(ColumnName = "delivery_fee")]
        public decimal DeliveryFee { get; set; }

        /// <summary>
        /// 平台第三方订单Json
        /// </summary>
        [SugarColumn(ColumnName = "third_order_extra")]
        public string ThirdOrderExtra { get; set; }


        /// <summary>
        /// 创建人
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }
        /// <summary>
        /// 创建人名字
        /// </summary>
        [SugarColumn(ColumnName = "created_name")]
        public string CreatedName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }


        /// <summary>
        /// 状态 0删除 1正常
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// 状态 0未同步 1已同步 
        /// </summary>
        [SugarColumn(ColumnName = "sync_status")]
        public int SyncStatus { get; set; }
    }


    // ！此类切勿手动修改

    ///<summary>
    ///三方外卖订单任务
    /// </summary>
    [SugarTable("pos_third_takeout_order_task")]
    public class PosThirdTakeoutOrderTaskInfo : BaseModel
    {
        ///<summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 三方订单ID
        /// </summary>
        [SugarColumn(ColumnName = "third_takeout_order_id")]
        public long ThirdTakeoutOrderId { get; set; }

        /// <summary>
        /// 1. 自动接单   2. 手动接单  3. 自动取消 4. 手动取消
        /// </summary>
        [SugarColumn(ColumnName = "operation_type")]
        public int OperationType { get; set; }

        /// <summary>
        /// 执行时间
        /// </summary>
        [SugarColumn(ColumnName = "execute_time")]
        public DateTime ExecuteTime { get; set; }


        /// <summary>
        /// 1. 待执行   2. 已执行  3. 执行失败
        /// </summary>
        [SugarColumn(ColumnName = "task_status")]
        public int TaskStatus { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 状态 0删除 1正常
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }
    ///<summary>
    /// 微点餐订单表
    /// </summary>
    [SugarTable("pos_wct_order")]
    public class PosWctOrderInfo : BaseModel
    {
        ///<summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 云上推送该笔微厨订单的id
        /// </summary>
        [SugarColumn(ColumnName = "online_data_id")]
        public long OnlineDataId { get; set; }

        /// <summary>
        /// 微厨单据id
        /// </summary>
        [SugarColumn(ColumnName = "wct_order_id")]
        public long WctOrderId { get; set; }

        /// <summary>
        /// 订单的完整数据  wct_order_id字段匹配不到信息时 单独查
        /// </summary>
        [SugarColumn(ColumnName = "order_data")]
        public string OrderData { get; set; }

        /// <summary>
        /// 本地单据id  AddConsumptionData函数返回的单据id
        /// </summary>
        [SugarColumn(ColumnName = "local_order_id")]
        public long LocalOrderId { get; set; }

        /// <summary>
        /// 消费ID
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 消费流水号
        /// </summary>
        [SugarColumn(ColumnName = "consumption_serial_number")]
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 云上推送该笔微厨订单的流水号  查单时 Identifier字段
        /// </summary>
        [SugarColumn(ColumnName = "wct_order_serial")]
        public string WctOrderSerial { get; set; }

        /// <summary>
        /// 微厨订单金额
        /// </summary>
        [SugarColumn(ColumnName = "order_amount")]
        public decimal OrderAmount { get; set; }

        /// <summary>
        /// 微厨订单会员姓名
        /// </summary>
        [SugarColumn(ColumnName = "member_name")]
        public string MemberName { get; set; }

        /// <summary>
        /// 微厨订单会员手机号
        /// </summary>
        [SugarColumn(ColumnName = "member_mobile")]
        public string MemberMobile { get; set; }

        /// <summary>
        /// 营业日期
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 微厨单酱 桌号
        /// </summary>
        [SugarColumn(ColumnName = "table_name")]
        public string TableName { get; set; }

        /// <summary>
        /// 订单性质 1堂食 2外带（目前统一为1）
        /// </summary>
        [SugarColumn(ColumnName = "order_property")]
        public int OrderProperty { get; set; }

        /// <summary>
        /// 微厨订单类型 1代付订单 2客户端自主下单
        /// </summary>
        [SugarColumn(ColumnName = "data_type")]
        public int DataType { get; set; }

        /// <summary>
        /// 当前状态 0未处理 1消费成功 2消费失败，10接单，11拒绝，12暂不处理
        /// </summary>
        [SugarColumn(ColumnName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// 手动接单或者异常的原因描述
        /// </summary>
        [SugarColumn(ColumnName = "err_msg")]
        public string ErrMsg { get; set; }

        /// <summary>
        /// 本地订单时间
        /// </summary>
        [SugarColumn(ColumnName = "order_time")]
        public DateTime OrderTime { get; set; }

        /// <summary>
        /// 是否新单，1 是，0否  由微厨接口返回的is_new_order字段决定
        /// </summary>
        [SugarColumn(ColumnName = "is_new_order")]
        public int IsNewOrder { get; set; }

        /// <summary>
        /// 不为0时需要界面kds接单，不然一段时间自动接单
        /// </summary>
        [SugarColumn(ColumnName = "handle_time")]
        public DateTime HandleTime { get; set; }

        /// <summary>
        /// 操作人员id
        /// </summary>
        [SugarColumn(ColumnName = "handle_staff_id")]
        public long HandleStaffId { get; set; }

        /// <summary>
        /// 操作人员姓名
        /// </summary>
        [SugarColumn(ColumnName = "handle_staff_name")]
        public string HandleStaffName { get; set; }

        /// <summary>
        /// 创建组织
        /// </summary>
        [SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 状态 0删除 1正常
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }
    ///<summary>
    /// 雪花ID配置表
    /// </summary>
    [SugarTable("snowflake_config")]
    public class SnowflakeConfigInfo : BaseModel
    {
        ///<summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "app_type")]
        public int AppType { get; set; }

        ///<summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "device_sn")]
        public string DeviceSn { get; set; }

        ///<summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "app_device_id")]
        public int AppDeviceId { get; set; }

    }
    ///<summary>
    /// 数据同步日志表
    /// </summary>
    [SugarTable("sync_data_log")]
    public class SyncDataLogInfo : BaseModel
    {
        /// <summary>
        /// id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 数据类型，来源DataDM.cs数据类型定义
        /// </summary>
        [SugarColumn(ColumnName = "data_type")]
        public int DataType { get; set; }

        /// <summary>
        /// 最后同步时间
        /// </summary>
        [SugarColumn(ColumnName = "last_sync_time")]
        public DateTime LastSyncTime { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }


        /// <summary>
        /// 状态 0删除 1正常
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }
    ///<summary>
    /// 系统配置表
    /// </summary>
    [SugarTable("system_config")]
    public class SystemConfigInfo : BaseModel
    {
        /// <summary>
        /// 配置键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "key")]
        public string Key { get; set; }

        /// <summary>
        /// 配置值
        /// </summary>
        [SugarColumn(ColumnName = "value")]
        public string Value { get; set; }

        /// <summary>
        /// 配置说明
        /// </summary>
        [SugarColumn(ColumnName = "remark")]
        public string Remark { get; set; }
    }
    ///<summary>
    /// 三方外卖订单事件表
    /// </summary>
    [SugarTable("tp_third_takeout_order_event")]
    public class TpThirdTakeoutOrderEventInfo : BaseModel
    {
        ///<summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// Rms三方订单ID
        /// </summary>
        [SugarColumn(ColumnName = "order_id")]
        public long OrderId { get; set; }

        /// <summary>
        /// 事件类型,1已接单2备货完成3配送中4配送完成5订单完成6订单取消7订单退款8.自动拒单（未及时接单）9.用户取消10.自动拒单(规格不匹配)
        /// </summary>
        [SugarColumn(ColumnName = "event_type")]
        public int EventType { get; set; }


        /// <summary>
        /// 创建组织
        /// </summary>
        [SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 状态 0删除 1正常
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// 时间戳，用于数据同步
        /// </summary>
        [SugarColumn(ColumnName = "time_stamp", IsOnlyIgnoreUpdate = true, IsOnlyIgnoreInsert = true)]
        public DateTime TimeStamp { get; set; }
    }
    ///<summary>
    ///美团外卖结算
    /// </summary>
    [SugarTable("tp_meituan_settlement")]
    public class TpMeituanSettlementInfo : BaseModel
    {
        ///<summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "orderId")]
        public long OrderId { get; set; }

        /// <summary>
        /// 佣金金额
        /// </summary>
        [SugarColumn(ColumnName = "commisionAmount")]
        public decimal CommisionAmount { get; set; }

        /// <summary>
        /// 菜品金额
        /// </summary>
        [SugarColumn(ColumnName = "foodAmount")]
        public decimal FoodAmount { get; set; }

        /// <summary>
        /// 线下支付金额
        /// </summary>
        [SugarColumn(ColumnName = "offlineOrderSkPayAmount")]
        public decimal OfflineOrderSkPayAmount { get; set; }

        /// <summary>
        /// 支付类型(1-线下支付,2-在线支付)
        /// </summary>
        [SugarColumn(ColumnName = "payType")]
        public int PayType { get; set; }

        /// <summary>
        /// 结算金额
        /// </summary>
        [SugarColumn(ColumnName = "settleAmount")]
        public decimal SettleAmount { get; set; }

        /// <summary>
        /// 包装费
        /// </summary>
        [SugarColumn(ColumnName = "shippingAmount")]
        public decimal ShippingAmount { get; set; }

        /// <summary>
        /// 配送方式
        /// </summary>
        [SugarColumn(ColumnName = "shippingType")]
        public string ShippingType { get; set; }

        /// <summary>
        /// 总优惠金额
        /// </summary>
        [SugarColumn(ColumnName = "totalActivityAmount")]
        public decimal TotalActivityAmount { get; set; }

        /// <summary>
        /// 用户支付金额
        /// </summary>
        [SugarColumn(ColumnName = "userPayAmount")]
        public decimal UserPayAmount { get; set; }


    }
    ///<summary>
    /// tp外卖绑定pos设备
    /// </summary>
    [SugarTable("tp_takeout_pos_binder")]
    public class TpTakeoutPosBinderInfo : BaseModel
    {
        ///<summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 设备点餐号
        /// </summary>
        [SugarColumn(ColumnName = "device_sn")]
        public string DeviceSn { get; set; }

        /// <summary>
        /// 外卖平台类型，1是美团，2是饿了么
        /// </summary>
        [SugarColumn(ColumnName = "takeout_type")]
        public int TakeoutType { get; set; }

        /// <summary>
        /// 是否被选中 配送点餐机下载菜单时触发的
        /// </summary>
        [SugarColumn(ColumnName = "is_selected")]
        public int IsSelected { get; set; }

        /// <summary>
        /// 最后访问时间
        /// </summary>
        [SugarColumn(ColumnName = "last_access_time")]
        public DateTime LastAccessTime { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }
    }
    ///<summary>
    /// 三方外卖订单表
    /// 1.需要开放ISV的接口（接单、取消、出餐）用到第三方订单ID。
    /// 2.三方的订单号后8位需要在退单退款界面展示。
    /// </summary>
    [SugarTable("tp_third_takeout_order")]
    public class TpThirdTakeoutOrderInfo : BaseModel
    {
        ///<summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 本地订单编号
        /// </summary>
        [SugarColumn(ColumnName = "pos_order_id")]
        public long PosOrderId { get; set; }

        /// <summary>
        /// 外卖平台
        /// </summary>
        [SugarColumn(ColumnName = "third_platform_type")]
        public int ThirdPlatformType { get; set; }

        /// <summary>
        /// 外卖平台的订单编号
        /// </summary>
        [SugarColumn(ColumnName = "third_order_id")]
        public string ThirdOrderId { get; set; }

        /// <summary>
        /// 美团平台的流水号
        /// </summary>
        [SugarColumn(ColumnName = "third_order_serial")]
        public string ThirdOrderSerial { get; set; }

        /// <summary>
        /// 消费ID，用于区分本地POS系统单据唯一ID等
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 消费流水号
        /// </summary>
        [SugarColumn(ColumnName = "consumption_serial_number")]
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 外卖平台的订单每天序号
        /// </summary>
        [SugarColumn(ColumnName = "third_day_seq")]
        public string ThirdDaySeq { get; set; }

        /// <summary>
        /// 配送方式，新增字段
        /// </summary>
        [SugarColumn(ColumnName = "delivery_type")]
        public int DeliveryType { get; set; }

        /// <summary>
        /// 是否预约单，0-非预约，1-预约
        /// </summary>
        [SugarColumn(ColumnName = "is_booking")]
        public int IsBooking { get; set; }

        /// <summary>
        /// 送达时间
        /// </summary>
        [SugarColumn(ColumnName = "expect_time")]
        public DateTime ExpectTime { get; set; }

        /// <summary>
        /// 收货人手机号
        /// </summary>
        [SugarColumn(ColumnName = "receiver_phone")]
        public string ReceiverPhone { get; set; }

        /// <summary>
        /// 收货人姓名
        /// </summary>
        [SugarColumn(ColumnName = "receiver_name")]
        public string ReceiverName { get; set; }

        /// <summary>
        /// 配送地址
        /// </summary>
        [SugarColumn(ColumnName = "delivery_address")]
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 订单状态的文字描述，0-待接单，10-已接单，20-配送中，30-已完成，40-已取消
        /// </summary>
        [SugarColumn(ColumnName = "order_status")]
        public int OrderStatus { get; set; }

        /// <summary>
        /// 1:已取消； 2:已退款; 3:已完成; 4:已确认; 5:已打印; 6:已配送;扩展为流程的枚举 11已接单已确认（即已确认）12商家确认做单13商家确认准备好了14备单完成 15 配送员已经接单 16 配送员取货送货送达17配送员送达 18配送员取消配送95订单退款 96订单已全部退款 97订单已部分退款 98用户已取消 99订单已取消
        /// </summary>
        [SugarColumn(ColumnName = "step_status")]
        public int StepStatus { get; set; }

        /// <summary>
        /// 订单验证状态
        /// </summary>
        [SugarColumn(ColumnName = "accept_status")]
        public int AcceptStatus { get; set; }

        /// <summary>
        /// 接单时间
        /// </summary>
        [SugarColumn(ColumnName = "accept_time")]
        public DateTime AcceptTime { get; set; }

        /// <summary>
        /// 0未让做 1已让做
        /// </summary>
        [SugarColumn(ColumnName = "cook_status")]
        public int CookStatus { get; set; }

        /// <summary>
        /// 0未出餐 1已出餐
        /// </summary>
        [SugarColumn(ColumnName = "meal_status")]
        public int MealStatus { get; set; }

        /// <summary>
        /// 0未配送 1已配送
        /// </summary>
        [SugarColumn(ColumnName = "delivery_status")]
        public int DeliveryStatus { get; set; }

        /// <summary>
        /// 配送时间
        /// </summary>
        [SugarColumn(ColumnName = "delivery_time")]
        public DateTime DeliveryTime { get; set; }

        /// <summary>
        /// 退款状态，0-未退款， 1-已退款， 2-部分退款
        /// </summary>
        [SugarColumn(ColumnName = "refund_status")]
        public int RefundStatus { get; set; }

        /// <summary>
        /// 退款时间
        /// </summary>
        [SugarColumn(ColumnName = "refund_time")]
        public DateTime RefundTime { get; set; }

        /// <summary>
        /// 订单完成时间
        /// </summary>
        [SugarColumn(ColumnName = "finish_time")]
        public DateTime FinishTime { get; set; }

        /// <summary>
        /// 订单原始总价（单位：元）
        /// </summary>
        [SugarColumn(ColumnName = "total_origin_amount")]
        public decimal TotalOriginAmount { get; set; }

        /// <summary>
        /// 订单优惠总额（单位：元）
        /// </summary>
        [SugarColumn(ColumnName = "total_promo_amount")]
        public decimal TotalPromoAmount { get; set; }

        /// <summary>
        /// 订单实际支付总价（单位：元），即给客户看的最终价格
        /// </summary>
        [SugarColumn(ColumnName = "total_actual_amount")]
        public decimal TotalActualAmount { get; set; }

        /// <summary>
        /// 平台活动商家优惠金额(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "platform_activity_promo_amount")]
        public decimal PlatformActivityPromoAmount { get; set; }

        /// <summary>
        /// 商家活动优惠金额(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "merchant_activity_promo_amount")]
        public decimal MerchantActivityPromoAmount { get; set; }

        /// <summary>
        /// 商家承担包装费红包优惠金额(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "merchant_packing_promo_amount")]
        public decimal MerchantPackingPromoAmount { get; set; }

        /// <summary>
        /// 商家配送费承担金额(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "merchant_delivery_promo_amount")]
        public decimal MerchantDeliveryPromoAmount { get; set; }

        /// <summary>
        /// 其他优惠金额(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "merchant_other_promo_amount")]
        public decimal MerchantOtherPromoAmount { get; set; }

        /// <summary>
        /// 商家收入金额(单位：元,线下支付的订单此金额为商户出资金额之和)
        /// </summary>
        [SugarColumn(ColumnName = "merchant_income_amount")]
        public decimal MerchantIncomeAmount { get; set; }

        /// <summary>
        /// 菜品金额(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "dish_amount")]
        public decimal DishAmount { get; set; }

        /// <summary>
        /// 包装费(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "packing_box_amount")]
        public decimal PackingBoxAmount { get; set; }

        /// <summary>
        /// 配送费(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "delivery_fee_amount")]
        public decimal DeliveryFeeAmount { get; set; }

        /// <summary>
        /// 商家打包费给商家收入产生的增减额,如商家新客优惠10%打包费,则给商家增加1*10%=0.1元
        /// </summary>
        [SugarColumn(ColumnName = "merchant_packing_income_amount")]
        public decimal MerchantPackingIncomeAmount { get; set; }

        /// <summary>
        /// 商家配送费给商家收入产生的增减额，如商家新客优惠10%运费,则给商家增加2*10%=0.2元
        /// </summary>
        [SugarColumn(ColumnName = "merchant_delivery_income_amount")]
        public decimal MerchantDeliveryIncomeAmount { get; set; }

        /// <summary>
        /// 平台佣金(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "platform_commission_amount")]
        public decimal PlatformCommissionAmount { get; set; }

        /// <summary>
        /// 部分退款金额(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "part_refund_amount")]
        public decimal PartRefundAmount { get; set; }

        /// <summary>
        /// 订单实收款项(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "turnover_amount")]
        public decimal TurnoverAmount { get; set; }

        /// <summary>
        /// 订单预期收入(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "order_expect_income_amount")]
        public decimal OrderExpectIncomeAmount { get; set; }

        /// <summary>
        /// 商户出资总金额(单位：元)
        /// </summary>
        [SugarColumn(ColumnName = "merchant_expenditure_amount")]
        public decimal MerchantExpenditureAmount { get; set; }

        /// <summary>
        /// 订单信息json字符串，包含基本信息
        /// </summary>
        [SugarColumn(ColumnName = "order_info_json")]
        public string OrderInfoJson { get; set; }

        /// <summary>
        /// 原订单解密后明文数据，所有明细存储支持批量查询
        /// </summary>
        [SugarColumn(ColumnName = "original_order_data")]
        public string OriginalOrderData { get; set; }

        /// <summary>
        /// 创建组织
        /// </summary>
        [SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 状态 0删除 1正常
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }
    ///<summary>
    /// 虚拟表，只用于传输
    /// </summary>
    [SugarTable("translock")]
    public class TranslockInfo : BaseModel
    {
        /// <summary>
        /// ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public int Id { get; set; }
        /// <summary>
        /// The column name comes from the attribute, not from the property name.
        /// </summary>
        [SugarColumn(ColumnName = "status")]
        public int Status { get; set; }
        /// <summary>
        /// The column is named "desc", and the property maps to it only through this attribute.
        /// </summary>
        [SugarColumn(ColumnName = "desc")]
        public string Desc { get; set; }
    }
}
