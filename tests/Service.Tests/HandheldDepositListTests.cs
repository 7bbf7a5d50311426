using System.Text.Json.Nodes;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The handheld's deposit (订金) list through POST /api, read from the cloud stand-in's deposits.
/// </summary>
[Collection(ServiceCollection.Name)]
public class HandheldDepositListTests
{
    private readonly ServiceFixture _service;

    public HandheldDepositListTests(ServiceFixture service) => _service = service;

    [Fact]
    public async Task GetDepositOrderList_ListsTheDepositsOfTheTypeAsked()
    {
        var headers = await _service.SignInAsync();

        var listed = await _service.CallAsync("DALLALIN.MPOS.GetDepositOrderList", Json(new { Type = 1, Status = 1 }), headers: headers);

        Assert.True((int)listed["status"] == 0, listed.ToJsonString());
        // deposit 2001 of the stand-in's data: 消费押金 (1), 未使用 (1)
        Assert.Contains(2001L, listed["data"]!["PagedList"]!["Items"]!.AsArray().Select(d => (long)d!["Id"]));
    }
}
