/*
 * Extends DataColumn with form-only settings: validation rules, a required flag, help text, and
 * the joined dataview whose child rows are edited with the form. DataviewService.save reads the
 * value of a join column as a JSON change list. The fluent setters change this instance and return
 * it.
 */
namespace Allelor.Bms.DataviewMapping
{
    public class FormColumn : DataColumn
    {
        public List<ValidationRules> rules = new List<ValidationRules>();
        public bool required = true;
        public string helpMsg;

        public string joinDataviewName = "";

        public FormColumn setRequired(bool required = true)
        {
            this.required = required;
            return this;
        }

        public FormColumn setJoinDataviewName(string joinDataviewName)
        {
            this.joinDataviewName = joinDataviewName;
            return this;
        }

        /// <summary>
        /// Because `new` hides the base export, a call through a DataColumn reference gets the base
        /// output without these keys. Optional keys are added only when set, and required appears
        /// only when true.
        /// </summary>
        public new Dictionary<string, object> export()
        {
            var col = base.export();
            if (!string.IsNullOrEmpty(helpMsg))
            {
                col.Add("helpMsg", helpMsg!);
            }
            if (rules != null && rules.Count() > 0)
            {
                col.Add("rules", rules);
            }
            if (required == true)
            {
                col.Add("required", required);
            }
            if (!string.IsNullOrEmpty(joinDataviewName))
            {
                col.Add("joinDataviewName", joinDataviewName!);
            }
            return col;
        }
    }
}
