/*
 * SqlSugar mapping of the administrators table. Unlike the other entity classes here, it also
 * carries the AllelorInjection attribute with the SCOPE scope.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 超管表

    [SugarTable("allelor_administrators")]
    [AllelorInjection(AllelorInjectScope.SCOPE)]
    public class AllelorAdministrator : BasEntity
    {
        /// <summary>
        /// Identity primary key, so the database assigns id on insert.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id")]
        public long id { get; set; }

        [SugarColumn(ColumnName = "account", ColumnDescription = "账号", ColumnDataType = "varchar(50)", IsNullable = false)]
        public string account { get; set; }

        [SugarColumn(ColumnName = "password", ColumnDescription = "密码", ColumnDataType = "varchar(100)", IsNullable = false)]
        public string password { get; set; }

        [SugarColumn(ColumnName = "email", ColumnDescription = "邮箱", ColumnDataType = "varchar(50)", IsNullable = false)]
        public string email { get; set; }

        [SugarColumn(ColumnName = "nick_name", ColumnDescription = "昵称", ColumnDataType = "varchar(100)", IsNullable = false)]
        public string nickName { get; set; }

        /// <summary>
        /// The only column of this table that may be null.
        /// </summary>
        [SugarColumn(ColumnName = "avatar_path", ColumnDescription = "头像", ColumnDataType = "varchar(250)")]
        public string? avatarPath { get; set; }

        /// <summary>
        /// Stored as a one-character string. Both the column default and the property initializer
        /// are "0", so a new object saved without setting it keeps "0".
        /// </summary>
        [SugarColumn(ColumnName = "is_super", ColumnDescription = "超管-开发用的权限", ColumnDataType = "char(1)",DefaultValue = "0",IsNullable = false)]
        public string isSuper { get; set; } = "0";


        
    }
}
