/*
 * Exposes the back-office HTTP endpoints under /api/allelor/bms/. login checks credentials against
 * allelor_administrators and returns the admin row plus a token built from an "aid" claim, while
 * the other actions take the administrator from the service container. adminData assembles the
 * navigation payload: the admin profile, the visible parts, and the pages with add/update/delete
 * flags, narrowing both lists through role rights unless isSuper is "1". Configuration, role lists
 * and paged sub-administrator lists are delegated to BmsService, so db, jwt and bmsService must be
 * set before any action runs.
 */
using Microsoft.AspNetCore.Mvc;
using Allelor.Component.ORM;
using Allelor.Bms.Entitys;
using Allelor.Bms.Services;
using System.Security.Claims;
using Allelor.Core.Support;
using Allelor.Bms.Dataview;
namespace Allelor.Bms.Controllers
{
    [Route("/api/allelor/bms/")]
    public class AllelorBackstageController: ControllerBase
    {
        /// <summary>
        /// Database
        /// </summary>
        public DbClient db { get; set; }
        /// <summary>
        /// JWTService
        /// </summary>
        public Jwt jwt { get; set; }
        /// <summary>
        /// BmsService
        /// </summary>
        public BmsService bmsService { get; set; }
        [HttpPost("login")]
        public ApiResult login(
            [FromBody] Dictionary<string, string> data
            )
        {
            // Indexing the dictionary throws KeyNotFoundException when the body lacks account or
            // password, so a missing key fails before the emptiness check below.
            string account = data["account"].ToString();
            string password = (data["password"].ToString());

            if (!string.IsNullOrEmpty(data["account"]) && !string.IsNullOrEmpty(password))
            {
                // The single @account value is compared against both account and email, so either
                // can be used to sign in; only rows with valid = 1 and is_delete = 0 qualify, and
                // a null result falls through to the failure response.
                AllelorAdministrator? admin = db.queryFirst<AllelorAdministrator>(@"
            SELECT 
                id,account,email,nick_name AS nickName,avatar_path AS avatarPath,is_super AS isSuper
            FROM 
                allelor_administrators 
            WHERE password = @password 
                AND (account = @account OR email = @account) 
                AND  valid = 1 and is_delete = 0", new { password, account });
                if (admin != null)
                {
                    // The token carries only the administrator id under the claim name "aid"; the
                    // profile itself goes in the response body next to the token.
                    ClaimsIdentity claimsIdentity = new ClaimsIdentity(new Claim[] {
                        new Claim("aid",admin.id.ToString()!)
                    });
                    return ApiResult.toSuccess(admin).addData("token",jwt.createToken(claimsIdentity.Claims));
                };
            }

            // Reached both for empty credentials and for no matching row, so the caller gets the
            // same failure either way.
            return ApiResult.toFail("登录失败!");
        }
        [Route("logout")]
        [BmsAuthorize]
        public ApiResult logout(
            [FromServices] AllelorAdministrator administrator
            )
        {
            // Nothing is changed here; the action returns success with no data.
            return ApiResult.toSuccess(null);
        }
        [HttpGet("app/config")]
        public ApiResult configs()
        {
            // Reads the system config stored under the key allelor_backstage_cfg; unlike its
            // neighbours this action carries no BmsAuthorize attribute.
            object cfg = bmsService.getAllelorSystemCfgByKey("allelor_backstage_cfg", true);
            return ApiResult.toSuccess(cfg);
        }
        [HttpPost("admin/data")]
        [BmsAuthorize]
        public ApiResult adminData(
            [FromBody]Dictionary<string,object> postData,
            [FromServices]AllelorAdministrator admin
            )
        {
            Dictionary<string, object> backstageData = new Dictionary<string, object>();
            Dictionary<string, object> adminData = new Dictionary<string, object>();
            adminData.Add("nickName", admin.nickName);
            adminData.Add("email", admin.email);
            adminData.Add("avatarPath", admin.avatarPath);
            adminData.Add("isSuper", admin.isSuper);
            backstageData.Add("adminData", adminData);

            // Limits parts to those granted through allelor_role_part_rights to any role held by
            // @adminId; it is appended only when isSuper is not "1".
            string condition = @"and a.id in (select distinct barr.part_id from allelor_role_part_rights barr 
                        left join allelor_administrator_roles baar on barr.role_id = baar.role_id 
                        where baar.administrator_id=@adminId)";

            // Grouping by a.id with max() collapses the extra rows the left join to role rights
            // produces, one per granting role; results are ordered by sortNo and then id, both
            // descending.
            string partSql = @"select a.`id`,max(location_shown) as locationShown, max(parent_id) as parentId, max(a.`desc`) as `desc`,max(route) as 'route', 
                        max(a.icon_name) as iconName,max(a.sort_no) as sortNo
                        from allelor_parts a
                        left join allelor_role_part_rights as c on c.part_id = a.id
                        where (a.is_delete!=1 and a.valid!=0)
                        " + (admin.isSuper == "1" ? "" : condition) + @" group by a.id order by sortNo desc,a.id desc";

            // condition is reused for the pages query and now filters by page rights instead of
            // part rights, so it can only be reassigned after partSql has captured the part
            // version.
            condition = "";
            condition = @"and a.id in (select distinct barr.page_id from 
                    allelor_role_page_rights barr 
                    left join allelor_administrator_roles baar on barr.role_id = baar.role_id
                    where baar.administrator_id=@adminId)";
            // The part query runs here, before partSql is overwritten with the page query below.
            var parts = db.query(partSql.ToString()!, new { adminId = admin.id });

            partSql = "";
            // The rights join is limited to the admin's roles, and max() over each allow_* column
            // grants an action if any held role grants it; e.g. roles with allow_add 0 and 1 yield
            // 1. When @isSuper is 1, all three flags are 1 regardless.
            partSql = @"select a.`id`, max( a.route ) AS route, max( a.`desc` ) AS `desc`,
                case when @isSuper=1 then 1 else max(c.allow_add) end as 'allowAdd',
                case when @isSuper=1 then 1 else max(c.allow_update) end as 'allowUpdate',
                case when @isSuper=1 then 1 else max(c.allow_delete) end as 'allowDelete',
                max( a.code ) AS code
                from allelor_pages a
                left join allelor_role_page_rights as c on c.page_id = a.id
                    and c.role_id in (select role_id from allelor_administrator_roles where administrator_id=@adminId)
                where (a.is_delete!=1 and a.valid!=0)
                " + (admin.isSuper == "1" ? "" : condition) + @" group by a.id order by a.id desc";
            // isSuper is also passed as a parameter so the CASE expressions can test it; this is
            // separate from the C# string check that drops the condition.
            var pages = db.query(partSql.ToString(), new { adminId = admin.id, isSuper = admin.isSuper });


            backstageData.Add("parts", parts);
            backstageData.Add("pages", pages);
            //buide multi language
            if (postData.ContainsKey("openMultiLanguage") && postData["openMultiLanguage"]?.ToString() == "1")
            {
                // Reached only when the body's openMultiLanguage value turns into the string "1";
                // the ContainsKey check keeps the indexer from throwing when the key is absent.
                var langs = db.query("SELECT id,`desc`,is_default AS isDefault,`key` FROM `allelor_language` where valid=1 and is_delete=0");
                backstageData.Add("langDefine", langs);
            }

            return ApiResult.toSuccess(backstageData);
        }
        [HttpPost("admin/roles")]
        [BmsAuthorize]
        public ApiResult adminRoles(
            [FromServices] AllelorAdministrator admin
            )
        {
            var roles = bmsService.getAdminRoles(admin);
            return ApiResult.toSuccess(roles);
        }
        [Route("administrators")]
        [BmsAuthorize]
        public ApiResult childAdmin(
            [FromServices] AllelorAdministrator admin
            )
        {
            // Paging values are read from the query string; absent or empty ones default to page 1
            // and 10 records, and they are passed to getChildAdmin as unparsed strings.
            string pageNo = (string)Request.Query["pageNo"]!;
            string recCount = (string)Request.Query["recCount"]!;
            if (string.IsNullOrEmpty(pageNo))
            {
                pageNo = "1";
            }
            if (string.IsNullOrEmpty(recCount))
            {
                recCount = "10";
            }
            var data = bmsService.getChildAdmin(admin, pageNo, recCount);
            // getChildAdmin returns a dictionary whose data entry becomes the payload and whose
            // recCount entry is reported as total.
            return ApiResult.toSuccess(data["data"]).addData("total",data["recCount"]);
        }
    }
}
