/*
 * Manages administrator accounts. The constructor sets up a soft-delete list view and an edit
 * form. The save override wraps the base save in a transaction. On create it generates a password,
 * stores only its hash, and emails the plain value to the new account's address. Any failure in
 * those steps, including the email send, rolls the whole save back.
 */
using Allelor.Bms.DataviewMapping;
using Allelor.Bms.Services;
using Allelor.Core.Ioc;
using Allelor.Core.Support;
using Allelor.Core.Support.Security;
using Allelor.Mod.Bms.Services;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Allelor.Bms.Dataviews;

[AllelorService("sysAdminMan")]
public class AdminManDvService : DataviewService
{
    [AllelorInject]
    public BmsAdminService bmsAdminService {set;get;}

    [AllelorInject]
    public EmailService emailService {set;get;}

    [AllelorInject]
    public BmsSystemService bmsSystemService {set;get;}


    
    public AdminManDvService()
    {
        dataview = new Dataview();
        dataview.table.title = "系统管理员";
        dataview.table.name = "allelor_administrators";
        dataview.table.markDeleteFieldName = "is_delete";
        dataview.table.addColumn("id","id").setPrimary();
        dataview.table.addColumn("email","邮箱");
        dataview.table.addColumn("account","账号");
        dataview.table.addColumn("nick_name","昵称");
        dataview.table.addColumn("avatar_path","头像").setWidth("100px").setComponent("AllelorImageView",new {tpWidth = 80});


        dataview.form.title =  "系统管理员";
        dataview.form.name =  "allelor_administrators";
        dataview.form.addColumn("id","id").setPrimary();
        dataview.form.addColumn("avatar_path","头像").setRequired(false).setComponent("AllelorUploadImage");
        dataview.form.addColumn("nick_name","管理员名称");
        dataview.form.addColumn("password","密码").hide();
        dataview.form.addColumn("email","登录邮箱");
        dataview.form.addColumn("account","登录账号");
        dataview.form.addColumn("is_super","系统维护技术员").setRequired(false).setDefaultValue("0").setComponent("AllelorCheckBox");
        dataview.form.addColumn("valid","是否有效").setDefaultValue("1").hide();




    }


    public override long save(Dictionary<string,object> formData, string operatorId)
    {
        // A record counts as new when there is no "id" key or its value prints as an empty string,
        // e.g. {"id": ""} is an add and {"id": 12} is an update.
        var isAdd = (formData.ContainsKey("id") ? string.IsNullOrEmpty(formData["id"].ToString()) : true);
        db.beginTransaction();
        try
        {
            var admin =  bmsAdminService.getAdmin(long.Parse(operatorId));
            // When the operator's own isSuper is "0", any "isSuper" entry is dropped from the
            // submitted data before it reaches base.save.
            if (admin.isSuper == "0" && formData.ContainsKey("isSuper")) {
                formData.Remove("isSuper");
            }
            // On add, the lowercase MD5 of this generated password replaces any submitted
            // password. On update, a submitted password is removed from the data passed to
            // base.save. The plain value is kept only for the email below.
            var password = bmsAdminService.createPassword();
            if (isAdd)
            {
                if(formData.ContainsKey("password")){
                    formData["password"] = password.toMd5().ToLower();
                }
                else
                {
                    formData.Add("password",password.toMd5().ToLower());
                }
            }
            else if (formData.ContainsKey("password"))
            {
                formData.Remove("password");
            }

            var id = base.save(formData,operatorId);
            if (isAdd) {
                var appCfg = bmsSystemService.getAppCfg();
                // If the app config has no non-empty "title", the subject and heading fall back to
                // "系统". If "accessUri" is missing or empty, the link is left out. For example,
                // title "X" gives the subject "[X] 初始密码".
                string appTitle = appCfg != null && appCfg.ContainsKey("title") && !string.IsNullOrEmpty(appCfg["title"].ToString())?appCfg["title"].ToString() : "系统";
                string appAccessUri = appCfg != null && appCfg.ContainsKey("accessUri") && !string.IsNullOrEmpty(appCfg["accessUri"].ToString())?appCfg["accessUri"].ToString() : "";
                string content = $@"
                    <h3>{appTitle}</h3>
                    <div>您的初始密码为:<b>{password}</b>
                ";
                if (!string.IsNullOrEmpty(appAccessUri)) {
                    content += $"<a style=\"margin-left:15px;\" href=\"{appAccessUri}\">点击访问系统</a>";
                }
                content += "</div>";
                
                // Sending happens before the commit, so an exception from the email service falls
                // into the catch and rolls back the new row.
                emailService.send(formData["email"].ToString()!,$"[{appTitle}] 初始密码",content);
            }
            db.commitTransaction();
            return id;
        }
        catch (Exception)
        {
            // Rolls back and rethrows, so the caller still sees the original exception.
            db.rollBackTransaction();
            throw;
        }
     

    }
}
