/*
 * Handles administrator login, token issue and request authentication. login looks the admin up
 * through BmsAdminService, checks the lock and the password, and updates the failure counter and
 * lock. Any attempt that does not throw writes one allelor_login_records row. createToken signs a
 * token carrying the admin id. authorize validates that token and copies the admin, without the
 * password, into the AdminDto resolved for the request. One jwtKey both signs and validates
 * tokens, so changing it voids every issued token.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Allelor.Bms.Dtos;
using Allelor.Core.Ioc;
using Allelor.Core.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;

namespace Allelor.Bms.Services;

/// <summary>
/// 登录、令牌与认证
/// </summary>
[AllelorComponent]
public class BmsLoginService
{
    /// <summary>
    /// 连续输错这么多次后锁定
    /// </summary>
    private const int MAX_ERROR_COUNT = 5;

    /// <summary>
    /// Lock length in minutes, written as unlock_datetime when the failure limit is reached.
    /// </summary>
    private const int LOCK_MINUTES = 30;

    [AllelorInject]
    public DbService db { get; set; }

    [AllelorInject]
    public BmsAdminService bmsAdminService { get; set; }

    /// <summary>
    /// login fills these fields and copies them into the login record row.
    /// </summary>
    [AllelorInject]
    public LoginLogDto loginLog { get; set; }

    [AllelorSettingValue("allelor:jwt:key")]
    public string jwtKey { get; set; }

    /// <summary>
    /// Token lifetime in minutes. It stays 120 unless configured.
    /// </summary>
    [AllelorSettingValue("allelor:jwt:expire")]
    public int jwtExpire { get; set; } = 120;

    public LoginResultDto login(LoginDataDto data, string ip)
    {
        // Starts with the generic failure text, so an unknown account and a wrong password get the
        // same message.
        var result = new LoginResultDto { message = "账号或密码错误" };
        // An empty account skips the lookup and is handled like an unknown one.
        var admin = string.IsNullOrEmpty(data.account) ? null : bmsAdminService.getAdminByAccount(data.account);
        loginLog.ip = ip;
        loginLog.status = "1";
        // Unknown accounts are logged with administrator id 0.
        loginLog.administratorId = admin?.id ?? 0;
        // The account counts as locked only while is_lock is "1" and unlock_datetime parses to a
        // future time. A lock whose time has passed, or that does not parse, falls through to the
        // password check.
        var locked = admin?.isLock == "1" && DateTime.TryParse(admin.unlockDatetime, out var unlockAt) && unlockAt > DateTime.Now;
        // A still-locked account is refused without checking the password and without counting the
        // attempt.
        if (locked)
        {
            result.message = "账号已锁定";
            loginLog.status = "4";
        }
        else if (admin != null && string.Equals(admin.password, data.password, StringComparison.OrdinalIgnoreCase))
        {
            // A correct password clears the counter and any lock, whether expired or not.
            db.execute("UPDATE allelor_administrators SET error_count=0, is_lock='0', unlock_datetime=NULL WHERE id=@id", new { admin.id });
            // The hash is cleared before the DTO goes back to the caller.
            admin.password = null;
            result.adminData = admin;
            result.message = "";
            loginLog.status = "0";
        }
        else if (admin != null)
        {
            // 锁定已过期的账号重新计数
            var errorCount = (admin.isLock == "1" ? 0 : admin.errorCount) + 1;
            // Example: with 4 failures stored and no lock, this attempt makes 5 and locks the
            // account for LOCK_MINUTES. After an expired lock the count restarts at 1.
            var isLock = errorCount >= MAX_ERROR_COUNT;
            db.execute("UPDATE allelor_administrators SET error_count=@errorCount, is_lock=@isLock, unlock_datetime=@unlockAt WHERE id=@id",
                new { errorCount, isLock = isLock ? "1" : "0", unlockAt = isLock ? DateTime.Now.AddMinutes(LOCK_MINUTES) : (DateTime?)null, admin.id });
            if (isLock)
            {
                result.message = "账号已锁定";
                loginLog.status = "4";
            }
        }
        // Status values written: 0 success, 1 failure, 4 locked. memo is the message shown, and it
        // is empty on success.
        loginLog.memo = result.message;
        db.insert("allelor_login_records", new Dictionary<string, object>
        {
            ["administrator_id"] = loginLog.administratorId,
            ["ip"] = loginLog.ip,
            ["status"] = loginLog.status,
            ["memo"] = loginLog.memo,
            ["created_at"] = DateTime.Now,
        });
        return result;
    }

    /// <summary>
    /// JWT (HS256), claim "aid" 为管理员 id
    /// </summary>
    public string createToken(AdminDto admin)
    {
        // Only the aid claim and an expiry are set, with no issuer or audience, which matches what
        // authorize skips validating.
        var token = new JwtSecurityToken(
            claims: new[] { new Claim("aid", admin.id.ToString()) },
            expires: DateTime.UtcNow.AddMinutes(jwtExpire),
            signingCredentials: new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwtKey)), SecurityAlgorithms.HmacSha256));
        return new JwtSecurityTokenHandler().WriteToken(token);
    }

    /// <summary>
    /// 验证 authorization 头的令牌, 并把管理员复制到本次请求的 AdminDto
    /// </summary>
    public bool authorize(HttpContext context)
    {
        var token = context.Request.Headers["authorization"].ToString();
        // The Bearer prefix is optional, and a bare token in the header is accepted as well.
        if (token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            token = token.Substring("Bearer ".Length);
        }
        if (string.IsNullOrWhiteSpace(token))
        {
            return false;
        }
        try
        {
            // MapInboundClaims is off so the claim keeps the name aid. The signature and lifetime
            // are checked with the same key createToken uses.
            var principal = new JwtSecurityTokenHandler { MapInboundClaims = false }.ValidateToken(token.Trim(), new TokenValidationParameters
            {
                ValidateIssuer = false,
                ValidateAudience = false,
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwtKey)),
            }, out _);
            // The admin is reloaded on every request, so a deleted or invalidated account is
            // refused even while its token is unexpired. A non-numeric aid throws FormatException,
            // which is caught below.
            var admin = bmsAdminService.getAdmin(long.Parse(principal.FindFirst("aid")!.Value));
            // If no AdminDto can be resolved for the request, the request is refused.
            var requestAdmin = context.RequestServices.GetService(typeof(AdminDto)) as AdminDto;
            if (admin == null || requestAdmin == null)
            {
                return false;
            }
            // Copies values into the request's existing instance rather than replacing it, so
            // anything already holding that instance sees the signed-in admin.
            foreach (var property in typeof(AdminDto).GetProperties().Where(p => p.Name != nameof(AdminDto.password)))
            {
                property.SetValue(requestAdmin, property.GetValue(admin));
            }
            return true;
        }
        catch (Exception e) when (e is SecurityTokenException or ArgumentException or FormatException)
        {
            // Invalid, expired or malformed tokens end here. Other exceptions, such as database
            // failures, propagate.
            return false;
        }
    }
}
