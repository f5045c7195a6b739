/*
 * Drives the running app through the shared fixture. It uploads multipart files as the admin and
 * reads the stored bytes back from disk, and checks the database table and field descriptions. It
 * seeds old log rows and fires the log-clearing job through the Quartz scheduler. It also captures
 * console output to see an action's exception being logged.
 */
using System.Net.Http.Headers;
using System.Text;
using Allelor.BMS.ScheduledTask;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Quartz;
using Xunit;

namespace Allelor.Tests;

/// <summary>
/// The server jobs (upload, database tables and fields), the scheduled log clearing and the exception collection.
/// </summary>
[Collection("app")]
public class ServerTests(AppFixture app)
{
    /// <summary>
    /// Sends the bytes as the "file" part with an octet-stream type and the flag as a text field,
    /// then returns the parsed JSON reply.
    /// </summary>
    private JObject upload(string fileName, byte[] content, string isRandomFileName)
    {
        var form = new MultipartFormDataContent();
        var file = new ByteArrayContent(content);
        file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        form.Add(file, "file", fileName);
        form.Add(new StringContent(isRandomFileName), "isRandomFileName");
        return app.send(app.request(HttpMethod.Post, "server/upload", form, app.adminToken));
    }

    /// <summary>
    /// Falls back to the content root when no web root is set. The leading slash is trimmed because
    /// Path.Combine would otherwise treat "/uploads/..." as rooted and drop the root.
    /// </summary>
    private static string storedFile(IWebHostEnvironment environment, string path)
    {
        var root = string.IsNullOrEmpty(environment.WebRootPath) ? environment.ContentRootPath : environment.WebRootPath;
        return Path.Combine(root, path.TrimStart('/'));
    }

    [Fact]
    public void upload_stores_the_file_under_the_date_and_returns_its_path()
    {
        var environment = app.Services.GetRequiredService<IWebHostEnvironment>();
        var path = upload("note.txt", Encoding.UTF8.GetBytes("hello"), "0")["path"]!.ToString();
        // Flag "0" keeps the original name under a local-date folder formatted yyyy/MM/dd.
        Assert.Equal($"/uploads/{DateTime.Now:yyyy/MM/dd}/note.txt", path);
        Assert.Equal("hello", File.ReadAllText(storedFile(environment, path)));

        var random = upload("note.txt", Encoding.UTF8.GetBytes("random"), "1")["path"]!.ToString();
        // Flag "1" replaces the name with 36 lowercase hex-and-dash characters (GUID format) but
        // keeps the ".txt" suffix.
        Assert.Matches("/[0-9a-f-]{36}\\.txt$", random);
        Assert.Equal("random", File.ReadAllText(storedFile(environment, random)));
    }

    [Fact]
    public void upload_refuses_a_suffix_not_allowed_and_a_file_too_big()
    {
        Assert.Equal("违法上传！", upload("tool.exe", [1, 2, 3], "0")["msg"]!.ToString());
        // 51 × 1024 × 1024 = 53,477,376 zero bytes, chosen to exceed the upload size limit.
        Assert.Equal("超过最大允许上传的文件大小！", upload("big.txt", new byte[51 * 1024 * 1024], "0")["msg"]!.ToString());
    }

    [Fact]
    public void db_tables_and_fields_describe_the_programs_database()
    {
        var tables = app.call(HttpMethod.Get, "server/db/tables")["data"]!;
        Assert.Equal("系统管理员", tables.Single(table => table["name"]!.ToString() == "allelor_administrators")["desc"]!.ToString());

        var fields = app.call(HttpMethod.Get, "server/db/allelor_roles/fields")["data"]!;
        // Field flags come back as the strings "1" and "0".
        Assert.Equal("1", fields.Single(field => field["name"]!.ToString() == "id")["primary"]!.ToString());
        Assert.Equal("0", fields.Single(field => field["name"]!.ToString() == "parent_role_id")["required"]!.ToString());
    }

    [Fact]
    public void clear_log_task_is_scheduled_daily_at_one_and_deletes_logs_older_than_30_days()
    {
        string[] tables = ["allelor_login_records", "allelor_sys_logs", "allelor_sys_operate_logs"];
        foreach (var table in tables)
        {
            // Each table gets one row 31 days old and one 29 days old, one on each side of the
            // 30-day cutoff.
            app.execute($"INSERT INTO {table} (created_at) VALUES (NOW() - INTERVAL 31 DAY), (NOW() - INTERVAL 29 DAY)");
        }

        var scheduler = app.Services.GetRequiredService<ISchedulerFactory>().GetScheduler().Result;
        // The job is keyed by the task type's full name and must have exactly one cron trigger.
        var jobKey = new JobKey(typeof(ClearLogTask).FullName!);
        var trigger = Assert.IsAssignableFrom<ICronTrigger>(Assert.Single(scheduler.GetTriggersOfJob(jobKey).Result));
        // Quartz cron fields are second 0, minute 0, hour 1, every day; "?" leaves day-of-week
        // unset.
        Assert.Equal("0 0 1 * * ?", trigger.CronExpressionString);

        // TriggerJob only schedules the run, so the loop below polls for its effect.
        scheduler.TriggerJob(jobKey).Wait();
        var oldRows = () => tables.Sum(table => int.Parse(app.scalar($"SELECT COUNT(*) FROM {table} WHERE created_at < NOW() - INTERVAL 30 DAY")!));
        // Polls at most 100 times at 100 ms, about 10 seconds.
        for (var i = 0; i < 100 && oldRows() > 0; i++)
        {
            Thread.Sleep(100);
        }
        Assert.Equal(0, oldRows());
        // A non-zero count older than 28 days proves the 29-day rows survived.
        Assert.All(tables, table => Assert.NotEqual("0", app.scalar($"SELECT COUNT(*) FROM {table} WHERE created_at < NOW() - INTERVAL 28 DAY")));
    }

    [Fact]
    public void an_exception_in_an_action_reaches_exception_logging()
    {
        // Output is restored in finally, so a failed request doesn't leave later tests writing to
        // the capture.
        var console = Console.Out;
        var captured = new StringWriter();
        Console.SetOut(captured);
        try
        {
            Assert.False(app.raw(HttpMethod.Get, "server/data/sysRolesMan/999999").IsSuccessStatusCode);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("在这里记录错误日志:System.ArgumentOutOfRangeException", captured.ToString());
    }
}
