using Allelor.Core.Services;
using Allelor.Core.Ioc;
using Allelor.Core.Support;

namespace Allelor.Bms.DataviewMapping
{
    public delegate Action<List<Dictionary<string, object>>, List<string>> ExportDataAction(string fileName, List<string> titles);
}
