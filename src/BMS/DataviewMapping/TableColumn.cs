/*
 * Extends DataColumn with list-table layout, width and alignment, and exports only the values that
 * differ from their defaults.
 */
namespace Allelor.Bms.DataviewMapping
{
    public class TableColumn : DataColumn
    {
        public string width = "";
        public string align = "center";

        public TableColumn setWidth(string width)
        {
            this.width = width;
            return this;
        }

        /// <summary>
        /// Because `new` hides the base export, a call through a DataColumn reference gets the base
        /// output. Width is omitted when empty or "auto", and align when empty or "center".
        /// </summary>
        public new Dictionary<string, object> export()
        {
            var col = base.export();
            if (width != "" && width != "auto")
            {
                col.Add("width", width);
            }
            if (align != "" && align != "center")
            {
                col.Add("align", align);
            }
            return col;
        }
    }
}
