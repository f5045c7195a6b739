/*
 * Takes an export file name and header titles and returns the callback that exportData feeds each
 * row batch.
 */
namespace Allelor.Bms.DataviewMapping
{
    public delegate Action<List<Dictionary<string, object>>, List<string>> ExportDataAction(string fileName, List<string> titles);
}
