/*
 * Provides authorized server utilities under /api/allelor/bms/server/: a file upload and two
 * read-only lookups of the connected database's schema. All three actions carry the class's IP,
 * signature and authorization filters. The schema queries read information_schema, limited to the
 * database name that the injected DbService reports.
 */
using Allelor.Bms.Filters;
using Allelor.Bms.Services;
using Allelor.Core.Filters;
using Allelor.Core.Ioc;
using Allelor.Core.Services;
using Allelor.Core.Support;
using Microsoft.AspNetCore.Mvc;

namespace Allelor.Bms.Controllers
{
    [Route("/api/allelor/bms/server/")]
    [BmsIpVerify]
    [BmsRequestSign]
    [BmsAuthorize]
    public class BmsServerController : ControllerBase
    {
        [AllelorInject]
        public DbService db { get; set; }

        [AllelorInject]
        public BmsUploadService fileStorage { get; set; }

        [Route("upload")]
        [HttpPost]
        [DisableRequestSizeLimit]
        public async Task<ApiResult> upload([FromForm] string isRandomFileName)
        {
            try
            {
                // Only the first file in the form is stored. With no file, Files[0] throws and the
                // catch returns the message. The flag is true only for the exact string "1".
                // Unlike BmsController, failures here carry no "1" code.
                string accessPath = fileStorage.save(Request.Form.Files[0], isRandomFileName == "1");
                return !string.IsNullOrEmpty(accessPath) ? ApiResult.toSuccess(null).addData("path", accessPath) : ApiResult.toFail("上传失败,未知错误!");
            }
            catch (Exception ex)
            {
                return ApiResult.toFail(ex.Message);
            }

        }

        [HttpGet("db/tables")]
        public ApiResult getTables()
        {
            // Lists the tables of the current schema as name plus table comment.
            string sql = "SELECT TABLE_NAME `name`,TABLE_COMMENT `desc` FROM information_schema.`TABLES` where TABLE_SCHEMA = @dataBase";
            return ApiResult.toSuccess(db.query(sql, new { dataBase = db.database}));
        }

        [HttpGet("db/{tableName}/fields")]
        public ApiResult getFieldsByTableName(string tableName)
        {
            // Flags come back as 0 or 1: required is 1 when IS_NULLABLE is 'NO', and primary is 1
            // when COLUMN_KEY is 'PRI'. The table name is bound as a parameter.
            string sql = @"SELECT TABLE_NAME AS table_name, COLUMN_NAME `name`, 
                        COLUMN_COMMENT `desc`, DATA_TYPE `type`,
                        COLUMN_DEFAULT default_value,
                        CASE `IS_NULLABLE`  WHEN 'NO' THEN 1 ELSE 0 END `required`,
                        CASE `COLUMN_KEY`  WHEN 'PRI' THEN 1 ELSE 0 END `primary`
                        FROM information_schema.`COLUMNS`
                        WHERE TABLE_NAME = @tableName and TABLE_SCHEMA = @tableSchema";
            return ApiResult.toSuccess(db.query(sql, new { tableName = tableName, tableSchema = db.database }));
        }
    }
}
