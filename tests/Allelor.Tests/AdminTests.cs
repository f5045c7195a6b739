/*
 * Drives the administrator endpoints of the running program through AppFixture's signed HTTP
 * calls, seeding rows with raw SQL and then checking both the JSON replies and what landed in the
 * database. Each test creates accounts with names of its own, because every test class shares one
 * database through the "app" collection and rows are never cleaned up. Passwords go to login as
 * the MD5 of the plain text, and createAdmin stores "pw-" + account, which tokenOf relies on.
 * Replies carry a "code" string that is "0" on every success path checked here.
 */
using Allelor.Bms;
using Allelor.Core.Support;
using Allelor.Core.Support.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Allelor.Tests;

/// <summary>
/// The administrator jobs: logout, passwords, admin data, roles, child administrators, extended rights, lockout.
/// </summary>
[Collection("app")]
public class AdminTests(AppFixture app)
{
    /// <summary>
    /// Logs in with the password createAdmin stored, so it only works for accounts made by
    /// createAdmin whose password is unchanged; a failed login has no "token", and ToString on the
    /// missing value throws.
    /// </summary>
    private string tokenOf(string account)
    {
        // The hash of "pw-" + account is what login expects, the same value createAdmin wrote to
        // the password column.
        return app.login(account, ("pw-" + account).toMd5())["token"]!.ToString();
    }

    /// <summary>
    /// Projects one field of every row to strings in row order, so Assert.Equal on the result also
    /// checks the order.
    /// </summary>
    private static string[] values(JToken rows, string field)
    {
        return rows.Select(row => row[field]!.ToString()).ToArray();
    }

    [Fact]
    public void logout_needs_a_token()
    {
        // The same endpoint answers "0" when call adds the seeded admin's token and "101" when
        // send goes without one.
        Assert.Equal("0", app.call(HttpMethod.Get, "logout")["code"]!.ToString());
        Assert.Equal("101", app.send(HttpMethod.Post, "logout")["code"]!.ToString());
    }

    [Fact]
    public void modifypassword_changes_the_password_and_refuses_an_empty_one()
    {
        app.createAdmin("modify1");
        var token = tokenOf("modify1");
        // The new password is sent as plain text, yet the next line logs in with its MD5, so the
        // endpoint stores it in the same form that login compares against.
        Assert.Equal("0", app.send(HttpMethod.Post, "modifypassword", new { password = "fresh-pw" }, token)["code"]!.ToString());
        Assert.Equal("0", app.login("modify1", "fresh-pw".toMd5())["code"]!.ToString());
        // The old password is refused with code "1" once the change is made.
        Assert.Equal("1", app.login("modify1", "pw-modify1".toMd5())["code"]!.ToString());

        // Reuses the token taken before the change, which shows that changing the password leaves
        // the current login valid.
        var empty = app.send(HttpMethod.Post, "modifypassword", new { password = "" }, token);
        Assert.Equal("密码不能为空", empty["msg"]!.ToString());
    }

    [Fact]
    public void forgotpassword_mails_a_new_password_and_refuses_an_unknown_account()
    {
        app.createAdmin("forgot1");
        // The account field is given the mail address that createAdmin set, and no token is sent,
        // so this endpoint works with the signature alone.
        Assert.Equal("0", app.send(HttpMethod.Post, "forgotpassword", new { account = "forgot1@localhost" })["code"]!.ToString());
        var password = app.mailedPassword("forgot1@localhost");
        // mailedPassword only matches eight letters or digits, so a length of 8 also shows that a
        // password was found at all.
        Assert.Equal(8, password.Length);
        Assert.Equal("0", app.login("forgot1", password.toMd5())["code"]!.ToString());

        var unknown = app.send(HttpMethod.Post, "forgotpassword", new { account = "nobody-here" });
        Assert.Equal("账号不存在", unknown["msg"]!.ToString());
    }

    [Fact]
    public void resetpassword_returns_a_password_that_logs_in()
    {
        var id = app.createAdmin("reset1");
        // The new password comes back in plain text in the reply; id 999999 is assumed to match no
        // administrator and gives code "1".
        var password = app.call(HttpMethod.Post, $"resetpassword/{id}")["password"]!.ToString();
        Assert.Equal("0", app.login("reset1", password.toMd5())["code"]!.ToString());
        Assert.Equal("1", app.call(HttpMethod.Post, "resetpassword/999999")["code"]!.ToString());
    }

    [Fact]
    public void admin_data_and_roles_show_only_what_the_roles_and_own_rights_grant()
    {
        // One page with a part on it, plus a second part that has no page and that data1 is never
        // granted.
        var pageId = app.execute("INSERT INTO allelor_pages (route, `desc`, code) VALUES ('/granted', 'granted page', '{}')");
        var granted = app.execute("INSERT INTO allelor_parts (`desc`, page_id, location_shown) VALUES ('granted part', @pageId, '1')", new { pageId });
        var other = app.execute("INSERT INTO allelor_parts (`desc`, location_shown) VALUES ('other part', '1')");
        var role = app.execute("INSERT INTO allelor_roles (`desc`) VALUES ('data role')");
        var admin = app.createAdmin("data1");
        app.execute("INSERT INTO allelor_administrator_roles (role_id, administrator_id) VALUES (@role, @admin)", new { role, admin });
        // The role grants add and update but not delete, while the administrator's own row below
        // grants delete, so the reply checks that the two sources are merged.
        app.execute("INSERT INTO allelor_role_part_rights (role_id, part_id, allow_add, allow_update, allow_delete) VALUES (@role, @granted, 1, 1, 0)", new { role, granted });
        app.execute("INSERT INTO allelor_administrator_part_rights (administrator_id, part_id, allow_delete) VALUES (@admin, @granted, 1)", new { admin, granted });
        // Two extended rights on the granted part, of which only "data1.export" is tied to the
        // role.
        var right = app.execute("INSERT INTO allelor_extended_rights (part_id, `key`) VALUES (@granted, 'data1.export')", new { granted });
        app.execute("INSERT INTO allelor_extended_rights (part_id, `key`) VALUES (@granted, 'data1.other')", new { granted });
        app.execute("INSERT INTO allelor_role_extended_rights (role_id, extended_right_id) VALUES (@role, @right)", new { role, right });
        // A default language row, so that langDefine has at least one entry when multi-language is
        // on.
        app.execute("INSERT INTO allelor_language (`desc`, `key`, is_default) VALUES ('中文', 'zh', '1')");

        var data = app.send(HttpMethod.Post, "admin/data", new { openMultiLanguage = "1" }, tokenOf("data1"))["data"]!;
        // Exactly one part comes back: "other part" is left out because neither the role nor data1
        // has rights to it.
        var part = Assert.Single(data["parts"]!);
        Assert.Equal(granted.ToString(), part["id"]!.ToString());
        // allowDelete is "1" even though the role gave 0, because data1's own part right adds it.
        Assert.Equal(["1", "1", "1"], new[] { part["allowAdd"]!.ToString(), part["allowUpdate"]!.ToString(), part["allowDelete"]!.ToString() });
        Assert.Equal(["data1.export"], part["exdRightKeys"]!.ToObject<string[]>());
        // The page shows up only through the granted part that points at it.
        Assert.Equal(pageId.ToString(), Assert.Single(data["pages"]!)["id"]!.ToString());
        Assert.Equal([role.ToString()], data["roleKeys"]!.ToObject<string[]>());
        Assert.Contains("zh", values(data["langDefine"]!, "key"));
        Assert.Equal("data1", data["adminData"]!["account"]!.ToString());
        // The password key is present in adminData but carries null.
        Assert.Null(data["adminData"]!["password"]!.ToObject<string>());

        var withoutLanguages = app.send(HttpMethod.Post, "admin/data", new { openMultiLanguage = "0" }, tokenOf("data1"))["data"]!;
        // With openMultiLanguage "0" the langDefine key is left out altogether rather than sent
        // empty.
        Assert.Null(withoutLanguages["langDefine"]);

        // The seeded admin's token sees every part, including the ungranted one, and every
        // extended key of the part; Order() is needed because the reply's key order is not fixed.
        var superData = app.call(HttpMethod.Post, "admin/data", new { })["data"]!;
        Assert.Contains(other.ToString(), values(superData["parts"]!, "id"));
        var superPart = superData["parts"]!.First(p => p["id"]!.ToString() == granted.ToString());
        Assert.Equal(["data1.export", "data1.other"], superPart["exdRightKeys"]!.ToObject<string[]>().Order());

        // admin/roles lists only the single role that data1 belongs to.
        var roles = app.send(HttpMethod.Post, "admin/roles", null, tokenOf("data1"))["data"]!;
        Assert.Equal("data role", Assert.Single(roles)["desc"]!.ToString());
    }

    [Fact]
    public void administrators_lists_only_those_under_this_ones_roles_paged()
    {
        // Two-level role tree: boss1 sits in the parent role, staff1 in its child, and stranger1
        // has no role at all.
        var parent = app.execute("INSERT INTO allelor_roles (`desc`) VALUES ('parent role')");
        var child = app.execute("INSERT INTO allelor_roles (`desc`, parent_role_id) VALUES ('child role', @parent)", new { parent });
        var boss = app.createAdmin("boss1");
        var staff = app.createAdmin("staff1");
        app.createAdmin("stranger1");
        app.execute("INSERT INTO allelor_administrator_roles (role_id, administrator_id) VALUES (@parent, @boss), (@child, @staff)", new { parent, child, boss, staff });

        var mine = app.send(HttpMethod.Get, "administrators?pageNo=1&recCount=10", null, tokenOf("boss1"));
        // boss1 sees only staff1: not itself, and not stranger1, who is outside its role tree.
        Assert.Equal(["staff1"], values(mine["data"]!, "account"));
        Assert.Equal("1", mine["total"]!.ToString());
        // Assert.Null on the token shows the password key is missing from list rows, not merely
        // null.
        Assert.Null(mine["data"]![0]!["password"]);

        // Counts the administrators that are not soft-deleted before the request; the seeded
        // admin's list is expected to total exactly that number.
        var total = int.Parse(app.scalar("SELECT COUNT(*) FROM allelor_administrators WHERE is_delete=0")!);
        var page = app.call(HttpMethod.Get, "administrators?pageNo=2&recCount=1");
        Assert.Equal(total.ToString(), page["total"]!.ToString());
        Assert.Single(page["data"]!);
        // Page 2 of size 1 must hold a different row from page 1, which shows that pageNo moves
        // the offset.
        Assert.NotEqual(values(app.call(HttpMethod.Get, "administrators?pageNo=1&recCount=1")["data"]!, "id"), values(page["data"]!, "id"));
    }

    /// <summary>
    /// Runs the BmsAuthorize filter in-process without an HTTP round trip, giving the context a
    /// scoped service provider and the authorization header a real request would carry.
    /// </summary>
    private IActionResult authorizeWith(string[] keys, string token)
    {
        using var scope = app.Services.CreateScope();
        var http = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
        http.Request.Headers["authorization"] = token;
        // EndpointMetadata is set to an empty list so the filter sees an action with no endpoint
        // metadata at all.
        var action = new ActionContext(http, new RouteData(), new ActionDescriptor { EndpointMetadata = [] });
        var context = new AuthorizationFilterContext(action, new List<IFilterMetadata>());
        new BmsAuthorize(keys).OnAuthorization(context);
        // Stays null when the filter lets the request through; it is set to a result only on
        // refusal.
        return context.Result;
    }

    [Fact]
    public void bms_authorize_with_extended_rights_needs_every_key()
    {
        var admin = app.createAdmin("keys1");
        // Both rights use part_id 0, so they are tied to no real part and can only reach keys1
        // through the direct administrator grants below.
        var first = app.execute("INSERT INTO allelor_extended_rights (part_id, `key`) VALUES (0, 'keys1.a')");
        var second = app.execute("INSERT INTO allelor_extended_rights (part_id, `key`) VALUES (0, 'keys1.b')");
        app.execute("INSERT INTO allelor_administrator_extended_rights (administrator_id, extended_right_id) VALUES (@admin, @first), (@admin, @second)", new { admin, first, second });
        app.createAdmin("keys2");
        // keys2 receives only keys1.a, so it holds one of the two keys the filter asks for.
        app.execute("INSERT INTO allelor_administrator_extended_rights (administrator_id, extended_right_id) VALUES (@admin, @first)", new { admin = app.scalar("SELECT id FROM allelor_administrators WHERE account='keys2'"), first });

        string[] keys = ["keys1.a", "keys1.b"];
        // The seeded admin passes even though no extended rights were granted to it.
        Assert.Null(authorizeWith(keys, app.adminToken));
        Assert.Null(authorizeWith(keys, tokenOf("keys1")));
        // Holding one of two keys is not enough: the filter sets a JsonResult whose ApiResult code
        // is "101".
        var refused = Assert.IsType<JsonResult>(authorizeWith(keys, tokenOf("keys2")));
        Assert.Equal("101", ((ApiResult)refused.Value!)["code"]);
    }

    [Fact]
    public void the_fifth_wrong_password_locks_the_account_and_each_attempt_is_recorded()
    {
        var id = app.createAdmin("lock1");
        // Four wrong attempts each give the wrong-credentials message and leave the account open.
        for (var i = 0; i < 4; i++)
        {
            Assert.Equal("账号或密码错误", app.login("lock1", "wrong".toMd5())["msg"]!.ToString());
        }
        // The fifth wrong attempt locks the account, and the correct password on the next line is
        // refused in the same way.
        Assert.Equal("账号已锁定", app.login("lock1", "wrong".toMd5())["msg"]!.ToString());
        Assert.Equal("账号已锁定", app.login("lock1", "pw-lock1".toMd5())["msg"]!.ToString());

        var statuses = app.scalar("SELECT GROUP_CONCAT(status ORDER BY id SEPARATOR '') FROM allelor_login_records WHERE administrator_id=@id", new { id });
        // Six attempts give six records: "1" for each of the four wrong passwords, then "4" for
        // the locking attempt and "4" for the correct one refused while locked.
        Assert.Equal("111144", statuses);

        // Moves the unlock time one minute into the past, so the lock has run out without waiting.
        app.execute("UPDATE allelor_administrators SET unlock_datetime = NOW() - INTERVAL 1 MINUTE WHERE id=@id", new { id });
        Assert.Equal("0", app.login("lock1", "pw-lock1".toMd5())["code"]!.ToString());
        // A successful login after the lock expires also resets error_count to 0.
        Assert.Equal("0", app.scalar("SELECT error_count FROM allelor_administrators WHERE id=@id", new { id }));
    }
}
