/*
 * Builds the JSON envelope endpoints return. It is a dictionary so that extra top-level keys can
 * be added.
 */
namespace Allelor.Core.Support;

/// <summary>
/// 接口返回结果: {"code", "msg", "data"} 以及 addData 加入的顶层字段
/// </summary>
public class ApiResult : Dictionary<string, object>
{
    public static ApiResult toSuccess()
    {
        return toSuccess(null);
    }

    public static ApiResult toSuccess(object data)
    {
        // Code "0" means success. toFail defaults to "1", and other codes, such as "2" for a bad
        // sign, are passed explicitly.
        return new ApiResult { ["code"] = "0", ["msg"] = "success", ["data"] = data };
    }

    public static ApiResult toFail(string msg)
    {
        return toFail("1", msg);
    }

    public static ApiResult toFail(string code, string msg)
    {
        return new ApiResult { ["code"] = code, ["msg"] = msg, ["data"] = null };
    }

    public ApiResult addData(string key, object value)
    {
        // Overwrites any existing key, even code or msg, and returns this for chaining.
        this[key] = value;
        return this;
    }
}
