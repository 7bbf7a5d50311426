/*
 * Checks the rules POST /api applies around a handler. Each test spoils one input to CallAsync: a
 * timestamp 1450 minutes old, a sign of 32 zeros, an unknown handler name, a session that never
 * signed in, or a job that fails on a table that does not exist. Status 1 marks a refused or
 * failed call and 3 a request to log in again. The msg texts are compared exactly, so changing a
 * server message means changing these tests.
 */
namespace Service.Tests;

/// <summary>
/// The rules POST /api applies around a handler: request time, sign, handler name, login, and a failing job's answer.
/// </summary>
[Collection(ServiceCollection.Name)]
public class DispatchRuleTests
{
    /// <summary>
    /// A handler that needs no login, used where only the dispatch rule is under test.
    /// </summary>
    private const string GetConfig = "DALLALIN.MPOS.MealPickupScreen.GetConfig";

    private readonly ServiceFixture _service;

    public DispatchRuleTests(ServiceFixture service) => _service = service;

    [Fact]
    public async Task TimestampOlderThan1440Minutes_IsRefused()
    {
        // 1450 minutes back is 10 minutes beyond the 1440-minute window.
        var result = await _service.CallAsync(GetConfig, timestamp: DateTime.Now.AddMinutes(-1450));

        Assert.Equal(1, (int)result["status"]);
        Assert.Equal("无效的请求时间", (string)result["msg"]);
    }

    [Fact]
    public async Task WrongSign_IsRefused()
    {
        // Thirty-two '0' characters, which the sign computed for the request is not expected to
        // equal.
        var result = await _service.CallAsync(GetConfig, sign: new string('0', 32));

        Assert.Equal(1, (int)result["status"]);
        Assert.Equal("签名错误！", (string)result["msg"]);
        Assert.Null(result["data"]);
    }

    [Fact]
    public async Task UnknownName_FailsWithoutRunningAnything()
    {
        var result = await _service.CallAsync("DALLALIN.MPOS.NoSuchApi");

        Assert.Equal(1, (int)result["status"]);
        Assert.Equal("非常抱歉，系统运行发生了错误！", (string)result["msg"]);
        Assert.Null(result["data"]);
    }

    [Fact]
    public async Task JobWithoutLogin_AsksToLogInAgain()
    {
        // A session id that no sign-in created, paired with a real staff id, so only the missing
        // login can cause the refusal.
        var headers = new Dictionary<string, string>
        {
            ["SessionID"] = ServiceFixture.DevicePrefix + "nobody-session", ["Operator-Id"] = ServiceFixture.StaffId.ToString()
        };

        var result = await _service.CallAsync("DALLALIN.MPOS.FindTableOrderList", "{}", headers: headers);

        Assert.Equal(3, (int)result["status"]);
        Assert.Equal("您还未登陆，不能进行此操作！", (string)result["msg"]);
    }

    [Fact]
    public async Task FailingJob_ReportsItsMessage()
    {
        var headers = await _service.SignInAsync();

        // TableId 990000000000199 is not among the seeded tables, so OpenTable fails inside the
        // job after login and shift checks have passed.
        var result = await _service.CallAsync("DALLALIN.MPOS.OpenTable", ServiceFixture.Json(new { TableId = 990000000000199, PeopleNum = 2 }), headers: headers);

        Assert.Equal(1, (int)result["status"]);
        Assert.Equal("桌台不存在", (string)result["msg"]);
        Assert.Null(result["data"]);
    }
}
