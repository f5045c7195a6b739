/*
 * Configures a dataview over IP whitelist entries. Type "0" is the only type defined here: the
 * list maps it to "登录白名单" through a display dictionary. The form offers it as the single select
 * option and default.
 */
using Allelor.Bms.DataviewMapping;
using Allelor.Core.Ioc;
using Newtonsoft.Json.Linq;

namespace Allelor.Bms.Dataviews;

[AllelorService("allelorIpWhitelistsDvService")]
public class IpWhitelistsDvService : DataviewService
{

    
    public IpWhitelistsDvService()
    {

        dataview = new Dataview();
        dataview.table.title = "IP白名单管理";
        dataview.table.name = "allelor_ip_whitelists";
        dataview.table.alias = "a";
        dataview.table.addColumn("id","id").setPrimary();
        dataview.table.addColumn("type", "名单类型").setComponent("AllelorTextView",new {dict = new JObject(new JProperty("0","登录白名单"))});
        dataview.table.addColumn("ip","允许操作的ip");


        dataview.form.title =  "IP白名单管理";
        dataview.form.name =  "allelor_ip_whitelists";
        dataview.form.addColumn("id","id").setPrimary();
        // Sets the defaultValue property directly on the column returned by setComponent, so a new
        // entry starts with type "0".
        dataview.form.addColumn("type","名单类型").setComponent("AllelorSelect",new {dict = new[]{new {k="0",v="登录白名单"}}}).defaultValue = "0";
        dataview.form.addColumn("ip","允许操作的ip");




    }
}
