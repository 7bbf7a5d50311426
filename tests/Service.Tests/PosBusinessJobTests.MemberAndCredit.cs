using System.Text.RegularExpressions;
using Bunit;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Credit;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Credit;
using DALLALIN.RMS.POS.Pages.Member;
using DALLALIN.RMS.POS.Pages.ShopSetting;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// Pages backed by the cloud stand-in and the device's config: 挂账还款's repayment page and the slip of a part repaid, a reversal the cloud refuses, a member's coupons after the
/// login's download, and 设置's 快捷键 page on a device set up before the download.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>The POS finds the cloud stand-in through settings/appconfig.json beside it.</summary>
    private static async Task UseCloudAsync()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath)!);
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\",\"MqttHost\":\"127.0.0.1\"}");
    }

    [Fact]
    public async Task RepaymentPage_OpensWithTheAmountOwed_AndPrintsTheAmountOfAPartRepaidInCash()
    {
        await UseCloudAsync();
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b =>
        {
            b.OpenComponent<CreditRepaymentPage>(0);
            b.AddAttribute(1, nameof(CreditRepaymentPage.CustomerIdStr), "4001");
            b.CloseComponent();
        });
        await using var __ = context;
        // 某某公司 of the stand-in (stubs/CloudServer/data/creditCustomers.json)
        var owed = (await new CreditApi().GetCreditCustomerDetailAsync(4001)).PendingRepaymentAmount;
        root.WaitForAssertion(() => Assert.Contains(owed.ToString("F2"), root.Markup), TimeSpan.FromSeconds(30));

        // 现金: the dialog offers the whole amount owed, lowered to 20 before 收款
        var repaid = root.InvokeAsync(() => root.FindAll(".method-options__item").First(t => t.TextContent.Contains("Test cash")).ClickAsync(new MouseEventArgs()));
        root.WaitForAssertion(() => Assert.NotNull(root.Find("[data-flag=CreditRepaymentDialog] input")), TimeSpan.FromSeconds(30));
        await root.InvokeAsync(() => Type(root.Find("[data-flag=CreditRepaymentDialog] input"), "20"));
        await root.InvokeAsync(() => root.Find("[data-flag=CreditRepaymentDialog] .m-modal__btn--primary").ClickAsync(new MouseEventArgs()));
        await repaid.WaitAsync(TimeSpan.FromSeconds(30)); // printed and reloaded

        var row = (await new CreditApi().GetCreditTransactionListAsync(new CreditTransactionListParamModel { CustomerId = 4001, PageNum = 1, PageSize = 100 })).PagedList.Items.MaxBy(t => t.Id);
        try
        {
            var content = (string)await ScalarAsync("SELECT `print_content` FROM `pos_print_order_record` WHERE `print_ticket_type` = @type AND `print_content` LIKE @number",
                ("@type", (int)PrintTicketType.挂账客还款小票), ("@number", $"%{row.TransactionNumber}%"));
            Assert.Contains("还款金额：20.00", content);
            Assert.Contains("实收金额：20.00", content);
        }
        finally
        {
            await new CreditService().CreditRepaymentReserveAsync(new RepaymentReverseParamModel { CreditRepaymentOrderId = row.TransactionId });
        }
    }

    [Fact]
    public async Task RepaymentReversal_ThatTheCloudRefuses_ClosesItsDialogWithNo()
    {
        await UseCloudAsync();
        // 某某公司 repays 1 in cash (paid at once), and that repayment is reversed once already
        var paid = await new CreditService().CreditRepaymentPayAsync(new CreditRepaymentPayParamModel
        {
            CreditCustomerId = 4001, RepaymentType = RepaymentType.回收总额, RepaymentAmount = 1m, ActualAmount = 1m, PaymentPatternName = "Test cash",
            PaymentPatternType = (int)PaymentPatternType.Cash, TradeNo = $"{(int)BusinessType.挂账还款}{ShopCode}{DateTime.Now.Ticks}"
        });
        await new CreditService().CreditRepaymentReserveAsync(new RepaymentReverseParamModel { CreditRepaymentOrderId = paid.BusinessId });

        // 挂账还款明细's 撤销 of that row again: the cloud refuses, so the page must not say 撤销成功
        var result = DialogResult.Unset;
        var (context, root, closed) = await ShowAsync(async alert => result = await alert.ShowDialog<CreditRepaymentRecordCancelDialog, DialogResult>(new DialogCompOption
        {
            ComponentParamters = new Dictionary<string, object> { ["ParamModel"] = new RepaymentReverseParamModel { CreditRepaymentOrderId = paid.BusinessId, Remark = "Test reverse again" } }
        }), _ => { });
        await using var __ = context;
        await root.InvokeAsync(() => root.Find("[data-flag=CreditRepaymentRecordCancelDialog] .m-modal__btn--primary").ClickAsync(new MouseEventArgs()));
        await closed.WaitAsync(TimeSpan.FromSeconds(90)); // the reversal's search gives up after 60 s
        Assert.Equal(DialogResult.No, result);
    }

    [Fact]
    public async Task MemberCoupons_AfterTheLoginDownload_ListBothCoupons()
    {
        await UseCloudAsync();
        try
        {
            // the login's download of the coupon templates (SyncDataService's 会员与营销 package)
            await new SyncDataService().SyncAllData(new SyncDataTypePackage(7, "会员与营销", "mem_coupon_template_record"));
            Assert.True(await _service.EventuallyAsync(() => Task.FromResult(DataCache.Instance.CouponTemplateRecord.Count == 2), TimeSpan.FromSeconds(5)));
            // 张三 of the stand-in, with a voucher and a discount coupon (stubs/CloudServer/data/coupons.json), unless a test used one up
            var unused = (await new MemberApi().GetMemberCardById(5001)).CouponCount;
            var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<MemberCouponListDialog, bool>(new DialogCompOption
            {
                ComponentParamters = new() { [nameof(MemberCouponListDialog.MemberId)] = 7001L }
            }), _ => { }); // an empty page: its modals' script answers, for the dialog's loading modal
            await using var __ = context;

            // usable or not by the time of day, each is counted on its tab
            root.WaitForAssertion(() => Assert.Equal(unused, root.FindAll(".status-tabs__item").Sum(t => int.Parse(Regex.Match(t.TextContent, @"\((\d+)\)").Groups[1].Value))),
                TimeSpan.FromSeconds(30));
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `mem_coupon_template_record`");
            DataCache.Instance.ClearAll();
        }
    }

    [Fact]
    public async Task ShortcutKeyPage_OnADeviceSetUpBeforeTheDownload_ListsThePaymentKeys()
    {
        var deviceSn = WindowsHelper.GetDeviceSn();
        // the device's config made before the login's download brought the payment methods
        await new PosConfigService().SavePosConfigAsync(deviceSn, new PosLocalConfigVModel(new List<BiPaymentPatternInfo>()));
        try
        {
            // the login's step after registering the terminal (Login.DoLogin)
            await LocalData.InitLocalConfig();
            var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b => { b.OpenComponent<LocalShortcutKeyPage>(0); b.CloseComponent(); });
            await using var __ = context;

            root.WaitForAssertion(() => Assert.Contains(root.FindAll(".hotkeys__label"), t => t.TextContent == "Test cash"), TimeSpan.FromSeconds(10));
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `pos_local_config` WHERE `device_sn` = @sn", ("@sn", deviceSn));
        }
    }
}
