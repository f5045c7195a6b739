using Allelor.Core.Ioc;

namespace Allelor.Bms.Dtos;

[AllelorDto]
public class AdminDto
{
    /// <summary>
    /// id
    /// </summary>
    public long id { set; get; }

    /// <summary>
    /// 账号
    /// </summary>
    public string? account { get; set; }

    /// <summary>
    /// 邮箱地址
    /// </summary>
    public string? email { get; set; }

    /// <summary>
    /// 管理密码
    /// </summary>
    public string? password { get; set; }

    /// <summary>
    /// 昵称
    /// </summary>
    public string? nickName { get; set; }

    /// <summary>
    /// 头像的保存路径
    /// </summary>
    public string? avatarPath { get; set; }
    public int errorCount { set; get; }

    public string? isLock { set; get; }

    public string? unlockDatetime { set; get; }

    /// <summary>
    /// Defaults to "0". AdminManDvService.save compares against "0" to decide whether the operator
    /// may set the super flag.
    /// </summary>
    public string isSuper { set; get; } = "0";
}
