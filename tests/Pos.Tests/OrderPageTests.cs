/*
 * Checks three things on the POS ordering side. A plain dish keeps its Normal property when copied
 * to a DishModel, and closing page dialogs reports success when none is open. The third is that a
 * write through the tray component (ZhiPanComp) waits for a poll tick's inventory to finish. That
 * tray test builds the component by reflection and plants a GatedReader in it. It starts the timer
 * and holds the reader's inventory open while it starts a write, then releases the inventory and
 * checks that no write overlapped it.
 */
using System.Reflection;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.ZhiPan;

namespace Pos.Tests;

/// <summary>
/// 点菜页：菜品转为点菜模型、未打开对话框时关闭页面对话框、智盘（ZhiPanComp）写卡与轮询
/// </summary>
public class OrderPageTests
{
    [Fact]
    public void PlainDish_KeepsItsPropertyInTheOrderingModel()
    {
        // OrderDishHelper orders a plain dish only when its DishModel says Normal
        Assert.Equal(DishPropertyType.Normal, new BiDishInfo { DishProperty = 1, ExtraConfigJson = "{}" }.CopyToDishModel().DishProperty);
    }

    [Fact]
    public async Task ClosingPageDialogs_WithNoneShown_GoesOn()
    {
        // Both constructor arguments are null, so the test shows that ClosePageDialog's no-dialog
        // path does not use them.
        var interactive = new OrderDishInteractive(null!, null!);

        Assert.True(await interactive.ClosePageDialog());
    }

    [Fact]
    public async Task TrayWrite_DuringAPollTick_WaitsUntilTheTicksInventoryIsDone()
    {
        var reader = new GatedReader();
        // the component is reached by reflection: the tests don't reference BootstrapBlazor, its base
        var type = typeof(ZhiPanComp);
        var tray = Activator.CreateInstance(type)!;
        var flags = BindingFlags.Instance | BindingFlags.NonPublic;
        // Replaces the private _reader, so the component's poll ticks call GatedReader.
        type.GetField("_reader", flags)!.SetValue(tray, reader);
        ((Dictionary<string, string>)type.GetField("_activeTags", flags)!.GetValue(tray)!)["E001"] = "";
        // StartTimer(false) begins polling. The await below returns once the first tick is inside
        // InventoryAsync, where it stays parked on InventoryGate.
        type.GetMethod("StartTimer", flags)!.Invoke(tray, [false]);
        await reader.InventoryStarted.Task.WaitAsync(TimeSpan.FromSeconds(5));

        // the tick has stopped the timer and is inside its inventory
        var write = (Task<List<ZhiPanWriteResult>>)type.GetMethod("WriteBlockToAllTags")!.Invoke(tray, ["1001"])!;
        // The gate opens only after WriteBlockToAllTags has been started. If the write did not
        // wait for the tick, WriteBlockAsync would already have run with inventorying true and set
        // WroteDuringInventory.
        reader.InventoryGate.SetResult();
        // The single active tag "E001" gives exactly one write result.
        var result = Assert.Single(await write.WaitAsync(TimeSpan.FromSeconds(5)));
        await ((IAsyncDisposable)tray).DisposeAsync();

        Assert.True(result.Success);
        Assert.False(reader.WroteDuringInventory);
    }

    /// <summary>A tray reader with one tag whose inventory waits for the test, noting a write made meanwhile</summary>
    private sealed class GatedReader() : AbstractZhiPanReader(null)
    {
        /// <summary>
        /// InventoryStarted tells the test that a tick has entered inventory. InventoryGate keeps
        /// the tick there until the test completes it.
        /// </summary>
        public readonly TaskCompletionSource InventoryStarted = new(), InventoryGate = new();
        public bool WroteDuringInventory;
        private bool inventorying;

        public override bool IsConnected => true;
        public override async Task<List<ZhiPanTagInfo>> InventoryAsync()
        {
            inventorying = true;
            InventoryStarted.TrySetResult();
            await InventoryGate.Task;
            inventorying = false;
            return [new ZhiPanTagInfo { Uid = "E001" }];
        }
        public override Task<bool> WriteBlockAsync(string uid, int blockIndex, string blockData)
        {
            // The |= keeps the flag set once any write has overlapped an inventory, even if later
            // writes do not.
            WroteDuringInventory |= inventorying;
            return Task.FromResult(true);
        }
        public override Task<bool> DisconnectAsync() => Task.FromResult(true);
        /// <summary>
        /// The synchronous members, and the async members this test does not expect, throw, so an
        /// unexpected call by the component surfaces as an error.
        /// </summary>
        public override bool Connect() => throw new NotSupportedException();
        public override bool Disconnect() => throw new NotSupportedException();
        public override List<ZhiPanTagInfo> Inventory() => throw new NotSupportedException();
        public override ZhiPanResult ReadBlock(string uid, int blockIndex, int blockCount) => throw new NotSupportedException();
        public override bool WriteBlock(string uid, int blockIndex, string blockData) => throw new NotSupportedException();
        public override ZhiPanTagInfo GetTagInfo(string uid) => throw new NotSupportedException();
        public override (bool Valid, string Error) ValidateBlockData(string blockData) => throw new NotSupportedException();
        public override Task<bool> ConnectAsync() => throw new NotSupportedException();
        public override Task<ZhiPanResult> ReadBlockAsync(string uid, int blockIndex, int blockCount) => throw new NotSupportedException();
        public override Task<ZhiPanTagInfo> GetTagInfoAsync(string uid) => throw new NotSupportedException();
    }
}
