/*
 * Resolves the DataviewService for a named dataview and attaches its definition. The definition
 * comes from CacheService or, failing that, is deserialized from the define column of
 * allelor_dataviews. A service registered under the dataview's name takes precedence over the
 * generic DataviewService.
 */
using Allelor.Core;
using Allelor.Core.Ioc;
using Allelor.Core.Services;
using Newtonsoft.Json;
using Microsoft.Extensions.DependencyInjection;

namespace Allelor.Bms.DataviewMapping
{
    [AllelorComponent]
    public class DataviewServiceFactory
    {
        [AllelorInject]
        public CacheService dataCacheService { get; set; }

        [AllelorInject]
        public DbService db { get; set; }

        [AllelorInject]
        public IServiceProvider serviceProvider { get; set; }

        public DataviewService build(string name)
        {
            DataviewService service = null;
            // A definition loaded from the database is not written back to the cache here.
            var dataview = dataCacheService.get<Dataview>(name);
            if (dataview == null)
            {
                var dataviewString = db.getValueByString("SELECT define FROM allelor_dataviews WHERE name=@name", new { name = name }) ?? "";
                if (!string.IsNullOrEmpty(dataviewString))
                {
                    dataview = JsonConvert.DeserializeObject<Dataview>(dataviewString);
                }
            }
            // The generic DataviewService is the fallback only when a definition was found.
            service = serviceProvider.GetService(name) as DataviewService;
            if (dataview != null)
            {
                if (service == null)
                    service = serviceProvider.GetService(typeof(DataviewService)) as DataviewService;

                if (service != null)
                {
                    service.dataview = dataview;
                }
            }
            // The result is null when neither a definition nor a named service exists. A named
            // service without a definition is returned with its dataview unset.
            return service;
        }

    }

}
