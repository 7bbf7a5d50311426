/*
 * Registers a barcode scanner by having the user scan a barcode shown on screen. On init, the
 * dialog subscribes to "SCAN_INPUT_RECEIVE" messages, sets LocalData.ForceReadScanNoFocus and
 * renders checkBarCode as a base64 image. Each scan is validated, and a valid one closes the
 * dialog with the device's source, PID and VID. DisposeAsync must undo both the subscription and
 * the flag.
 */
#pragma warning disable CS0109
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.POS.Cores.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using BootstrapBlazor.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Terminal;

public partial class RegisterScanDeviceDialog : BaseDialog<RegisterScanDeviceDialogResult>
{
    protected override async Task OnInitializedAsync()
    {
        // The subscription is keyed by Id so that RemoveListener in DisposeAsync can detach
        // exactly this handler.
        MsgEvent.Receive("SCAN_INPUT_RECEIVE", RegisterScanDevice, Id);
        LocalData.ForceReadScanNoFocus = true;
        await base.OnInitializedAsync();
        await Invoke(() =>
        {
            // Renders the check code both as barcode and caption at 300 by 120. The stream bytes
            // become the base64 image string.
            MemoryStream stream = LocalBusiness.GenerateBarcodeWithText(checkBarCode, checkBarCode, 300, 120);
            barcodeBase64 = Convert.ToBase64String(stream.ToArray());
            return Task.CompletedTask;
        });
    }
    private string barcodeBase64 = string.Empty;

    private readonly string checkBarCode = "1234567890";
    private async Task RegisterScanDevice(object? sender, MsgEventArgs e)
    {
        BarcodeReadVModel? device = e.Data as BarcodeReadVModel;
        // A missing payload or any other code is rejected. The comparison is ordinal and
        // case-sensitive.
        if (device == null || !device.BarCode.Equals(checkBarCode))
        {
            await AlertDialog.ShowErrorMessage("扫码错误，请扫屏幕上的一维码");
            return;
        }
        if (string.Equals(device.DeviceName, "dallalin_scan_box"))
        {
            await AlertDialog.ShowErrorMessage("星云扫码盒子非键盘模式不需要注册");
            return;
        }
        // A device is rejected only when both ids are zero or less. PID 0 with VID 1234 still
        // passes.
        if (device.DevicePId <= 0 && device.DeviceVId <= 0)
        {
            await AlertDialog.ShowErrorMessage("无法识别的设备");
            return;
        }
        await Close(new RegisterScanDeviceDialogResult
        {
            Name = device.Source,
            PID = device.DevicePId.ToStr(),
            VID = device.DeviceVId.ToStr()
        });
    }

    /// <summary>
    /// Resets the focus flag, so other screens return to normal scan handling.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        MsgEvent.RemoveListener("SCAN_INPUT_RECEIVE", RegisterScanDevice, Id);
        LocalData.ForceReadScanNoFocus = false;
        await base.DisposeAsync();
    }

}

/// <summary>
/// The setters are internal, so only this assembly can fill a result.
/// </summary>
public class RegisterScanDeviceDialogResult
{
    public string Name { get; internal set; } = null!;

    public string PID { get; internal set; } = null!;

    public string VID { get; internal set; } = null!;

}
