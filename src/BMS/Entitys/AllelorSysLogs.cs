/*
 * SqlSugar mapping of system log rows. Each row has a required type code and optional server and
 * client IPs, request URL, method, parameters, class-and-method name and message.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 系统日志表

    [SugarTable("allelor_sys_logs")]
    internal class AllelorSysLogs : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "配置id", IsNullable = false)]
        public long id { get; set; }




        /// <summary>
        /// One character per the column description: 0 error, 1 warning, 2 info.
        /// </summary>
        [SugarColumn(ColumnName = "type", ColumnDescription = "日志类型：0:error,1:warning,2:info", ColumnDataType = "char", IsNullable = false)]
        public string type { get; set; }



        [SugarColumn(ColumnName = "ip", ColumnDescription = "服务器ip", ColumnDataType = "varchar(50)")]
        public string? ip { get; set; }



        [SugarColumn(ColumnName = "client_ip", ColumnDescription = "客服端ip", ColumnDataType = "varchar(50)")]
        public string? clientIp { get; set; }


        
        [SugarColumn(ColumnName = "request_url", ColumnDescription = "请求url", ColumnDataType = "varchar(200)")]
        public string? requestUrl { get; set; }



        /// <summary>
        /// The property requestMethod maps to the column named request_ethod, so SQL written by
        /// hand must use that column name.
        /// </summary>
        [SugarColumn(ColumnName = "request_ethod", ColumnDescription = "请求method", ColumnDataType = "varchar(10)")]
        public string? requestMethod { get; set; }


        
        [SugarColumn(ColumnName = "request_param", ColumnDescription = "请求参数", ColumnDataType = "varchar(1000)")]
        public string? requestParam { get; set; }



        [SugarColumn(ColumnName = "class_method", ColumnDescription = "类和方法", ColumnDataType = "varchar(200)")]
        public string? classMethod { get; set; }


        /// <summary>
        /// Message of up to 10000 characters, while request_param is limited to 1000.
        /// </summary>
        [SugarColumn(ColumnName = "msg", ColumnDescription = "信息", ColumnDataType = "varchar(10000)")]
        public string? msg { get; set; }

    }
}
