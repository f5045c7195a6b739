using Allelor.Core.Ioc;

namespace Allelor.Bms.Dtos;


/// <summary>
/// 登陆日志记录dto
/// </summary>
[AllelorDto]
public class LoginLogDto
{
    /// <summary>
    /// 管理员id
    /// </summary>
    public long administratorId { set; get; }

    /// <summary>
    /// 登陆ip
    /// </summary>
    public string? ip { set; get; }

    /// <summary>
    /// 登陆状态
    /// </summary>
    public string? status { set; get; }


    /// <summary>
    /// Timestamps are kept as strings, so this DTO does no date parsing or time zone conversion.
    /// </summary>
    public string? createAt { set; get; }

    public string? updateAt { set; get; }

    /// <summary>
    /// 备注
    /// </summary>
    public string? memo { set; get; }
}
