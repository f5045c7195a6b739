/*
 * Guards MVC actions by resolving BmsLoginService from the request services, running its login
 * check, then optionally requiring named extended rights for the current admin. Any failure sets a
 * JSON result with code 101, which stops the action from running. Actions whose endpoint metadata
 * carries AllowAnonymous skip both checks. The checks run only when BmsLoginService resolves;
 * otherwise no result is set.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Filters;
using Allelor.Bms.Services;
using Allelor.Bms.Dtos;
using Allelor.Core.Support;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;

namespace Allelor.Bms;
//登录认证

public class BmsAuthorize : Attribute,IAuthorizationFilter
{
    /// <summary>
    /// Rights the action needs beyond login. Null or an empty array means only the login check
    /// applies.
    /// </summary>
    public string[] extendedRights;
    public BmsAuthorize()
    { 

    }

    public BmsAuthorize(string[] extendedRights)
    {
        this.extendedRights = extendedRights;
    }

    public BmsAuthorize(string extendedRight)
    {
        this.extendedRights = new string[]{ extendedRight };
    }

    
    public void OnAuthorization(AuthorizationFilterContext context)
    {
        var token = context.HttpContext.Request.Headers["authorization"];

        var sp = context.HttpContext.RequestServices;
        var service = sp.GetService(typeof(BmsLoginService)) as BmsLoginService;

        if(service != null)
        {
            // Any AllowAnonymous marker anywhere in the endpoint metadata bypasses both the login
            // and the rights check.
            var isAllowAnonymous = context.ActionDescriptor.EndpointMetadata.Any(item => item is AllowAnonymousAttribute);
            if(!isAllowAnonymous)
            {
                // Setting Result short-circuits the action with the failure JSON. The rights check
                // below still runs and may assign the same failure again.
                if (!service.authorize(context.HttpContext))
                {
                    context.Result = new JsonResult(ApiResult.toFail("101","无权限访问!")) { ContentType = "application/json; charset=utf-8" };
                }

                if(this.extendedRights != null && this.extendedRights.Length > 0)
                {
                    // The admin is taken from the request's service provider; if none resolves,
                    // access is refused.
                    var admins = sp.GetService(typeof(AdminDto)) as AdminDto;
                    if (admins == null)
                    { 
                        context.Result = new JsonResult(ApiResult.toFail("101","无权限访问!")) { ContentType = "application/json; charset=utf-8" };
                    }
                    else
                    {
                        // Admins whose isSuper is the string "1" skip the rights lookup entirely.
                        if(admins.isSuper != "1")
                        {
                            var adminService = sp.GetService(typeof(BmsAdminService)) as BmsAdminService;
                            // Every requested right must be granted. For rights ["a","b"],
                            // getAdminExtended must return exactly 2 entries, or access is
                            // refused.
                            if (adminService == null || adminService.getAdminExtended(admins,this.extendedRights).Count != this.extendedRights.Length)
                            {
                                context.Result = new JsonResult(ApiResult.toFail("101","无权限访问!")) { ContentType = "application/json; charset=utf-8" };
                            }
                        }
                        
                    }
                }
            }


            
        }

    }



    
}
