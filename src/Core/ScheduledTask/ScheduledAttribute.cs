namespace Allelor.Core.ScheduledTask;

/// <summary>
/// 定时任务: Quartz 的 cron 表达式
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ScheduledAttribute : Attribute
{
    public string cron { get; }

    public ScheduledAttribute(string cron)
    {
        this.cron = cron;
    }
}
