/*
 * Decides from the local device config whether ZhiPan reading is on and, if so, builds the
 * matching reader through ZhiPanReaderFactory. InventoryAllAsync runs one connect, inventory and
 * disconnect cycle on such a reader and discards the result.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Cores.ZhiPan
{
    /// <summary>
    /// 智盘业务入口。
    /// 依据当前门店配置 IntelligentMenuType 决定实例化哪一家智盘 Reader。
    /// </summary>
    public static class ZhiPanHelper
    {
        /// <summary>
        /// 当前门店是否启用智盘读取（IsShowIntelligentMenuMode）。
        /// </summary>
        public static bool IsZhiPanEnabled
            => DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).IsShowIntelligentMenuMode;
        
        /// <summary>按当前门店配置创建对应家智盘 Reader；未启用返回 null。</summary>
        public static AbstractZhiPanReader CreateCurrentReader()
        {
            if (!IsZhiPanEnabled)
            {
                return null;
            }
            var config = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            // Filling a null IntelligentSetting keeps the factory from returning null for an
            // enabled device. An unsupported menu type still throws NotSupportedException out of
            // this method.
            config.IntelligentSetting ??= new IntelligentSettingVModel();
            return ZhiPanReaderFactory.Create(config.IntelligentMenuType, config.IntelligentSetting);
        }

        /// <summary>
        /// 全量盘点：连接 → 盘点 → 断开。连接失败直接返回。
        /// </summary>
        private static async Task InventoryAllAsync()
        {
            var reader = CreateCurrentReader();
            // Disconnect is reached only after a successful connect. A null reader or a failed
            // connect returns here without it.
            if (reader == null || !await reader.ConnectAsync())
            {
                return;
            }
            // 盘点结果丢弃，只关心成败
            await reader.InventoryAsync();
            reader.Disconnect();
        }
    }
}
