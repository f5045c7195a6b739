/*
 * Gives typed read access to the shared memory cache.
 */
using Allelor.Core.Ioc;
using Microsoft.Extensions.Caching.Memory;

namespace Allelor.Core.Services;

/// <summary>
/// 内存缓存
/// </summary>
[AllelorComponent]
public class CacheService
{
    [AllelorInject]
    public IMemoryCache memoryCache { get; set; }

    public T get<T>(string key)
    {
        // A missing key returns default(T), such as null or 0.
        return memoryCache.TryGetValue(key, out T value) ? value : default;
    }
}
