/*
 * Defines the vendor-neutral data shapes for ZhiPan readers and the factory that chooses a reader
 * class by menu type. The shapes are tag info, an operation result, and connection, tag-read and
 * write data. Every string property starts as an empty string rather than null. The factory
 * returns null for a null setting, builds a Liangke or Zhisong reader from its own new settings
 * object, and throws NotSupportedException for every other type.
 */
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using System;

namespace DALLALIN.RMS.POS.Cores.ZhiPan
{
    /// <summary>
    /// 智盘设备数据模型（各厂商统一结构，屏蔽协议差异）
    /// 厂商各自协议解析后填充到这里，业务层只读这个模型
    /// </summary>
    public class ZhiPanTagInfo
    {
        // =========================================================
        // 公共字段（各厂商均有）
        // =========================================================

        /// <summary>标签 UID（16进制字符串）</summary>
        public string Uid { get; set; } = string.Empty;

        /// <summary>DSFID</summary>
        public string Dsfid { get; set; } = string.Empty;

        /// <summary>AFI</summary>
        public string Afi { get; set; } = string.Empty;

        /// <summary>厂商代码（如 NXP、ST、TI、TJ）</summary>
        public string Manufacturer { get; set; } = string.Empty;

        /// <summary>天线ID（多天线设备区分同一标签在不同天线的读数）</summary>
        public string AntennaId { get; set; } = string.Empty;

        /// <summary>内存数（4byte 数字，如 "3001"）</summary>
        public string MemN { get; set; } = string.Empty;

        /// <summary>内存位数（4byte 数字，如 "0005"）</summary>
        public string MemSize { get; set; } = string.Empty;

        /// <summary>标签型号（如 SL2S2102、NFC_TYPE2）</summary>
        public string IcRef { get; set; } = string.Empty;
    }

    /// <summary>
    /// 操作结果通用封装
    /// </summary>
    public class ZhiPanResult
    {
        public bool Success { get; set; }
        public string Data { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Ok leaves Message empty and Fail leaves Data empty, so Success is the field to test.
        /// </summary>
        public static ZhiPanResult Ok(string data = "") => new() { Success = true, Data = data };
        public static ZhiPanResult Fail(string message) => new() { Success = false, Message = message };
    }

    /// <summary>
    /// 连接事件参数
    /// </summary>
    public class ZhiPanConnectionEventArgs : EventArgs
    {
        public bool Success { get; set; }
        public string Message { get; set; } = string.Empty;
    }

    /// <summary>
    /// 标签读取事件参数（WaitEpcReadOneAsync 使用）
    /// </summary>
    public class ZhiPanTagReadEventArgs : EventArgs
    {
        public string Uid { get; set; } = string.Empty;
        public string BlockData { get; set; } = string.Empty;
    }

    /// <summary>
    /// 标签写入结果（WaitEpcWriteOneAsync 使用）
    /// </summary>
    public class ZhiPanWriteResult
    {
        public bool Success { get; set; }
        public string Uid { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
    }

    /// <summary>
    /// 智盘读取器工厂：根据设备类型创建对应子类
    /// 各厂商在此注册，新增厂商时只需在这里加一行 case
    /// </summary>
    public static class ZhiPanReaderFactory
    {
        /// <summary>
        /// 按智盘型号（zhiPanType）+ 智盘连接配置创建对应家 Reader；setting 为空返回 null。
        /// 不支持型号（灵瑞/容易捷暂未接入）抛 NotSupportedException，由上层提示。
        /// </summary>
        public static AbstractZhiPanReader Create(IntelligentMenuType zhiPanType, IntelligentSettingVModel setting)
        {
            // A null setting gives null rather than an exception; CreateCurrentReader avoids this
            // by filling in a default first.
            if (setting == null)
            {
                return null;
            }

            // Liangke ignores setting entirely and always gets connection model 0 and baud
            // "19200". Zhisong keeps OCMSerial and PortFrameStructureSerial from setting and uses
            // "38400" when its baud text is blank or whitespace: "" gives "38400", while "9600"
            // stays "9600". Lingrui, YCD and any other value, such as None, throw
            // NotSupportedException, which the caller must handle. Each reader gets a new settings
            // object, so the passed setting is never modified.
            AbstractZhiPanReader reader = zhiPanType switch
            {
                // 亮科：固定连接方式 0、波特率 19200，不取门店连接配置。
                IntelligentMenuType.Liangke => new LKZhiPan(new IntelligentSettingVModel
                {
                    IntelligentConnectionModel = 0,
                    OCMSerial = string.Empty,
                    PortBaudRateSerial = "19200",
                    PortFrameStructureSerial = string.Empty
                }),

                // 智松资产(容易捷)：固定连接方式 0；波特率为空则默认 38400
                IntelligentMenuType.Zhisong => new YCDZhiPan(new IntelligentSettingVModel
                {
                    IntelligentConnectionModel = 0,
                    OCMSerial = setting.OCMSerial,
                    PortBaudRateSerial = string.IsNullOrWhiteSpace(setting.PortBaudRateSerial)
                        ? "38400"
                        : setting.PortBaudRateSerial,
                    PortFrameStructureSerial = setting.PortFrameStructureSerial
                }),

                // 灵瑞、容易捷 暂未接入抽象层
                IntelligentMenuType.Lingrui or IntelligentMenuType.YCD => throw new NotSupportedException(
                    $"智盘型号 {zhiPanType}（灵瑞/容易捷）暂未接入抽象层"),

                _ => throw new NotSupportedException($"未支持的智盘型号：{zhiPanType}") // None 等
            };

            return reader;
        }
    }
}
