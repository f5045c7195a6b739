/*
 * Defines the contract AllelorExceptionFilter calls for each collector, and the context carrying
 * the caught exception.
 */
namespace Allelor.Component.ExceptionCollection;

/// <summary>
/// 异常收集: 控制器动作抛出的每个异常都交给所有的实现
/// </summary>
public interface IAllelorExceptionCollectionHandler
{
    Task handler(AllelorExceptionContext context);
}

public class AllelorExceptionContext
{
    public Exception exception { get; set; }
}
