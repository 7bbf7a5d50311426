/*
 * Base class for the API handlers that ApiManager discovers. It carries the request and a string
 * set by the caller. It offers helpers that wrap a status/data/msg dictionary in an HTTP 200
 * result, and helpers that raise MessageException.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Common.Exceptions;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles;

public class BaseApi
{
    public virtual HttpRequest Request { get; set; }
    
    public string OriginalData { get; set; }
    
    /// <summary>
    /// Every helper goes through here, so all responses are HTTP 200 and success or failure is told
    /// apart only by the status entry in the body.
    /// </summary>
    private ActionResult GetResult(object obj)
    {
        return new OkObjectResult(obj);
    }

    /// <summary>
    /// 成功
    /// </summary>
    /// <returns></returns>
    protected ActionResult Success(string msg, object data)
    {
        var obj = new Dictionary<string, object>
        {
            { "status", 0 },
            { "data", data },
            { "msg", msg }
        };
        return GetResult(obj);
    }

    /// <summary>
    /// 成功
    /// </summary>
    /// <returns></returns>
    protected ActionResult Success(string msg)
    {
        var obj = new Dictionary<string, object>
        {
            { "status", 0 },
            { "msg", msg }
        };
        return GetResult(obj);
    }

    /// <summary>
    /// 成功
    /// </summary>
    /// <returns></returns>
    protected ActionResult SuccessData(object data)
    {
        var obj = new Dictionary<string, object>
        {
            { "status", 0 },
            { "data", data }
        };
        return GetResult(obj);
    }

    /// <summary>
    /// 数据不存在
    /// </summary>
    /// <returns></returns>
    protected ActionResult DataIsNotExisted()
    {
        // Uses the Failed code instead of 0, yet GetResult still returns it with HTTP 200.
        var obj = new Dictionary<string, object>
        {
            { "status", (int)DALLALIN.RMS.Models.Enums.WebApi.ActionResultCode.Failed },
            { "msg", "数据不存在" }
        };
        return GetResult(obj);
    }
    
    /// <summary>
    /// 抛Msg异常
    /// </summary>
    /// <param name="msg"></param>
    public void ThrowMsgEx(string msg)
    {
        throw new MessageException(msg);
    }
    
    /// <summary>
    /// 为true，抛Msg异常
    /// </summary>
    /// <param name="isThrow"></param>
    /// <param name="msg"></param>
    public void ThrowMsgExIF(bool isThrow, string msg)
    {
        // When isThrow is false this does nothing and the handler carries on.
        if (isThrow)
        {
            ThrowMsgEx(msg);
        }
    }
}
