/*
 * Exercises the generic dataview endpoints under server/data/{name}/..., with list, define, edit,
 * save, delete, batch, export and actions, and then tests the query-building classes and DbService
 * transactions directly in-process. Conditions (c) and orders (o) are raw SQL fragments sent
 * AES-encrypted through app.encrypt. Named dataviews are found by reflection on
 * AllelorServiceAttribute, and stored ones are written through the allelorBackstageDataview
 * dataview itself before being used by name. Rows persist across tests, so each test uses desc and
 * key values of its own and filters on them.
 */
using System.Reflection;
using System.Text;
using Allelor.Bms.DataviewMapping;
using Allelor.Core.Ioc;
using Allelor.Core.Services;
using Allelor.Core.Support.Security;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Allelor.Tests;

/// <summary>
/// The dataview jobs: list, define, edit, save, delete, batch, export and actions, on the named
/// dataviews and on those stored in allelor_dataviews.
/// </summary>
[Collection("app")]
public class DataviewTests(AppFixture app)
{
    /// <summary>
    /// Inserts straight into the table and returns the new id, bypassing the dataview save path and
    /// its operation log.
    /// </summary>
    private long addRole(string desc)
    {
        return app.execute("INSERT INTO allelor_roles (`desc`) VALUES (@desc)", new { desc });
    }

    private string code(JObject result) => result["code"]!.ToString();

    [Fact]
    public void list_pages_with_encrypted_conditions_and_orders()
    {
        var first = addRole("list-a");
        addRole("list-b");
        addRole("list-c");
        var c = app.encrypt("`desc` LIKE 'list-%'");
        var o = app.encrypt("`id` DESC");
        // pn is the page number and pc the page size: the three 'list-%' roles sorted by id DESC
        // are [third, second, first], so page 2 of size 2 holds only first, while total still
        // counts all three matches.
        var page = app.call(HttpMethod.Get, $"server/data/sysRolesMan/list?pn=2&pc=2&c={c}&o={o}");
        Assert.Equal("3", page["total"]!.ToString());
        Assert.Equal(first.ToString(), Assert.Single(page["data"]!)["id"]!.ToString());

        // An unknown dataview name gives a not-found message instead of an HTTP error.
        Assert.Equal("未找到资源!", app.call(HttpMethod.Get, "server/data/noSuchView/list")["msg"]!.ToString());
    }

    [Fact]
    public void view_define_exports_the_table_and_form()
    {
        var define = app.call(HttpMethod.Post, "server/data/sysAdminMan/view/define")["data"]!;
        Assert.Equal("系统管理员", define["table"]!["title"]!.ToString());
        var avatar = define["table"]!["columns"]!.Single(col => col["name"]!.ToString() == "avatarPath");
        // The column width comes back as a CSS string, while tpWidth inside componentProps is a
        // number.
        Assert.Equal("100px", avatar["width"]!.ToString());
        Assert.Equal(80, avatar["componentProps"]!["tpWidth"]!.ToObject<int>());
        var isSuper = define["form"]!["columns"]!.Single(col => col["name"]!.ToString() == "isSuper");
        Assert.Equal("0", isSuper["defaultValue"]!.ToString());
        // The isSuper form column carries a default of "0" and has no required key at all.
        Assert.Null(isSuper["required"]);
    }

    [Fact]
    public void save_inserts_then_updates_with_an_operation_log_and_edit_reads_it_back()
    {
        // Without an id, save inserts and returns recId; valid is never sent, yet it is stored as
        // 1.
        var recId = app.call(HttpMethod.Post, "server/data/sysRolesMan/save", new { desc = "saved role", parentRoleId = "" })["recId"]!.ToString();
        Assert.Equal("1", app.scalar("SELECT valid FROM allelor_roles WHERE id=@recId", new { recId }));
        // With an id, the same endpoint updates that row instead of inserting one.
        app.call(HttpMethod.Post, "server/data/sysRolesMan/save", new { id = recId, desc = "renamed role" });

        var edit = app.call(HttpMethod.Get, $"server/data/sysRolesMan/{recId}")["data"]!;
        Assert.Equal("renamed role", edit["desc"]!.ToString());
        // Type '0' logs the insert with the saved values and the acting administrator; id 1 is
        // taken to be the seeded admin behind app.call, and type '2' below logs the update.
        Assert.Equal("1", app.scalar("SELECT COUNT(*) FROM allelor_sys_operate_logs WHERE type='0' AND content LIKE '%saved role%' AND create_administrator_id=1"));
        Assert.Equal("1", app.scalar("SELECT COUNT(*) FROM allelor_sys_operate_logs WHERE type='2' AND content LIKE '%renamed role%'"));

        // An empty body is refused with a failing HTTP status, not a JSON code, so raw is used.
        Assert.False(app.raw(HttpMethod.Post, "server/data/sysRolesMan/save", new Dictionary<string, object>()).IsSuccessStatusCode);
    }

    [Fact]
    public void delete_by_ids_and_by_conditions_and_marks_administrators()
    {
        var one = addRole("del-1");
        var two = addRole("del-2");
        var three = addRole("del-3");
        addRole("del-cond");
        Assert.Equal("1", app.call(HttpMethod.Delete, $"server/data/sysRolesMan/{one}")["count"]!.ToString());
        // Ids joined by commas are deleted together, and count reports the number of rows removed.
        Assert.Equal("2", app.call(HttpMethod.Delete, $"server/data/sysRolesMan/{two},{three}")["count"]!.ToString());
        var c = app.encrypt("`desc` = 'del-cond'");
        // Without ids, the encrypted condition chooses the rows to delete.
        Assert.Equal("1", app.call(HttpMethod.Delete, $"server/data/sysRolesMan?c={c}")["count"]!.ToString());
        Assert.Equal("0", app.scalar("SELECT COUNT(*) FROM allelor_roles WHERE `desc` LIKE 'del-%'"));
        // The log of the two-id delete records it as type '1' with an "IN (two,three)" clause in
        // its content.
        Assert.Equal("1", app.scalar("SELECT COUNT(*) FROM allelor_sys_operate_logs WHERE type='1' AND content LIKE @like", new { like = $"%IN ({two},{three})%" }));

        var admin = app.createAdmin("marked1");
        // Deleting an administrator only sets is_delete, and the marked account can no longer log
        // in.
        Assert.Equal("1", app.call(HttpMethod.Delete, $"server/data/sysAdminMan/{admin}")["count"]!.ToString());
        Assert.Equal("1", app.scalar("SELECT is_delete FROM allelor_administrators WHERE id=@admin", new { admin }));
        Assert.Equal("1", app.login("marked1", "pw-marked1".toMd5())["code"]!.ToString());
    }

    [Fact]
    public void batch_changes_several_dataviews_in_one_transaction()
    {
        var old = addRole("batch-old");
        // One request changes two dataviews; each change names its action, and an add carries
        // recData while a delete carries recId.
        var ok = app.call(HttpMethod.Post, "server/data/operation/batch", new
        {
            data = new object[]
            {
                new { dataview = "sysRolesMan", changeData = new object[] { new { action = "add", recData = new { desc = "batch-new" } }, new { action = "delete", recId = old.ToString() } } },
                new { dataview = "allelorSysCfgs", changeData = new object[] { new { action = "add", recData = new { key = "batch-key", value = "v" } } } },
            },
        });
        Assert.Equal("0", code(ok));
        Assert.Equal("1", app.scalar("SELECT COUNT(*) FROM allelor_roles WHERE `desc`='batch-new'"));
        Assert.Equal("0", app.scalar("SELECT COUNT(*) FROM allelor_roles WHERE id=@old", new { old }));
        Assert.Equal("1", app.scalar("SELECT COUNT(*) FROM allelor_sys_cfgs WHERE `key`='batch-key'"));

        // The second batch adds a config row and then deletes id 999999, which matches no role;
        // that failure rolls back the add made before it in the same request.
        var failed = app.call(HttpMethod.Post, "server/data/operation/batch", new
        {
            data = new object[]
            {
                new { dataview = "allelorSysCfgs", changeData = new object[] { new { action = "add", recData = new { key = "batch-rolled-back", value = "v" } } } },
                new { dataview = "sysRolesMan", changeData = new object[] { new { action = "delete", recId = "999999" } } },
            },
        });
        Assert.Equal("操作失败!", failed["msg"]!.ToString());
        Assert.Equal("0", app.scalar("SELECT COUNT(*) FROM allelor_sys_cfgs WHERE `key`='batch-rolled-back'"));
    }

    [Fact]
    public void export_csv_and_xlsx_hold_the_rows()
    {
        addRole("导出角色");
        addRole("say \"hi\", ok");
        var csv = app.request(HttpMethod.Post, "server/data/sysRolesMan/exportCsv", new FormUrlEncodedContent([]), app.adminToken);
        // The CSV is read as raw bytes and decoded as GB2312, the encoding the export is checked
        // against here.
        var gb2312 = app.client.SendAsync(csv).Result.Content.ReadAsByteArrayAsync().Result;
        var text = Encoding.GetEncoding("GB2312").GetString(gb2312);
        // The header row comes first, with every title in double quotes.
        Assert.StartsWith("\"父角色\",\"描述\",", text);
        Assert.Contains("\"导出角色\"", text);
        // Inner quotes are doubled and the whole field is quoted, so the comma inside stays part
        // of one value.
        Assert.Contains("\"say \"\"hi\"\", ok\"", text);
        // A condition that names a column the table lacks ends in a failing HTTP status.
        var badColumn = app.request(HttpMethod.Post, $"server/data/sysRolesMan/exportCsv?c={app.encrypt("`missing` = 1")}", new FormUrlEncodedContent([]), app.adminToken);
        Assert.False(app.client.SendAsync(badColumn).Result.IsSuccessStatusCode);

        var mac = app.request(HttpMethod.Post, "server/data/sysRolesMan/exportCsv", new FormUrlEncodedContent([]), app.adminToken);
        mac.Headers.Add("User-Agent", "Mozilla/5.0 (Macintosh)");
        // With a Macintosh User-Agent, the body read with ReadAsStringAsync still holds the
        // description, without the GB2312 step.
        Assert.Contains("\"导出角色\"", app.client.SendAsync(mac).Result.Content.ReadAsStringAsync().Result);

        var xlsx = app.request(HttpMethod.Post, "server/data/sysRolesMan/export", new FormUrlEncodedContent([]), app.adminToken);
        using var stream = app.client.SendAsync(xlsx).Result.Content.ReadAsStream();
        var sheet = new XSSFWorkbook(stream).GetSheetAt(0);
        Assert.Equal("描述", sheet.GetRow(0).GetCell(1).StringCellValue);
        // Row 0 holds the headers and LastRowNum is zero-based, so Range(1, LastRowNum) covers
        // exactly the data rows.
        var cells = Enumerable.Range(1, sheet.LastRowNum).Select(i => sheet.GetRow(i).GetCell(1).StringCellValue);
        Assert.Contains("导出角色", cells);
    }

    [Fact]
    public void an_unknown_action_is_refused()
    {
        // An action name the dataview does not define gives an unknown-action message.
        Assert.Equal("未知动作!", app.call(HttpMethod.Post, "server/data/sysRolesMan/action/archive", new { })["msg"]!.ToString());
    }

    [Fact]
    public void a_new_administrator_gets_a_mailed_password_and_a_failed_mail_saves_nothing()
    {
        // No password is sent, so one is generated and mailed; the empty isSuper is stored as "0".
        var saved = app.call(HttpMethod.Post, "server/data/sysAdminMan/save", new { nickName = "New", email = "new1@localhost", account = "new1", isSuper = "" });
        Assert.Equal("0", code(saved));
        var password = app.mailedPassword("new1@localhost");
        Assert.Equal("0", app.login("new1", password.toMd5())["code"]!.ToString());
        Assert.Equal("0", app.scalar("SELECT is_super FROM allelor_administrators WHERE account='new1'"));
        var id = app.scalar("SELECT id FROM allelor_administrators WHERE account='new1'");
        // An update that carries a typed password leaves the stored one unchanged, so the mailed
        // password still logs in.
        app.call(HttpMethod.Post, "server/data/sysAdminMan/save", new { id, nickName = "Renamed", email = "new1@localhost", account = "new1", password = "typed" });
        Assert.Equal("0", app.login("new1", password.toMd5())["code"]!.ToString());

        // An unusable mail address fails the save with a failing HTTP status, and no row is left
        // behind.
        var response = app.raw(HttpMethod.Post, "server/data/sysAdminMan/save", new { nickName = "Bad", email = "not an address", account = "bad1" });
        Assert.False(response.IsSuccessStatusCode);
        Assert.Equal("0", app.scalar("SELECT COUNT(*) FROM allelor_administrators WHERE account='bad1'"));
    }

    private void storeDataview(string name, object define)
    {
        // The definition is stored as a JSON string in the define field of the new dataview row.
        var saved = app.call(HttpMethod.Post, "server/data/allelorBackstageDataview/save", new { name, desc = name, define = JsonConvert.SerializeObject(define) });
        Assert.Equal("0", code(saved));
    }

    [Fact]
    public void a_stored_dataview_is_served_and_saves_its_child_rows()
    {
        // The form's "rights" column points at the allelorRolePartRights dataview, so a save can
        // carry child rows for it.
        storeDataview("rolesWithRights", new
        {
            table = new { title = "角色与栏目", name = "allelor_roles", alias = "a", columns = new object[] { new { name = "id", primaryKey = true }, new { name = "desc" } } },
            form = new { name = "allelor_roles", columns = new object[] { new { name = "id", primaryKey = true }, new { name = "desc" }, new { name = "rights", joinDataviewName = "allelorRolePartRights" } } },
        });
        // Each child row names its action and the field that receives the parent's new id, here
        // roleId.
        var recId = app.call(HttpMethod.Post, "server/data/rolesWithRights/save", new
        {
            desc = "stored role",
            rights = new[] { new { action = "add", foreignFieldName = "roleId", recData = new { partId = "7", allowAdd = "1", allowUpdate = "0", allowDelete = "0" } } },
        })["recId"]!.ToString();
        // The child row was stored against the new role's id.
        Assert.Equal("7", app.scalar("SELECT part_id FROM allelor_role_part_rights WHERE role_id=@recId", new { recId }));

        var c = app.encrypt("`desc` = 'stored role'");
        var list = app.call(HttpMethod.Get, $"server/data/rolesWithRights/list?c={c}");
        Assert.Equal(recId, Assert.Single(list["data"]!)["id"]!.ToString());
        Assert.Equal("角色与栏目", app.call(HttpMethod.Post, "server/data/rolesWithRights/view/define")["data"]!["table"]!["title"]!.ToString());

        // The id column here has no primaryKey flag, yet fetching the row by id still works.
        storeDataview("rolesNoKeyFlag", new { form = new { name = "allelor_roles", columns = new object[] { new { name = "id" }, new { name = "desc" } } } });
        Assert.Equal("stored role", app.call(HttpMethod.Get, $"server/data/rolesNoKeyFlag/{recId}")["data"]!["desc"]!.ToString());
    }

    [Fact]
    public void a_stored_dataview_takes_precedence_over_the_one_in_code()
    {
        // A stored row with the same name as a dataview defined in code replaces it while it
        // exists.
        storeDataview("allelorBackstageLog", new { table = new { title = "stored log view", name = "allelor_sys_logs", columns = new object[] { new { name = "msg" } } } });
        try
        {
            Assert.Equal("stored log view", app.call(HttpMethod.Post, "server/data/allelorBackstageLog/view/define")["data"]!["table"]!["title"]!.ToString());
        }
        finally
        {
            // Removed in finally so that a failed assertion cannot leave the override in place for
            // later tests.
            app.execute("DELETE FROM allelor_dataviews WHERE name='allelorBackstageLog'");
        }
        // Once the row is gone, the definition in code is served again.
        Assert.Equal("系统日志列表", app.call(HttpMethod.Post, "server/data/allelorBackstageLog/view/define")["data"]!["table"]!["title"]!.ToString());
    }

    public static IEnumerable<object[]> namedDataviews()
    {
        // Yields one case for each type in DataviewService's assembly whose
        // AllelorServiceAttribute has a non-empty name.
        return typeof(DataviewService).Assembly.GetTypes()
            .Select(type => type.GetCustomAttribute<AllelorServiceAttribute>()?.name)
            .Where(name => !string.IsNullOrEmpty(name))
            .Select(name => new object[] { name! });
    }

    [Theory]
    [MemberData(nameof(namedDataviews))]
    public void every_named_dataview_lists_defines_saves_and_deletes(string name)
    {
        Assert.Equal("0", code(app.call(HttpMethod.Get, $"server/data/{name}/list")));
        var define = app.call(HttpMethod.Post, $"server/data/{name}/view/define")["data"]!;
        // Dataviews that define no form are only checked for list and define.
        var formColumns = define["form"]?["columns"];
        if (formColumns == null)
        {
            return;
        }
        // Fills every form column except id so that save inserts: columns with "mail" in their
        // name get an address unique to the dataview, "define" gets "{}", and every other column
        // gets "1".
        var record = formColumns.Select(col => col["name"]!.ToString()).Where(col => col != "id")
            .ToDictionary(col => col, col => col.Contains("mail") ? $"walk-{name}@localhost" : col == "define" ? "{}" : "1");
        var recId = app.call(HttpMethod.Post, $"server/data/{name}/save", record)["recId"]!.ToString();
        Assert.NotEqual("0", recId);
        var edit = (JObject)app.call(HttpMethod.Get, $"server/data/{name}/{recId}")["data"]!;
        Assert.Equal(recId, edit["id"]!.ToString());
        // The record read back by edit, including its id, saves again as an update of the same
        // row.
        Assert.Equal(recId, app.call(HttpMethod.Post, $"server/data/{name}/save", edit)["recId"]!.ToString());
        Assert.Equal("1", app.call(HttpMethod.Delete, $"server/data/{name}/{recId}")["count"]!.ToString());
    }

    [Fact]
    public void component_sources_name_dataviews_and_their_columns()
    {
        foreach (var name in namedDataviews().Select(row => (string)row[0]))
        {
            var define = app.call(HttpMethod.Post, $"server/data/{name}/view/define")["data"]!;
            // The recursive path finds componentProps at any depth of the definition; a component
            // whose props name a source through collection or dataview must point at a dataview
            // that can be defined.
            foreach (var props in define.SelectTokens("$..componentProps").OfType<JObject>())
            {
                var source = props["collection"] ?? props["dataview"];
                if (source == null)
                {
                    continue;
                }
                var table = app.call(HttpMethod.Post, $"server/data/{source}/view/define")["data"]!["table"]!;
                if (props["field"] != null)
                {
                    // A field given with the source must be one of the source table's column
                    // names.
                    Assert.Contains(props["field"]!.ToString(), table["columns"]!.Select(col => col["name"]!.ToString()));
                }
            }
        }
        // The language's id goes into language_id below, and the list is expected to show that
        // language's desc for the library row.
        var library = app.execute("INSERT INTO allelor_language (`desc`, `key`) VALUES ('English', 'en')");
        app.execute("INSERT INTO allelor_language_library (language_id, `key`, `value`) VALUES (@library, 'lib.hello', 'Hello')", new { library });
        var c = app.encrypt("`key` = 'lib.hello'");
        Assert.Equal("English", Assert.Single(app.call(HttpMethod.Get, $"server/data/allelorLanguageLibraryMan/list?c={c}")["data"]!)["desc"]!.ToString());
    }

    [Fact]
    public void columns_give_their_default_values_and_select_expressions()
    {
        // "expr:uuid:p" gives p plus 32 hex digits; "expr:no:OD:yyyyMMdd:4" gives OD, today's date
        // in that format, then four digits that do not start with 0.
        Assert.Matches("^u[0-9a-f]{32}$", new DataColumn { defaultValue = "expr:uuid:u" }.getDefaultValue());
        Assert.Matches($"^OD{DateTime.Now:yyyyMMdd}[1-9][0-9]{{3}}$", new DataColumn { defaultValue = "expr:no:OD:yyyyMMdd:4" }.getDefaultValue());
        // With no arguments, "expr:no" gives "on", 17 digits, then five digits that do not start
        // with 0.
        Assert.Matches("^on[0-9]{17}[1-9][0-9]{4}$", new DataColumn { defaultValue = "expr:no" }.getDefaultValue());
        // Any other "expr:" value gives the text after the prefix, and a value without the prefix
        // comes back unchanged.
        Assert.Equal("abc", new DataColumn { defaultValue = "expr:abc" }.getDefaultValue());
        Assert.Equal("1", new DataColumn { defaultValue = "1" }.getDefaultValue());

        var table = new DataTable("allelor_material_groups", "a");
        // A column whose alias equals its name is qualified by the table alias with no AS; a
        // snake_case name gets a camelCase alias.
        Assert.Equal("a.`id`", table.addColumn("id", "id").getSelectExpr());
        Assert.Equal("a.`parent_group_id` AS `parentGroupId`", table.addColumn("parent_group_id", "父分组").getSelectExpr());
        // A name already qualified by another alias keeps that alias and takes the explicit output
        // name.
        Assert.Equal("b.`desc` AS `parentDesc`", table.addColumn("b.desc", "parentDesc", "父分组").getSelectExpr());
        // setExpr replaces the column reference with the expression, wrapped in parentheses.
        Assert.Equal("(CASE a.type WHEN 0 THEN 'x' END) AS `type`", table.addColumn("type", "类型").setExpr("CASE a.type WHEN 0 THEN 'x' END").getSelectExpr());
    }

    [Fact]
    public void joins_qualify_the_foreign_key_and_build_the_query()
    {
        var table = new DataTable("allelor_language_library", "a");
        table.addColumn("b.desc", "语言");
        // The unqualified foreign key is qualified with the outer table's alias a, and setWhere's
        // text is added to the ON clause with AND.
        Assert.Equal("LEFT JOIN allelor_language AS `b` ON b.id = a.language_id AND b.valid=1",
            table.leftJoin(new DataTable("allelor_language", "b"), "language_id").setWhere("b.valid=1").getSelectExpr());
        // A foreign key that already carries an alias, here x.role_id, is used exactly as given.
        Assert.Equal("RIGHT JOIN allelor_roles AS `c` ON c.id = x.role_id",
            table.rightJoin(new DataTable("allelor_roles", "c"), "x.role_id").getSelectExpr());

        // With empty aliases, the joined table is written in backticks and both sides of ON use
        // the bare table names.
        Assert.Equal("LEFT JOIN `allelor_parts` ON allelor_parts.id = allelor_pages.part_id",
            new DataTable("allelor_pages", "").leftJoin(new DataTable("allelor_parts", ""), "part_id").getSelectExpr());

        var dataview = new Dataview { table = new DataTable("allelor_pages", "") };
        dataview.table.addColumn("route", "路由");
        // query wraps the table's select in a subquery aliased VT, so the WHERE applies to the
        // output column names.
        Assert.Equal("SELECT `route` FROM(SELECT `route` FROM allelor_pages) AS VT WHERE `route` = @r",
            dataview.query().setWhere("`route` = @r").toSql());
    }

    [Fact]
    public void a_rollback_inside_nested_transactions_undoes_the_whole()
    {
        // DbService is resolved from its own scope, and every check reads through a separate
        // connection, which only sees committed rows.
        using var scope = app.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<DbService>();
        db.beginTransaction();
        db.insert("allelor_sys_cfgs", new Dictionary<string, object> { ["key"] = "nested-outer" });
        db.beginTransaction();
        db.insert("allelor_sys_cfgs", new Dictionary<string, object> { ["key"] = "nested-inner" });
        // A rollback in the inner level undoes the whole transaction, so the outer commit that
        // follows writes nothing.
        db.rollBackTransaction();
        db.commitTransaction();
        Assert.Equal("0", app.scalar("SELECT COUNT(*) FROM allelor_sys_cfgs WHERE `key` LIKE 'nested-%'"));

        db.beginTransaction();
        db.beginTransaction();
        db.insert("allelor_sys_cfgs", new Dictionary<string, object> { ["key"] = "nested-kept" });
        // Committing only the inner level does not yet make the row visible to other connections.
        db.commitTransaction();
        Assert.Equal("0", app.scalar("SELECT COUNT(*) FROM allelor_sys_cfgs WHERE `key`='nested-kept'"));
        // The row appears only when the outermost commit ends the transaction.
        db.commitTransaction();
        Assert.Equal("1", app.scalar("SELECT COUNT(*) FROM allelor_sys_cfgs WHERE `key`='nested-kept'"));
    }
}
