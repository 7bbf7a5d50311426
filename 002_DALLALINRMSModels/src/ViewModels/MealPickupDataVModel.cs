using System;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models
{
    /// <summary>
    /// 取餐屏数据：当前营业日未取餐的取餐号，分为制作中（未叫号）与请取餐（已叫号）
    /// </summary>
    public class MealPickupDataVModel
    {
        /// <summary>
        /// 制作中的取餐号（按下单时间先后）
        /// </summary>
        public List<string> MakingNumbers { get; set; } = new List<string>();

        /// <summary>
        /// 请取餐的取餐号（最近叫号的在前）
        /// </summary>
        public List<string> WaitTakeNumbers { get; set; } = new List<string>();

        /// <summary>
        /// 数据时间
        /// </summary>
        public DateTime DataTime { get; set; }
    }
}
