/*
 * Quartz job that runs daily at 01:00:00, as set by the cron expression. It deletes rows older
 * than 30 days from the login-record, system-log and operate-log tables, then prints a console
 * note.
 */
using System;
using System.Threading.Tasks;
using Allelor.Core.Ioc;
using Allelor.Core.ScheduledTask;
using Allelor.Core.Services;
using Quartz;

namespace Allelor.BMS.ScheduledTask;

[AllelorComponent]
[Scheduled("0 0 1 * * ?")]
public class ClearLogTask:IJob
{
    [AllelorInject]
    public DbService db { get; set; }


    Task IJob.Execute(IJobExecutionContext context)
    {
        // TIMESTAMPDIFF counts whole days, so a row 30 days old is kept and one 31 days old is
        // deleted.
        db.execute("delete from allelor_login_records where TIMESTAMPDIFF(day,created_at,now()) >30");
        db.execute("delete from allelor_sys_logs where TIMESTAMPDIFF(day,created_at,now()) >30");
        db.execute("delete from allelor_sys_operate_logs where TIMESTAMPDIFF(day,created_at,now()) >30");


        Console.WriteLine("日志清理");
        return Task.CompletedTask;
    }
}
