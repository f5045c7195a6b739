using Allelor.Core.Ioc;

namespace Allelor.Bms.Dtos;

/// <summary>
///  登陆数据传输对象
/// </summary>
[AllelorDto]
public class LoginDataDto
{
    /// <summary>
    /// 账号
    /// </summary>
    public string? account { set; get; }
    /// <summary>
    /// 密码 md5
    /// </summary>
    public string? password { set; get; }

    /// <summary>
    /// 验证码
    /// </summary>
    public string verificationCode { set; get; } = "";
}
