/*
 * Refuses a request unless its sign header equals the lowercase MD5 of the timestamp header
 * followed by the configured key. For example, timestamp "1" and key "k" are hashed as the text
 * "1k".
 */
using Allelor.Core.Support;
using Allelor.Core.Support.Security;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Allelor.Core.Filters;

/// <summary>
/// 请求签名验证: sign = md5(timestamp + allelor:bms:sign:key), 小写十六进制
/// </summary>
public class BmsRequestSignAttribute : Attribute, IAuthorizationFilter
{
    public void OnAuthorization(AuthorizationFilterContext context)
    {
        var headers = context.HttpContext.Request.Headers;
        var key = context.HttpContext.RequestServices.GetRequiredService<IConfiguration>()["allelor:bms:sign:key"];
        var timestamp = headers["timestamp"].ToString();
        // An empty timestamp is refused outright. Setting Result stops the pipeline, so the action
        // never runs, and the client receives code 2.
        if (timestamp == "" || headers["sign"].ToString() != (timestamp + key).toMd5().ToLower())
        {
            context.Result = new JsonResult(ApiResult.toFail("2", "签名错误!")) { ContentType = "application/json; charset=utf-8" };
        }
    }
}
