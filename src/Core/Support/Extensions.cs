/*
 * Provides extension helpers for snake_case to camelCase names, a JObject read as a dictionary,
 * and the client IP behind proxies.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Allelor.Core.Support;

public static class Extensions
{
    /// <summary>
    /// "parent_role_id" → "parentRoleId"
    /// </summary>
    public static string toCamel(this string name)
    {
        // Empty segments from doubled or edge underscores are dropped, so "_a__b_" gives "aB".
        // Null gives "". The first segment keeps its case.
        var parts = (name ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries);
        return string.Concat(parts.Select((part, i) => i == 0 ? part : char.ToUpperInvariant(part[0]) + part.Substring(1)));
    }

    public static Dictionary<string, object> ToDictionary(this JObject jObject)
    {
        // Values stay JToken objects rather than plain .NET values.
        return jObject.Properties().ToDictionary(property => property.Name, property => (object)property.Value);
    }

    /// <summary>
    /// 客户端的真实 IP: X-Forwarded-For 的第一个地址, 否则 X-Real-IP, 否则连接的地址
    /// </summary>
    public static string getRealRemoteIpAddress(this HttpRequest request)
    {
        var forwardedFor = request.Headers["X-Forwarded-For"].ToString();
        if (!string.IsNullOrWhiteSpace(forwardedFor))
        {
            return forwardedFor.Split(',')[0].Trim();
        }
        var realIp = request.Headers["X-Real-IP"].ToString();
        if (!string.IsNullOrWhiteSpace(realIp))
        {
            return realIp.Trim();
        }
        // With neither header and no known remote address, the result is an empty string.
        return request.HttpContext.Connection.RemoteIpAddress?.ToString() ?? "";
    }
}
