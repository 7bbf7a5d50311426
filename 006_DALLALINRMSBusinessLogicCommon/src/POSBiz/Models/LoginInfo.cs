namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// 登录用户信息（当前操作员、会话与权限）
/// </summary>
public class LoginInfo
{
    /// <summary>
    /// 员工Id
    /// </summary>
    public long StaffId { get; set; }

    /// <summary>
    /// 显示名称
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// 登录账号
    /// </summary>
    public string LoginName { get; set; }

    /// <summary>
    /// 用户名
    /// </summary>
    public string UserName { get; set; }

    /// <summary>
    /// 姓名
    /// </summary>
    public string FullName { get; set; }

    /// <summary>
    /// 密码
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// 用户密码
    /// </summary>
    public string UserPWD { get; set; }

    /// <summary>
    /// 电话
    /// </summary>
    public string Phone { get; set; }

    /// <summary>
    /// 手机号
    /// </summary>
    public string Mobile { get; set; }

    /// <summary>
    /// 手机号码
    /// </summary>
    public string MobilePhoneNum { get; set; }

    /// <summary>
    /// 工号
    /// </summary>
    public string WorkCode { get; set; }

    /// <summary>
    /// 用户Id
    /// </summary>
    public long UID { get; set; }

    /// <summary>
    /// 商户Id
    /// </summary>
    public long KID { get; set; }

    /// <summary>
    /// 操作员Id
    /// </summary>
    public long OprID { get; set; }

    /// <summary>
    /// 门店Id
    /// </summary>
    public long ShopId { get; set; }

    /// <summary>
    /// 用户类型
    /// </summary>
    public int UserType { get; set; }

    /// <summary>
    /// 登录方式
    /// </summary>
    public int LoginType { get; set; }

    /// <summary>
    /// 登录时间
    /// </summary>
    public DateTime LoginTime { get; set; }

    /// <summary>
    /// 令牌
    /// </summary>
    public string Token { get; set; }

    /// <summary>
    /// 会话Id
    /// </summary>
    public string SessionID { get; set; }

    /// <summary>
    /// 登录会话Id
    /// </summary>
    public string LoginUserSessionId { get; set; }

    /// <summary>
    /// 登录结果错误码
    /// </summary>
    public int ErrCode { get; set; }

    /// <summary>
    /// 登录结果信息
    /// </summary>
    public string Msg { get; set; }

    /// <summary>
    /// 是否超级管理员（拥有全部权限）
    /// </summary>
    public bool IsSupperAdmin { get; set; }

    /// <summary>
    /// 拥有的操作权限
    /// </summary>
    public List<int> Operations { get; set; } = new List<int>();

    /// <summary>
    /// 可点菜范围配置
    /// </summary>
    public List<LoginOrderDishConfig> OrderDishConfigs { get; set; } = new List<LoginOrderDishConfig>();

    /// <summary>
    /// 是否需确认传菜
    /// </summary>
    public bool IsRouteOrderConfirm { get; set; }

    /// <summary>
    /// 是否可作废订单
    /// </summary>
    public bool IsVoidOrder { get; set; }

    /// <summary>
    /// 是否开启洗碗
    /// </summary>
    public bool IsOpenWash { get; set; }

    /// <summary>
    /// 是否可手工下单
    /// </summary>
    public bool IsManualOrder { get; set; }

    /// <summary>
    /// 是否可聊天下单
    /// </summary>
    public bool IsChatOrder { get; set; }

    /// <summary>
    /// 是否可多开
    /// </summary>
    public bool IsOpenMultiple { get; set; }

    /// <summary>
    /// 是否可登录PC
    /// </summary>
    public bool IsOpenPc { get; set; }

    /// <summary>
    /// 是否开启正餐
    /// </summary>
    public bool IsOpenRestaurant { get; set; }

    /// <summary>
    /// 是否可用团购
    /// </summary>
    public bool IsGroupon { get; set; }
}
