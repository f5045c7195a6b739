/*
 * Serves the back-office HTTP endpoints under /api/allelor/bms/: login, password change and reset,
 * logout, app configuration, the administrator list, and the menus, pages and rights the front end
 * needs for the logged-in administrator. The class-level BmsIpVerify and BmsRequestSign attributes
 * apply to every action. Actions marked BmsAuthorize also take the current AdminDto from the
 * service container. The actions hand their work to the injected login, admin and system services
 * and wrap the outcome in ApiResult. Login and the password actions report failures as code "1"
 * with the service or exception message.
 */
using Allelor.Bms.Dtos;
using Allelor.Bms.Filters;
using Allelor.Bms.Services;
using Allelor.Core.Filters;
using Allelor.Core.Ioc;
using Allelor.Core.Services;
using Allelor.Core.Support;
using Microsoft.AspNetCore.Mvc;

namespace Allelor.Bms.Controllers
{
    [Route("/api/allelor/bms/")]
    [BmsIpVerify]
    [BmsRequestSign]
    public class BmsController : ControllerBase
    {

        [AllelorInject]
        public DbService db { get; set; }

        [AllelorInject]
        public BmsLoginService loginService { get; set; }

        [AllelorInject]
        public BmsSystemService bmsSystemService { get; set; }

        [AllelorInject]
        public BmsAdminService bmsAdminService { get; set; }


        /// <summary>
        /// 登陆接口
        /// </summary>
        [HttpPost("login")]
        public ApiResult login([FromBody] LoginDataDto data)
        {
            // The client address comes from getRealRemoteIpAddress. The login result carries
            // adminData on success, or only a message on failure.
            var result = loginService.login(data, Request.getRealRemoteIpAddress());
            if (result.adminData != null)
            {
                // A token is created only for a successful login. An empty token falls through to
                // the failure response below.
                var token = loginService.createToken(result.adminData);
                if (!string.IsNullOrEmpty(token))
                {
                    // Only the nickname, email and avatar path are returned; the token is added as
                    // a separate data field.
                    return ApiResult.toSuccess(new { nickName = result.adminData.nickName, email = result.adminData.email, avatarPath = result.adminData.avatarPath }).addData("token", token);
                }
            }
            // Reached both when login fails and when token creation returns empty. In the second
            // case result.message is whatever the login step left there.
            return ApiResult.toFail("1", result.message);


        }
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="postData">接收参数： password
        /// 
        /// </param>
        [HttpPost("modifypassword")]
        [BmsAuthorize]
        public ApiResult modifyPassword([FromBody] Dictionary<string, object> postData, [FromServices] AdminDto admin)
        {
            try
            {
                // A missing "password" key throws KeyNotFoundException, and a null value throws on
                // ToString. Both are caught below and returned as failures carrying the exception
                // message.
                bmsAdminService.modifyPassword(admin, postData["password"].ToString());
                return ApiResult.toSuccess(null);
            }
            catch (Exception e)
            {
                return ApiResult.toFail("1", e.Message);
            }


        }

        /// <summary>
        /// 退出登陆
        /// </summary>
        [Route("logout")]
        [HttpPost, HttpGet]
        [BmsAuthorize]
        public ApiResult logout([FromServices] AdminDto admin)
        {

            return ApiResult.toSuccess(null);
        }


        /// <summary>
        /// 忘记密码
        /// </summary>
        /// <param name="postData">
        /// 
        /// 接收参数： 
        /// account 
        ///</param>
        [HttpPost("forgotpassword")]
        public ApiResult resetPassword([FromBody] Dictionary<string, object> postData)
        {
            try
            {
                // This action has no BmsAuthorize attribute and identifies the account only by the
                // posted "account" value. A missing key ends up in the catch like any service
                // error.
                bmsAdminService.resetPassword(postData["account"].ToString());
                return ApiResult.toSuccess(null);
            }
            catch (Exception e)
            {
                return ApiResult.toFail("1", e.Message);
            }


        }

        /// <summary>
        /// 重置密码
        /// </summary>
        /// <param name="id">账户Id</param>
        [HttpPost("resetpassword/{id:int}")]
        [BmsAuthorize]
        public ApiResult resetPassword(long id)
        {
            try
            {
                // The service returns the newly generated password, which is handed back to the
                // caller in the "password" field. The route accepts only integer ids.
                var password = bmsAdminService.resetPassword(id);
                return ApiResult.toSuccess(null).addData("password", password);
            }
            catch (Exception e)
            {
                return ApiResult.toFail("1", e.Message);
            }


        }

        [HttpGet("app/config")]
        public ApiResult configs()
        {
            // Needs no login, only the class-level IP and signature filters.
            return ApiResult.toSuccess(bmsSystemService.getAppCfg());
        }

        [HttpPost("admin/data")]
        [BmsAuthorize]
        public ApiResult adminData([FromBody] Dictionary<string, object> postData, [FromServices] AdminDto admin)
        {

            // The response starts with the AdminDto itself under "adminData"; parts, pages,
            // optional languages and role ids are added below.
            var returnData = new Dictionary<string, object>()
            {
                ["adminData"] = admin,
            };
            // Returns one row per part (GROUP BY a.id). For non-super admins the role filter sits
            // inside the LEFT JOIN's ON clause, so only rights from the admin's own roles join. A
            // per-admin row in e overrides the role maximum through IFNULL. For example, a role
            // with allow_add=1 plus an e row with allow_add=0 gives allowAdd=0, while no e row
            // gives 1. Super admins get 1 for all three flags. WHERE keeps valid, undeleted parts
            // on which the admin has a role or personal right, or all of them for a super admin.
            var sql = $@"
            SELECT 
                a.`id`,
                max(location_shown) AS `locationShown`, 
                max(parent_id) AS parentId, 
                max(a.`desc`) AS `desc`,
                max(a.route) AS `route`,
                max(d.id) AS `pageId`,
                max(d.route) AS `pageRouteDefine`,
                max(d.code) AS `code`,
                (case when {admin.isSuper} = '1' then 1 else IFNULL(e.allow_add,max(c.allow_add)) end) AS `allowAdd`,
                (case when {admin.isSuper} = '1' then 1 else IFNULL(e.allow_update,max(c.allow_update)) end) AS `allowUpdate`,
                (case when {admin.isSuper} = '1' then 1 else IFNULL(e.allow_delete,max(c.allow_delete))  end) AS `allowDelete`,
                max(a.icon_name) AS `iconName`,
                max(a.sort_no) AS `sortNo`
                
            FROM allelor_parts a
            LEFT JOIN allelor_role_part_rights AS c ON c.part_id = a.id
            {(admin.isSuper !="1"? $@"
                     AND c.role_id IN (
                        SELECT role_id FROM allelor_administrator_roles baar WHERE baar.administrator_id =  {admin.id}
                    )
                    ":"")}
            LEFT JOIN allelor_pages AS d ON a.page_id = d.id 
            LEFT JOIN allelor_administrator_part_rights AS e ON e.part_id = a.id and e.administrator_id = {admin.id}
            WHERE 
                (a.is_delete != 1 AND a.valid != 0) 
                and ({admin.isSuper} = '1' or c.id is not null or e.id is not null)   
            GROUP BY a.id
            ORDER BY sortNo desc,a.id DESC
        ";

            var adminMenus = db.query(sql);

            var adminPages = new List<Dictionary<string, object>>();
            // Acts as a set of page ids already emitted. When several parts link to one page, only
            // the first in sort order adds a page entry.
            var pageIdx = new Dictionary<string, object>();
            var adminExdRights = bmsAdminService.getAdminExtended(admin);
            foreach (var menu in adminMenus)
            {
                // Parts with no linked page yield "" and add no page entry.
                var pageId = menu.ContainsKey("pageId") && menu["pageId"]!=null ? menu["pageId"].ToString() : "";
                if (pageId != "" && !pageIdx.ContainsKey(pageId))
                {
                    var pageItem = new Dictionary<string, object>();
                    pageItem["id"] = pageId;
                    pageItem["route"] = menu["pageRouteDefine"];
                    pageItem["code"] = menu["code"];
                    pageIdx[pageId] = pageId;
                    adminPages.Add(pageItem);
                }
                // The page-only columns are dropped after being copied, so each "parts" row keeps
                // only part fields plus exdRightKeys.
                menu.Remove("pageRouteDefine");
                menu.Remove("code");
                // Gathers the keys of the admin's extended rights whose partId equals this part's
                // id, compared as strings. A part with none gets an empty array.
                menu.Add("exdRightKeys",adminExdRights.FindAll(right => right["partId"].ToString() == menu["id"].ToString()).Select(x=>x["key"].ToString()).ToArray());
            }

            returnData.Add("parts", adminMenus);
            returnData.Add("pages", adminPages);
            // Languages are added only when openMultiLanguage is posted as "1". A missing key
            // skips them.
            if (postData.ContainsKey("openMultiLanguage") && postData["openMultiLanguage"].ToString() == "1")
            { 
                returnData.Add("langDefine", db.query("SELECT id,`desc`,is_default AS isDefault,`key` FROM `allelor_language` where valid=1 and is_delete=0"));
            }

            // roleKeys holds the admin's role ids as strings, in the order the service returns
            // them.
            var adminRoles = bmsAdminService.getAdminRoles(admin);
            var roleKeys = new string[adminRoles.Count];
            for (var i = 0; i < adminRoles.Count; i++)
            {
                roleKeys[i] = adminRoles[i]["id"].ToString();
            }
            returnData.Add("roleKeys", roleKeys);

            return ApiResult.toSuccess(returnData);

        }

        [HttpPost("admin/roles")]
        [BmsAuthorize]
        public ApiResult adminRoles([FromServices] AdminDto admin)
        {

            var roles = bmsAdminService.getAdminRoles(admin);
            return ApiResult.toSuccess(roles);

        }

        
        [HttpGet("administrators")]
        [BmsAuthorize]
        public ApiResult childAdmin([FromServices] AdminDto admin)
        {
            // A missing or empty pageNo defaults to "1" and a missing or empty recCount to "10".
            // The values are passed on as strings.
            string pageNo = (string)this.Request.Query["pageNo"]!;
            string recCount = (string)this.Request.Query["recCount"]!;
            if (string.IsNullOrEmpty(pageNo))
            {
                pageNo = "1";
            }
            if (string.IsNullOrEmpty(recCount))
            {
                recCount = "10";
            }
            var result = bmsAdminService.getChildAdmin(admin, pageNo, recCount);
            // The service result must contain "data" and "recCount"; recCount is exposed to the
            // client as "total".
            return ApiResult.toSuccess(result["data"]).addData("total",result["recCount"]);
        }
    }
}
