using Allelor.Core.Ioc;

namespace Allelor.Bms.Dtos;

/// <summary>
///  登陆返回结果
/// </summary>
[AllelorDto]
public class LoginResultDto
{
    /// <summary>
    /// 管理员数据
    /// </summary>
    public AdminDto? adminData { set; get; }

    /// <summary>
    /// 有用户名或密码错误
    /// </summary>
    public string? message { set; get; } = "登录失败";

}
