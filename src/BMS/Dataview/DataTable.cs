/*
 * List-view definition built on BasData that holds filter columns, display columns and a sql
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Allelor.Bms.Dataview
{
    public class DataTable : BasData
    {
        public List<DataColumn> filters = new List<DataColumn>();
        public List<TableColumn> columns = new List<TableColumn>();
        public string sql;

        /// <summary>
        /// Keys are added only when non-empty, so an absent key means nothing was set. Filters are
        /// exported through DataColumn.export under "filterColumns", and columns through
        /// TableColumn.export.
        /// </summary>
        public Dictionary<string, object> export()
        {
            Dictionary<string, object> map = new Dictionary<string, object>();
            
            if (!string.IsNullOrEmpty(title))
            {
               
                map.Add("title", title);
            }
            if (filters.Count() > 0)
            {
                map.Add("filterColumns", filters.Select(col=>col.export()).ToList());
            }
            if (columns.Count() > 0)
            {
                map.Add("columns", columns.Select(col => col.export()).ToList());
            }
            return map;
        }

    }
}
