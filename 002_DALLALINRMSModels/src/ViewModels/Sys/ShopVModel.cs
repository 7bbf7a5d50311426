namespace DALLALIN.RMS.Models.ViewModels.Sys
{

    /// <summary>
    /// Shop settings loaded at login.
    /// </summary>
    [Serializable]
    public class ShopVModel
    {
        public string Code { get; set; } = null!;

        /// <summary>
        /// Non-nullable by declaration but initialised with null!, so it must be set before it is
        /// read.
        /// </summary>
        public string Key { get; set; } = null!;
        public long OrgId { get; set; }

        /// <summary>
        /// 门店品牌
        /// </summary>
        public long BrandId { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; } = null!;

        /// <summary>
        /// 是否开启使用OEM
        /// </summary>
        public bool EnableOem { get; set; }

        /// <summary>
        /// 是否启用IMS
        /// </summary>
        public bool EnableIMS { get; set; }
        /// <summary>
        /// 是否开启美团外卖
        /// </summary>
        public bool OpenMtTakeout { get; set; }

        /// <summary>
        /// 是否提示即将过期
        /// </summary>
        public string TryExpiredMsg { get; set; } = null!;

        /// <summary>
        /// 是否开启饿了么外卖
        /// </summary>
        public bool OpenELETakeout { get; set; }

        /// <summary>
        /// 是否开启抖音外卖
        /// </summary>
        public bool OpenDyTakeout { get; set; }

        /// <summary>
        /// 是否开启京东外卖
        /// </summary>
        public bool OpenJdTakeout { get; set; }

        /// <summary>
        /// 是否开启电子发票
        /// </summary>
        public bool EInvoice { get; set; }

        /// <summary>
        /// 是否开启厨房商品接收服务
        /// </summary>
        public bool EnableKds { get; set; }

        /// <summary>
        /// 扫码转账码
        /// </summary>
        public string Tranmc { get; set; } = null!;
        /// <summary>
        /// True外卖手工接单
        /// </summary>
        public bool UTTM { get; set; }
        /// <summary>
        /// True开启堂食开桌预约
        /// </summary>
        public bool IsWMBook { get; set; }
        /// <summary>
        /// True开启收客显示
        /// </summary>
        public bool IsGuestShow { get; set; }
        /// <summary>
        /// True开放外内显示(此条为前端对内部人员的权限微调，如果为False:不会有全局变量"IsGuestShow:True开启收客显示"关闭后任何人不会显示外卖内的任何信息)
        /// </summary>
        public bool IsInternalOpenGuestShow { get; set; }

        /// <summary>
        /// 是否为使用第三方支付门店
        /// </summary>
        public bool IsIgnorePayPlugin { get; set; }

        /// <summary>
        /// 是否开启百度精点提示语音
        /// </summary>
        public bool EnableBaiduDaintinessVoice { get; set; }

        /// <summary>
        /// 是否开启美团团购券验证
        /// </summary>
        public bool IsOpenMTGroupTicket { get; set; }

        /// <summary>
        /// 是否开启抖音团购券验证
        /// </summary>
        public bool IsOpenDYGroupTicket { get; set; }

        /// <summary>
        /// Logo
        /// </summary>
        public string? OEM_LOGO { get; set; }
        /// <summary>
        /// 品牌联系方式
        /// </summary>
        public string? OEM_CONTACT { get; set; }
        /// <summary>
        /// 登录背景图片
        /// </summary>
        public string? OEM_LOGINBG { get; set; }
        /// <summary>
        /// 锁屏背景图片
        /// </summary>
        public string? OEM_LOCKERBG { get; set; }
        /// <summary>
        /// 启动界面背景图片
        /// </summary>
        public string? OEM_STARTBG { get; set; }
        /// <summary>
        /// 版本类型
        /// </summary>
        public int EMenuVerType { get; set; }

        /// <summary>
        /// 广告语
        /// </summary>
        public string? AdMessage { get; set; }

        /// <summary>
        /// 全局变量 
        /// </summary>
        public string? GlobalConfig { get; set; }



        /// <summary>
        /// 是否开启预约订桌
        /// </summary>
        public bool IsOpenReservation { get; set; }


    }
}
