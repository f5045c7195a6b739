/*
 * Integration tests that send requests through the shared AppFixture and read the code and msg of
 * the JSON envelope. They cover a login round trip, the config endpoint, and the refusal codes for
 * the whitelist (3), the sign (2) and the token (101).
 */
using Xunit;

namespace Allelor.Tests;

/// <summary>
/// Login, app/config and the three refusals that guard every route.
/// </summary>
[Collection("app")]
public class AccessTests(AppFixture app)
{
    [Fact]
    public void login_with_the_seed_account_gives_a_token_and_a_wrong_password_fails()
    {
        // Sends the seed hash in uppercase, which passes because login compares hashes ignoring
        // case.
        var result = app.login("admin", AppFixture.SEED_PASSWORD_MD5.ToUpper());
        Assert.Equal("0", result["code"]!.ToString());
        Assert.Equal("超级管理员", result["data"]!["nickName"]!.ToString());
        Assert.False(string.IsNullOrEmpty(result["token"]?.ToString()));

        // Thirty-two zeros have the length of an MD5 hex hash but do not match the password.
        var wrong = app.login("admin", "0".PadLeft(32, '0'));
        Assert.Equal("1", wrong["code"]!.ToString());
        Assert.Equal("账号或密码错误", wrong["msg"]!.ToString());
        // An unknown account gets the same message as a wrong password.
        Assert.Equal("账号或密码错误", app.login("nobody", AppFixture.SEED_PASSWORD_MD5)["msg"]!.ToString());
    }

    [Fact]
    public void app_config_returns_the_backstage_settings()
    {
        var result = app.send(HttpMethod.Get, "app/config");
        Assert.Equal("0", result["code"]!.ToString());
        Assert.False(string.IsNullOrEmpty(result["data"]!["title"]?.ToString()));
    }

    [Fact]
    public void an_ip_outside_a_non_empty_whitelist_is_refused()
    {
        // One listed address makes the whitelist non-empty, so other addresses are refused.
        // finally deletes the row so later tests see an empty list.
        var id = app.execute("INSERT INTO allelor_ip_whitelists (type, ip) VALUES ('0', '127.0.0.1')");
        try
        {
            var outside = app.request(HttpMethod.Get, "app/config");
            outside.Headers.Add("X-Forwarded-For", "127.0.0.2, 127.0.0.1");
            Assert.Equal("3", app.send(outside)["code"]!.ToString());

            var inside = app.request(HttpMethod.Get, "app/config");
            // Without X-Forwarded-For, X-Real-IP decides.
            inside.Headers.Add("X-Real-IP", "127.0.0.1");
            Assert.Equal("0", app.send(inside)["code"]!.ToString());
        }
        finally
        {
            app.execute("DELETE FROM allelor_ip_whitelists WHERE id=@id", new { id });
        }
    }

    [Fact]
    public void a_bad_or_missing_sign_is_refused()
    {
        var bad = app.request(HttpMethod.Get, "app/config");
        // Removing before adding replaces any sign already on the request.
        bad.Headers.Remove("sign");
        bad.Headers.Add("sign", "0".PadLeft(32, '0'));
        Assert.Equal("2", app.send(bad)["code"]!.ToString());

        var missing = app.request(HttpMethod.Get, "app/config");
        // With neither header, the request fails the empty timestamp check.
        missing.Headers.Remove("timestamp");
        missing.Headers.Remove("sign");
        Assert.Equal("2", app.send(missing)["code"]!.ToString());
    }

    [Fact]
    public void a_missing_or_forged_token_is_refused()
    {
        // Sends no token, then a token with one extra character, then a valid token with the
        // Bearer prefix.
        Assert.Equal("101", app.send(HttpMethod.Post, "admin/roles")["code"]!.ToString());
        Assert.Equal("101", app.send(HttpMethod.Post, "admin/roles", null, app.adminToken + "x")["code"]!.ToString());
        Assert.Equal("0", app.send(HttpMethod.Post, "admin/roles", null, "Bearer " + app.adminToken)["code"]!.ToString());
    }
}
