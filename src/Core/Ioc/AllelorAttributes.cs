/*
 * Defines the marker attributes that register and inject read to decide how a class is registered
 * and which properties get values from the container or from configuration.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Allelor.Core.Ioc;

/// <summary>
/// 组件: 每个请求一个实例
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class AllelorComponentAttribute : Attribute { }

/// <summary>
/// 数据传输对象: 每个请求一个实例
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class AllelorDtoAttribute : Attribute { }

/// <summary>
/// 服务: 可按名称获取, 默认每次一个新实例
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class AllelorServiceAttribute : Attribute
{
    public string name { get; }
    public ServiceLifetime lifetime { get; } = ServiceLifetime.Transient;

    /// <summary>
    /// Each constructor sets one field only. A named service keeps the Transient lifetime. A
    /// lifetime-only service has a null name, so register adds no keyed registration for it.
    /// </summary>
    public AllelorServiceAttribute(string name)
    {
        this.name = name;
    }

    public AllelorServiceAttribute(ServiceLifetime lifetime)
    {
        this.lifetime = lifetime;
    }
}

/// <summary>
/// 属性注入: 从容器取值
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class AllelorInjectAttribute : Attribute { }

/// <summary>
/// 属性注入: 从配置取值, 未配置时保留初始值
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class AllelorSettingValueAttribute : Attribute
{
    public string key { get; }

    /// <summary>
    /// key is a configuration path with colon separators, such as allelor:jwt:key. A key with no
    /// value leaves the property untouched.
    /// </summary>
    public AllelorSettingValueAttribute(string key)
    {
        this.key = key;
    }
}
