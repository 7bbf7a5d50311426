using DALLALIN.RMS.Models.Enums.CrossDish;

namespace DALLALIN.RMS.Models.ViewModels.KDS
{
    /// <summary>
    /// KDS配置文件中global字段
    /// </summary>
    public class KdsGlobalConfigVModel
    {
        /// <summary>
        /// 跨档流程类型
        /// <para>默认为0一步跨档</para>
        /// </summary>
        public CrossDishFlowType CrossDishFlowType { get; set; }
        /// <summary>
        /// 加急时间一
        /// </summary>
        public int OverTime1 { get; set; } = 10;
        /// <summary>
        /// 加急时间二
        /// </summary>
        public int OverTime2 { get; set; } = 15;
        /// <summary>
        /// 加急时间三
        /// </summary>
        public int OverTime3 { get; set; } = 20;
        /// <summary>
        /// 启用时间一
        /// </summary>
        public bool EnableWarn1 { get; set; } = true;
        /// <summary>
        /// 启用时间二
        /// </summary>
        public bool EnableWarn2 { get; set; } = true;
        /// <summary>
        /// 启用时间三
        /// </summary>
        public bool EnableWarn3 { get; set; } = true;
        /// <summary>
        /// 是否启用菜品身份证绑定
        /// <para><see cref="PosConstants.KdsGlobalConfigConstants.KEY_ENABLE_DISH_IDCARD"/></para>
        /// </summary>
        public bool EnableDishIDCard { get; set; }
        /// <summary>
        /// 是否启用配菜提成
        /// </summary>
        public bool EnablePrepareCommission { get; set; }
        /// <summary>
        /// 是否启用制作提成
        /// </summary>
        public bool EnableMakeCommission { get; set; }
        /// <summary>
        /// 是否启用传菜提成
        /// </summary>
        public bool EnablePassDishCommission { get; set; }
        /// <summary>
        /// 是否启用活鲜模式
        /// <para>
        /// 启用后会有以下变化：
        /// <para>1.传菜时出去的菜都是被拴绑的新菜（制作员制作出的菜，配菜员不参与出菜）</para>
        /// <para>2.提成统一按照传菜提成进行</para>
        /// <para>3.菜品权重按照制作区域权重进行计算</para>
        /// </para>
        /// </summary>
        public bool EnableSeafoodMode { get; set; }
        /// <summary>
        /// 是否启用制作细分模式
        /// <para>启用后制作厨师只负责处理新菜。克隆菜不需要制作，直接由配菜厨师自动完成（分配，和传播）。</para>
        /// </summary>
        public bool EnableMakeAllocationMode { get; set; }
        /// <summary>
        /// 开启自动配菜
        /// <para>开启配菜之后加菜将不需要配菜进行分配直接生成待制作菜品</para>
        /// </summary>
        public bool EnableAutoPrepare { get; set; }
        /// <summary>
        /// 开启自动传菜
        /// <para>开启自动传菜后，制作广播简菜时，将直接传播，而不是克隆传菜</para>
        /// </summary>
        public bool EnableAutoPassDish { get; set; }
        /// <summary>
        /// 开启自动制作
        /// <para>自动制作后全部是克隆菜不可修改，配菜将自动配菜传播，传直接就是传完成菜</para>
        /// <para>开启自动制作，活鲜模式=启用（传播工站生成新菜）=关闭（源工站生成新菜），分站可用传=true</para>
        /// </summary>
        public bool EnableAutoMake { get; set; }
        /// <summary>
        /// 海鲜手推模式下配菜员和制作员的绑定开关
        /// <para>原本的设计关闭了配菜员工作台对制作的重做等影响制作，手推模式下制作菜反应速度比较差，需要配菜员参与打印部分操作，因此产生。</para>
        /// <para>只有在海鲜手推下生效。</para>
        /// </summary>
        public bool EnableSeafoodHandLink { get; set; }
    }
}
