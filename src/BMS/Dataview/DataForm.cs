/*
 * Form definition built on BasData. Its export returns title when non-empty and, when there is at
 * least one column, a list of each FormColumn's own export result under "columns".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Allelor.Bms.Dataview
{
    public class DataForm: BasData
    {
        public List<FormColumn> columns = new List<FormColumn>();

        public Dictionary<string, object> export()
        {
            Dictionary<string, object> map = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(title))
            {

                map.Add("title", title);
            }
            if (columns.Count()>0)
            {
                map.Add("columns", columns.Select(col => col.export()).ToList());
            }
            return map;
        }

    }
}
