/*
 * Passes each exception that escapes a controller action to every registered collection handler.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace Allelor.Component.ExceptionCollection;

/// <summary>
/// 全局异常过滤器: 把异常交给每个 IAllelorExceptionCollectionHandler, 响应仍由 ASP.NET Core 生成
/// </summary>
public class AllelorExceptionFilter : IAsyncExceptionFilter
{
    public async Task OnExceptionAsync(ExceptionContext context)
    {
        var exceptionContext = new AllelorExceptionContext { exception = context.Exception };
        // Handlers run one at a time in registration order. If one throws, the later ones are
        // skipped.
        foreach (var handler in context.HttpContext.RequestServices.GetServices<IAllelorExceptionCollectionHandler>())
        {
            await handler.handler(exceptionContext);
        }
    }
}
