/*
 * Adds the BMS module to an application by passing the executing assembly to the app's register
 * call.
 */
using System.Reflection;
using Allelor.Bms.Services;
using Allelor.Core;

namespace Allelor.Bms
{
    public static class BmsExtensions
    {
        public static void addBms(this AllelorAppliction app)
        {
            app.register(Assembly.GetExecutingAssembly());
        }
    }
}
