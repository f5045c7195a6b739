/*
 * Configures the login records dataview: a list over allelor_login_records joined to the
 * administrator table, and a form whose administrator field picks from the "sysAdminMan"
 * collection.
 */
using System.Dynamic;
using Allelor.Core.Ioc;
using Newtonsoft.Json.Linq;

namespace Allelor.Bms.Dataviews
{
    [AllelorService("allelorLoginRecordsDvService")]
    public class LoginRecordsDvService : DataviewMapping.DataviewService
    {
        public LoginRecordsDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "登录记录管理";
            dataview.table.name = "allelor_login_records";
            dataview.table.alias = "a";
            dataview.table.addColumn("id", "id").setPrimary();
            dataview.table.addColumn("administrator_id", "管理员id").hide();
            dataview.table.addColumn("ip", "登录IP");
            // The status codes 0 to 5 are mapped to labels here and repeated as select options in
            // the form; both lists must match.
            dataview.table.addColumn("status", "状态")
                .setComponent("AllelorTextView", new
                {
                    map = new JObject
                    {
                        {"0","成功" },
                        {"1","账号密码错误" },
                        {"2","验证码错误" },
                        {"3","非法登录" },
                        {"4","账号已锁定" },
                        {"5","其他" } ,
                    }
                });
            // Because alias "a" is set first, this join becomes "LEFT JOIN allelor_administrators
            // AS `b` ON b.id = a.administrator_id"; the joined table's key field is the default
            // "id".
            dataview.table.leftJoin(
                new DataviewMapping.DataTable("allelor_administrators", "b"),
                "administrator_id"
            );

            dataview.form.title = "登录记录管理";
            dataview.form.name = "allelor_login_records";
            dataview.form.addColumn("id", "id").setPrimary();
            dataview.form.addColumn("administrator_id", "管理员昵称")
                .setComponent("AllelorSelect", new { collection = "sysAdminMan", field = "nickName" });
            dataview.form.addColumn("ip", "登录IP");
            // setComponent returns DataColumn, so the chain ends by assigning the defaultValue
            // field directly. "3" has no "expr:" prefix and is used as it is.
            dataview.form.addColumn("status", "状态")
                .setComponent(
                    "AllelorSelect",
                    new
                    {
                        options = new[]
                        {
                        new { value = "0", label = "成功" },
                        new { value = "1", label = "账号密码错误" },
                        new { value = "2", label = "验证码错误" },
                        new { value = "3", label = "非法登录" },
                        new { value = "4", label = "账号已锁定" },
                        new { value = "5", label = "其他" }
                        }
                    }
                )
                .defaultValue = "3";
        }
    }
}
