/*
 * Drives the IC card readers listed in this device's local config, which is looked up through
 * DataCache by the device serial number on every call. Each operation walks the configured readers
 * in order, asks CardDeviceFactory for a device API for any reader whose ReaderType is not blank,
 * and returns the first usable result; an empty string means no reader produced one. The shop's
 * MerchantCode binds cards to the merchant: reading checks and strips it as a 10-character prefix,
 * while writing and resetting hand it to the device. No state is kept between calls.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.CardOperateApi;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// IC卡设备操作助手类
/// </summary>
public static class ICCardDeviceHelper
{
    /// <summary>
    /// 当前设备是否使用了卡机
    /// </summary>
    public static bool UsedEntryCardReaderDevice
    {
        // True only if at least one configured machine is of Internal type with both ReaderName
        // and ReaderType filled in; an empty machine list gives false.
        get { return DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).ReadCardMachineList.Any(c => c.ReadCardType == RMS.Models.Enums.ReadCardType.Internal && !StringExtend.IsNullOrWhiteSpace(c.ReaderName) && !StringExtend.IsNullOrWhiteSpace(c.ReaderType)); }
    }

    /// <summary>
    /// 读卡器
    /// </summary>
    /// <returns></returns>
    public static string Reader(out string errMsg)
    {
        // Reader does not filter on ReadCardType, so every machine with a ReaderType is tried, and
        // errMsg keeps the message from the last reader that failed.
        errMsg = string.Empty;
        List<RMS.Models.ViewModels.Configs.ReadCardMachine> readCardMachines = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).ReadCardMachineList;
        foreach (RMS.Models.ViewModels.Configs.ReadCardMachine item in readCardMachines)
        {
            if (!item.ReaderType.IsNullOrWhiteSpace())
            {
                AbstractCardDeviceApi cardDeviceApi = CardDeviceFactory.GetCardDeviceApi(item.ReaderType, "USB", 9600);
                if (cardDeviceApi != null)
                {
                    bool isDisConnect = false;
                    // A blank card stops the whole search at once, so the method returns an empty
                    // string with this message.
                    var isEmpty = cardDeviceApi.IsEmptyCard(ref isDisConnect);
                    if (isEmpty.Item1)
                    {
                        errMsg = "当前卡为空白卡，需先发卡或制卡";
                        break;
                    }
                    var readCardNoResult = cardDeviceApi.ReadCardNo(ref isDisConnect);
                    if (readCardNoResult.Item1 && !readCardNoResult.Item2.IsNullOrWhiteSpace())
                    {
                        // The card number must be longer than the 10-character merchant prefix;
                        // for example, with MerchantCode "ABCDEFGHIJ", the card "ABCDEFGHIJ12345"
                        // yields "12345".
                        if (readCardNoResult.Item2.Length <= 10)
                        {
                            errMsg = "无效卡号";
                        }
                        else if (readCardNoResult.Item2.Substring(0, 10) != ShopConfig.Instance.MerchantCode)
                        {
                            errMsg = "无效卡号";
                        }
                        else
                        {
                            return readCardNoResult.Item2.Substring(10);
                        }
                    }
                    else
                    {
                        // On a failed read, Item2 is passed on as the error text.
                        errMsg = readCardNoResult.Item2;
                    }
                    // If the device is still connected, the loop moves on to the next configured
                    // reader.
                    if (isDisConnect)
                    {
                        //断开则退出
                        break;
                    }
                }
            }
        }
        // An empty result means failure; errMsg stays empty if no reader had a ReaderType or the
        // factory returned null for each.
        return string.Empty;
    }

    /// <summary>
    /// 写卡
    /// </summary>
    /// <param name="cardNo"></param>
    /// <returns></returns>
    public static string Writer(string cardNo)
    {
        List<RMS.Models.ViewModels.Configs.ReadCardMachine> readCardMachines = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).ReadCardMachineList;
        foreach (RMS.Models.ViewModels.Configs.ReadCardMachine item in readCardMachines)
        {
            if (!item.ReaderType.IsNullOrWhiteSpace())
            {
                AbstractCardDeviceApi cardDeviceApi = CardDeviceFactory.GetCardDeviceApi(item.ReaderType, "USB", 9600);
                if (cardDeviceApi != null)
                {
                    (bool success, string result) = cardDeviceApi.WriteCard(cardNo, ShopConfig.Instance.MerchantCode);
                    // A reader counts as successful only if it reports success and also returns a
                    // non-blank result; otherwise the next reader is tried.
                    if (success && !result.IsNullOrWhiteSpace())
                    {
                        return result;
                    }
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// 重置为空白卡
    /// </summary>
    /// <returns></returns>
    public static string ResetToEmptyCard()
    {
        List<RMS.Models.ViewModels.Configs.ReadCardMachine> readCardMachines = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).ReadCardMachineList;
        foreach (RMS.Models.ViewModels.Configs.ReadCardMachine item in readCardMachines)
        {
            if (!item.ReaderType.IsNullOrWhiteSpace())
            {
                AbstractCardDeviceApi cardDeviceApi = CardDeviceFactory.GetCardDeviceApi(item.ReaderType, "USB", 9600);
                if (cardDeviceApi != null)
                {
                    (bool success, string result) = cardDeviceApi.ResetToEmptyCard(ShopConfig.Instance.MerchantCode);
                    if (success && !result.IsNullOrWhiteSpace())
                    {
                        return result;
                    }
                }
            }
        }
        return string.Empty;
    }
}
