/*
 * Reads administrators and manages their passwords, roles, extended rights and subordinate
 * administrators, all through the injected DbService. findAdmin is the only reader of an
 * administrator row. getAdmin and getAdminByAccount pass it a WHERE fragment, and the password,
 * rights and subordinate methods take the AdminDto it returns. modifyPassword stores passwords as
 * lowercase MD5 hex. The mailed reset puts the update and the mail in one transaction, so a failed
 * send keeps the old password. Super administrators, whose isSuper is "1", skip the rights and
 * subordinate filters.
 */
using System.Security.Cryptography;
using Allelor.Bms.Dtos;
using Allelor.Core.Ioc;
using Allelor.Core.Services;
using Allelor.Core.Support.Security;
using Allelor.Mod.Bms.Services;
using Newtonsoft.Json;

namespace Allelor.Bms.Services;

/// <summary>
/// 管理员: 密码、角色、扩展权限与下级管理员
/// </summary>
[AllelorComponent]
public class BmsAdminService
{
    [AllelorInject]
    public DbService db { get; set; }

    [AllelorInject]
    public EmailService emailService { get; set; }

    /// <summary>
    /// 一个有效且未删除的管理员 (含密码), 没有时为 null
    /// </summary>
    private AdminDto findAdmin(string where, object param)
    {
        // The caller's fragment is wrapped in parentheses so that an OR inside it, as in
        // getAdminByAccount, stays bound by the valid and is_delete checks. The aliases turn
        // column names into the camelCase names the DTO is filled by.
        var row = db.query($@"SELECT id, account, email, password, nick_name AS nickName, avatar_path AS avatarPath,
                error_count AS errorCount, is_lock AS isLock, unlock_datetime AS unlockDatetime, is_super AS isSuper
            FROM allelor_administrators WHERE valid=1 AND is_delete=0 AND ({where})", param).FirstOrDefault();
        // Round-trips the row dictionary through JSON to fill AdminDto by matching names. Only the
        // first row returned is used.
        return row == null ? null : JsonConvert.DeserializeObject<AdminDto>(JsonConvert.SerializeObject(row));
    }

    public AdminDto getAdmin(long id)
    {
        return findAdmin("id=@id", new { id });
    }

    /// <summary>
    /// 按账号或邮箱
    /// </summary>
    public AdminDto getAdminByAccount(string account)
    {
        // The same text is tried both as account and as email. If several rows match, findAdmin
        // keeps the first one returned.
        return findAdmin("account=@account OR email=@account", new { account });
    }

    /// <summary>
    /// 8 位随机字母与数字
    /// </summary>
    public string createPassword()
    {
        // Draws 8 characters with a cryptographic generator from 56 symbols, which leave out l, o,
        // I, O, 0 and 1.
        return RandomNumberGenerator.GetString("abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789", 8);
    }

    public void modifyPassword(AdminDto admin, string password)
    {
        // A null or empty password is rejected before the database is touched.
        if (string.IsNullOrEmpty(password))
        {
            throw new Exception("密码不能为空");
        }
        // Stores the lowercase MD5 hex of the plain text. login compares this column with the
        // submitted value, ignoring case.
        db.execute("UPDATE allelor_administrators SET password=@password, updated_at=NOW() WHERE id=@id", new { password = password.toMd5().ToLower(), admin.id });
    }

    /// <summary>
    /// 忘记密码: 按账号或邮箱生成新密码并发送到邮箱
    /// </summary>
    public void resetPassword(string account)
    {
        var admin = getAdminByAccount(account) ?? throw new Exception("账号不存在");
        var password = createPassword();
        // The update and the mail share one transaction. If send throws, the rollback below
        // restores the old password, so nobody is left with a password that was never delivered.
        db.beginTransaction();
        try
        {
            modifyPassword(admin, password);
            emailService.send(admin.email!, "重置密码", $"<div>您的新密码为:<b>{password}</b></div>");
            db.commitTransaction();
        }
        catch
        {
            db.rollBackTransaction();
            throw;
        }
    }

    /// <summary>
    /// Admin-side reset: no mail is sent, and the new plain password is returned for the caller to
    /// hand on. Only one statement runs, so no transaction is opened.
    /// </summary>
    public string resetPassword(long id)
    {
        var admin = getAdmin(id) ?? throw new Exception("账号不存在");
        var password = createPassword();
        modifyPassword(admin, password);
        return password;
    }

    public List<Dictionary<string, object>> getAdminRoles(AdminDto admin)
    {
        // Lists only roles that are valid and not deleted. parentId is the column getChildAdmin
        // matches against.
        return db.query(@"SELECT r.id, r.`desc`, r.parent_role_id AS parentId FROM allelor_roles r
            JOIN allelor_administrator_roles ar ON ar.role_id = r.id
            WHERE ar.administrator_id=@id AND r.valid=1 AND r.is_delete=0", new { admin.id });
    }

    /// <summary>
    /// 扩展权限 (id, partId, key): 自己的与角色的; 超管拥有全部
    /// </summary>
    public List<Dictionary<string, object>> getAdminExtended(AdminDto admin)
    {
        var sql = "SELECT id, part_id AS partId, `key` FROM allelor_extended_rights";
        // isSuper is compared as the string "1". Any other value, including null, takes the
        // filtered path.
        if (admin.isSuper != "1")
        {
            // Unites the rights granted directly to the administrator with the rights granted to
            // any of the administrator's roles.
            sql += @" WHERE id IN (SELECT extended_right_id FROM allelor_administrator_extended_rights WHERE administrator_id=@id)
                OR id IN (SELECT extended_right_id FROM allelor_role_extended_rights
                    WHERE role_id IN (SELECT role_id FROM allelor_administrator_roles WHERE administrator_id=@id))";
        }
        return db.query(sql, new { admin.id });
    }

    public List<Dictionary<string, object>> getAdminExtended(AdminDto admin, string[] keys)
    {
        // Keeps rights whose key is in keys, and only the first of several rights sharing a key.
        // Example: keys ["a"] with two rows keyed "a" (one direct, one from a role) yields one
        // row.
        return getAdminExtended(admin).Where(right => keys.Contains(right["key"]?.ToString()))
            .DistinctBy(right => right["key"]?.ToString()).ToList();
    }

    /// <summary>
    /// 下级管理员: 持有以本管理员的角色为父角色的角色; 超管可见全部
    /// </summary>
    public Dictionary<string, object> getChildAdmin(AdminDto admin, string pageNo, string recCount)
    {
        var sql = "SELECT id, account, email, nick_name AS nickName, avatar_path AS avatarPath FROM allelor_administrators WHERE is_delete=0";
        // Non-super admins see admins holding a role whose parent is one of their own roles.
        // Deleted admins are hidden, but unlike in findAdmin, the valid flag is not filtered.
        if (admin.isSuper != "1")
        {
            sql += @" AND id IN (SELECT ar.administrator_id FROM allelor_administrator_roles ar
                JOIN allelor_roles r ON r.id = ar.role_id
                WHERE r.parent_role_id IN (SELECT role_id FROM allelor_administrator_roles WHERE administrator_id=@id))";
        }
        // int.Parse throws FormatException on a non-numeric page number or size. ORDER BY id keeps
        // pages stable: pageNo 2 with recCount 10 returns rows 11 to 20.
        var data = db.queryPageList(sql + " ORDER BY id", int.Parse(pageNo), int.Parse(recCount), out var total, new { admin.id });
        // In the result, recCount is the total across all pages, not the page size that came in
        // under the same name.
        return new Dictionary<string, object> { ["data"] = data, ["recCount"] = total };
    }
}
