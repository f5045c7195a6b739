/*
 * Bootstraps the web host and adds a property-injection layer over the standard container. The
 * constructor sets up MVC with the global exception filter and swaps in an activator, so
 * controllers are built by create too. register scans an assembly for attributed classes,
 * exception handlers and scheduled jobs. run then adds Quartz with the collected jobs, builds the
 * host and blocks. Every register call must come before run, because the service collection is
 * fixed once the host is built.
 */
using System.Reflection;
using System.Text;
using Allelor.Component.ExceptionCollection;
using Allelor.Core.Ioc;
using Allelor.Core.ScheduledTask;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Quartz;

namespace Allelor.Core;

/// <summary>
/// 应用: 创建 Web 应用, 注册程序集中的组件、服务、控制器与定时任务
/// </summary>
public class AllelorAppliction
{
    public WebApplicationBuilder builder { get; }

    private readonly IMvcBuilder mvcBuilder;

    private readonly List<(Type job, string cron)> scheduledJobs = new();

    public AllelorAppliction(string[] args)
    {
        // Makes the legacy code-page encodings available to Encoding.GetEncoding.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        builder = WebApplication.CreateBuilder(args);
        mvcBuilder = builder.Services
            .AddControllers(options => options.Filters.Add<AllelorExceptionFilter>())
            .AddNewtonsoftJson();
        // Replaces the default activator so that controllers get their [AllelorInject] and
        // [AllelorSettingValue] properties filled.
        builder.Services.AddSingleton<IControllerActivator, AllelorControllerActivator>();
        builder.Services.AddMemoryCache();
    }

    public void register(Assembly assembly)
    {
        mvcBuilder.AddApplicationPart(assembly);
        var services = builder.Services;
        foreach (var type in assembly.GetTypes().Where(type => type.IsClass && !type.IsAbstract))
        {
            // Attributes are read with inherit false, so a subclass is not registered through its
            // base class's attribute.
            var service = type.GetCustomAttribute<AllelorServiceAttribute>(false);
            if (service != null)
            {
                // Each resolution goes through create, so property injection also applies to
                // services resolved by type.
                services.Add(new ServiceDescriptor(type, sp => create(sp, type), service.lifetime));
                if (!string.IsNullOrEmpty(service.name))
                {
                    // The name becomes a key on object, which GetService(name) reads. The named
                    // and the typed registrations create separate instances even when both are
                    // Scoped.
                    services.Add(new ServiceDescriptor(typeof(object), service.name, (sp, _) => create(sp, type), service.lifetime));
                }
            }
            else if (type.IsDefined(typeof(AllelorComponentAttribute), false) || type.IsDefined(typeof(AllelorDtoAttribute), false))
            {
                services.AddScoped(type, sp => create(sp, type));
            }

            if (typeof(IAllelorExceptionCollectionHandler).IsAssignableFrom(type))
            {
                // Each handler is added as one more registration of the interface, so GetServices
                // returns all of them. The same class may also be registered above as itself.
                services.AddScoped(typeof(IAllelorExceptionCollectionHandler), sp => create(sp, type));
            }

            var scheduled = type.GetCustomAttribute<ScheduledAttribute>(false);
            // Only classes that implement IJob are scheduled. On any other class the attribute is
            // ignored.
            if (scheduled != null && typeof(IJob).IsAssignableFrom(type))
            {
                scheduledJobs.Add((type, scheduled.cron));
            }
        }
    }

    public void run()
    {
        builder.Services.AddQuartz(quartz =>
        {
            foreach (var (job, cron) in scheduledJobs)
            {
                // The job and trigger identities come from the type's full name.
                var jobKey = new JobKey(job.FullName!);
                quartz.AddJob(job, jobKey, _ => { });
                quartz.AddTrigger(trigger => trigger.ForJob(jobKey).WithIdentity(job.FullName + ".trigger").WithCronSchedule(cron));
            }
        });
        // On shutdown the scheduler waits for running jobs to finish.
        builder.Services.AddQuartzHostedService(options => options.WaitForJobsToComplete = true);
        var app = builder.Build();
        app.MapControllers();
        app.Run();
    }

    /// <summary>
    /// 创建实例并注入 [AllelorInject] 与 [AllelorSettingValue] 属性
    /// </summary>
    public static object create(IServiceProvider sp, Type type)
    {
        // Constructor arguments come from the container. Properties are injected after
        // construction, so they are still null inside the constructor.
        return inject(sp, ActivatorUtilities.CreateInstance(sp, type));
    }

    public static object inject(IServiceProvider sp, object instance)
    {
        var configuration = sp.GetRequiredService<IConfiguration>();
        // Only public, writable instance properties are considered.
        foreach (var property in instance.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite))
        {
            if (property.IsDefined(typeof(AllelorInjectAttribute), true))
            {
                // A type the container does not know leaves the property null instead of failing.
                property.SetValue(instance, sp.GetService(property.PropertyType));
            }
            var setting = property.GetCustomAttribute<AllelorSettingValueAttribute>(true);
            // A missing setting key keeps the property's initializer value. For example, jwtExpire
            // stays 120.
            var value = setting == null ? null : configuration[setting.key];
            if (value != null)
            {
                // Convert.ChangeType turns the configuration string into the property type. Text
                // such as "abc" for an int throws FormatException.
                property.SetValue(instance, Convert.ChangeType(value, property.PropertyType));
            }
        }
        return instance;
    }

    private class AllelorControllerActivator : IControllerActivator
    {
        public object Create(ControllerContext context)
        {
            return AllelorAppliction.create(context.HttpContext.RequestServices, context.ActionDescriptor.ControllerTypeInfo.AsType());
        }

        /// <summary>
        /// Controllers that implement IDisposable are disposed when MVC releases them.
        /// </summary>
        public void Release(ControllerContext context, object controller)
        {
            (controller as IDisposable)?.Dispose();
        }
    }
}
