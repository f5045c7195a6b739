/*
 * SqlSugar mapping of member users. Each user is identified by a user number, can optionally be
 * linked to a WeChat account, and holds profile data such as nickname, phone, avatar, gender and
 * birthday.
 */
using System;
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 会员表

    [SugarTable("allelor_users")]
    internal class AllelorUsers : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id", IsNullable = false)]
        public long id { get; set; }



        /// <summary>
        /// Per the column description, the number has the form M followed by a timestamp and a
        /// random number, in at most 50 characters.
        /// </summary>
        [SugarColumn(ColumnName = "user_no", ColumnDescription = "用户编号 M+时间戳+随机数", ColumnDataType = "varchar(50)", IsNullable = false)]
        public string userNo { get; set; }



        /// <summary>
        /// The WeChat open id and WeChat nickname are nullable, so users without WeChat data can be
        /// stored.
        /// </summary>
        [SugarColumn(ColumnName = "wx_open_id", ColumnDescription = "微信openid", ColumnDataType = "varchar(50)")]
        public string? wxOpenId { get; set; }



        [SugarColumn(ColumnName = "wx_nick_name", ColumnDescription = "微信昵称", ColumnDataType = "varchar(50)")]
        public string? wxNickName { get; set; }



        [SugarColumn(ColumnName = "nick_name", ColumnDescription = "昵称", ColumnDataType = "varchar(255)", IsNullable = false)]
        public string nickName { get; set; }



        [SugarColumn(ColumnName = "phone", ColumnDescription = "手机号", ColumnDataType = "varchar(15)")]
        public string? phone { get; set; }



        [SugarColumn(ColumnName = "avatar_path", ColumnDescription = "头像路径", ColumnDataType = "varchar(250)")]
        public string? avatarPath { get; set; }



        /// <summary>
        /// One character: 0 female, 1 male, 2 unknown per the description. The column default is
        /// "2".
        /// </summary>
        [SugarColumn(ColumnName = "gender", ColumnDescription = "性别：0:女，1:男，2:不详，默认2", ColumnDataType = "char(1)", DefaultValue = "2")]
        public string? gender { get; set; }



        /// <summary>
        /// The only date-and-time column, nullable when the birthday is not given.
        /// </summary>
        [SugarColumn(ColumnName = "birthday", ColumnDescription = "生日", ColumnDataType = "datetime")]
        public DateTime? birthday { get; set; }


    }
}
