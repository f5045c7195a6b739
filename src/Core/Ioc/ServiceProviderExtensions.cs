/*
 * Looks up services registered by name through AllelorServiceAttribute.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Allelor.Core.Ioc;

public static class ServiceProviderExtensions
{
    /// <summary>
    /// 按 [AllelorService(name)] 的名称获取服务, 未注册时为 null
    /// </summary>
    public static object GetService(this IServiceProvider serviceProvider, string name)
    {
        // A provider without keyed-service support gives null instead of throwing.
        return (serviceProvider as IKeyedServiceProvider)?.GetKeyedService(typeof(object), name);
    }
}
