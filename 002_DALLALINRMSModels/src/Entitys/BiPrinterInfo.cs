using SqlSugar;
namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 打印机
///</summary>
[SugarTable("bi_printer")]
public class BiPrinterInfo : Model
{
    /// <summary>
    /// PrinterId
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "printer_id")]
    public long PrinterId { get; set; }
    /// <summary>
    /// 网络节点OrgId
    ///</summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }
    /// <summary>
    /// 打印机名称
    ///</summary>
    [SugarColumn(ColumnName = "printer_name")]
    public string PrinterName { get; set; }
    /// <summary>
    /// 连接类型
    ///</summary>
    [SugarColumn(ColumnName = "connect_type")]
    public int ConnectType { get; set; }
    /// <summary>
    /// 打印机绑定终端设备Id
    ///</summary>
    [SugarColumn(ColumnName = "terminal_id")]
    public long TerminalId { get; set; }
    /// <summary>
    /// 打印机绑定终端设备Id
    ///</summary>
    [SugarColumn(ColumnName = "device_id")]
    public string DeviceId { get; set; }
    /// <summary>
    /// 打印机类别
    ///</summary>
    [SugarColumn(ColumnName = "printer_type")]
    public int PrinterType { get; set; }
    /// <summary>
    /// 打印模型
    ///</summary>
    [SugarColumn(ColumnName = "print_mode")]
    public int PrintMode { get; set; }
    /// <summary>
    /// 打印机品牌及型号
    ///</summary>
    [SugarColumn(ColumnName = "printer_brand")]
    public int PrinterBrand { get; set; }
    /// <summary>
    /// 打印纸规格
    ///</summary>
    [SugarColumn(ColumnName = "paper_type")]
    public int PaperType { get; set; }
    /// <summary>
    /// 打单偏移量X坐标
    ///</summary>
    [SugarColumn(ColumnName = "offset_x")]
    public int OffsetX { get; set; }
    /// <summary>
    /// 打单偏移量Y坐标
    ///</summary>
    [SugarColumn(ColumnName = "offset_y")]
    public int OffsetY { get; set; }
    /// <summary>
    /// 反向出纸
    ///</summary>
    [SugarColumn(ColumnName = "is_reverse_print")]
    public int IsReversePrint { get; set; }
    /// <summary>
    /// 备用打印机
    ///</summary>
    [SugarColumn(ColumnName = "standby_printer_id")]
    public long StandbyPrinterId { get; set; }
    /// <summary>
    /// 蜂鸣次数
    ///</summary>
    [SugarColumn(ColumnName = "beep_count")]
    public int BeepCount { get; set; }
    /// <summary>
    /// 是否开启钱箱
    ///</summary>
    [SugarColumn(ColumnName = "is_open_cash_box")]
    public int IsOpenCashBox { get; set; }
    /// <summary>
    /// 是否启用
    ///</summary>
    [SugarColumn(ColumnName = "is_enable")]
    public int IsEnable { get; set; }
    /// <summary>
    /// 检测开关
    ///</summary>
    [SugarColumn(ColumnName = "is_detection")]
    public int IsDetection { get; set; }
    /// <summary>
    /// 状态
    ///</summary>
    [SugarColumn(ColumnName = "printer_status")]
    public int PrinterStatus { get; set; }
    /// <summary>
    /// 打印机IP
    ///</summary>
    [SugarColumn(ColumnName = "net_printer_ip")]
    public string NetPrinterIp { get; set; }
    /// <summary>
    /// 联系打印端口
    ///</summary>
    [SugarColumn(ColumnName = "net_msg_port")]
    public int NetMsgPort { get; set; }
    /// <summary>
    /// 连接测试端口
    ///</summary>
    [SugarColumn(ColumnName = "net_test_port")]
    public int NetTestPort { get; set; }
    /// <summary>
    /// 底部空白行数
    ///</summary>
    [SugarColumn(ColumnName = "bottom_blank_count")]
    public int BottomBlankCount { get; set; }
    /// <summary>
    /// 重试次数
    ///</summary>
    [SugarColumn(ColumnName = "retry_count")]
    public int RetryCount { get; set; }
    /// <summary>
    /// 创建机构OrgId
    ///</summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }
    /// <summary>
    /// 创建人员EmployeeId
    ///</summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    /// <summary>
    /// 创建时间
    ///</summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 修改人员EmployeeId
    ///</summary>
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }
    /// <summary>
    /// 修改时间
    ///</summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }
    /// <summary>
    /// 状态码
    ///</summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

    /// <summary>
    /// 出单记录的打印时间（按订单查询菜品出单记录时填写）
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public DateTime PrintTime { get; set; }

    /// <summary>
    /// 出单记录的打印失败信息（打印成功时为空）
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public string PrintErrorMsg { get; set; }

    /// <summary>
    /// 出单记录的打印时间
    /// </summary>
    public DateTime GetPrintTime() => PrintTime;

    /// <summary>
    /// 出单记录的打印失败信息
    /// </summary>
    public string GetErrorMessage() => PrintErrorMsg;
}
