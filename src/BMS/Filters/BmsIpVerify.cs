/*
 * An authorization filter attribute that checks the caller's real remote IP against the whitelist
 * service for each request it is applied to. If the service cannot be resolved, the check is
 * skipped.
 */
using Allelor.Bms.Services;
using Allelor.Core.Support;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;

namespace Allelor.Bms.Filters;

/// <summary>
/// 后台登陆IP验证
/// </summary>
public class BmsIpVerify : Attribute, IAuthorizationFilter
{
    public void OnAuthorization(AuthorizationFilterContext context)
    {
        var provider = context.HttpContext.RequestServices;
        var bmsIpWhiteListService = provider.GetService(typeof(Allelor.Bms.Services.BmsIpWhiteListService)) as BmsIpWhiteListService;
        var log  = provider.GetService(typeof(ILogger<BmsIpVerify>)) as ILogger<BmsIpVerify>;
        var ip = context.HttpContext.Request.getRealRemoteIpAddress();
        // Setting context.Result in an authorization filter short-circuits the request. The caller
        // gets a JSON failure with code "3" and the action does not run.
        if (bmsIpWhiteListService != null && !bmsIpWhiteListService.verify(ip))
        {
            // The logger is resolved without a null check and is dereferenced with "!".
            log!.LogWarning($"{ip}:非法访问!");
            context.Result = new JsonResult(ApiResult.toFail("3", "非法访问!"))
                {
                    ContentType = "application/json; charset=utf-8",
                }; // 返回错误字符串
        }



    }

}
