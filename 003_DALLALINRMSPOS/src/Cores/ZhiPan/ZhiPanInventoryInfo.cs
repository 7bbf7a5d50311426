/*
 * Internal record of one ZhiPan inventory read: when it happened and which antenna reported it.
 * Its setters are internal to the assembly.
 */
using DALLALIN.RMS.POS.Cores.CustDisplay;
using DALLALIN.RMS.POS.Cores.Models;
using System;

namespace DALLALIN.RMS.POS.Cores.ZhiPan
{
    internal class ZhiPanInventoryInfo
    {
        /// <summary>
        /// 亮科智盘盘点时间
        /// </summary>
        public DateTime InventoryTime { get; internal set; }

        /// <summary>
        /// 亮科智盘天线ID
        /// </summary>
        public string AntennaId { get; internal set; }
    }
}
