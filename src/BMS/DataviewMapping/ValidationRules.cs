/*
 * Holds one form column validation rule, which carries only a required text.
 */
namespace Allelor.Bms.DataviewMapping
{
    public class ValidationRules
    {
        public string required = "";
       
    }
}
