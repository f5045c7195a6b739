/*
 * Generic HTTP endpoints for BMS data views, protected by the IP, signature and login filters
 * declared on the class. Each action resolves a view service by route name from the factory. It
 * then delegates listing, definition export, record fetch, save, delete, custom actions or file
 * export to that service. Most actions return a failure ApiResult when the factory yields null for
 * the name. The batch endpoint applies changes to several views inside one database transaction.
 * Both export endpoints pass exportData a callback that writes the header and returns a row
 * writer, which then fills a CSV buffer or an XLSX sheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Allelor.Core.Ioc;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Allelor.Core.Support;
using Newtonsoft.Json;
using Allelor.Bms;
using Allelor.Bms.DataviewMapping;
using Allelor.Bms.Dtos;
using Allelor.Core.Services;
using Allelor.Core.Filters;
using Allelor.Bms.Filters;

namespace Allelor.Core.Controllers;

[Route("/api/allelor/bms/server/")]
[BmsIpVerify]
[BmsRequestSign]
[BmsAuthorize]
 
public class BmsDataServerController : ControllerBase
{
    
    [AllelorInject]
    public DbService db { get; set; }

    [AllelorInject]
    public DataSafetyService dataSafety { get; set; }

    [AllelorInject]
    public DataviewServiceFactory dataviewServiceFactory { get; set; }

    [HttpGet("data/{name}/list")]
    public ApiResult getDataList(string name)
    {
        // Query keys are c for conditions, o for orders, pn for page number and pc for page size.
        // Conditions and orders go to the view service as raw strings and may be null.
        var conditions = (string)Request.Query["c"];
        var orders = (string)Request.Query["o"];
        var pageNum = (string)Request.Query["pn"];
        var pageSize = (string)Request.Query["pc"];
        // Missing or empty paging falls back to page 1 with 10 rows. Both values stay strings for
        // the service to parse.
        if(string.IsNullOrEmpty(pageNum))
        {
            pageNum = "1";
        }
        if(string.IsNullOrEmpty(pageSize))
        {
            pageSize = "10";
        }
        var dataviewService = this.dataviewServiceFactory.build(name);
        if(dataviewService != null)
        {
            return dataviewService.getTableList(pageNum,pageSize,conditions,orders);
        }
        else
        {
            return ApiResult.toFail("未找到资源!");
        }
    }

    /// <summary>
    /// 数据变更
    /// </summary>
    /// <param name="data"></param>
    /// <param name="admin"></param>
    /// <returns></returns>
    [HttpPost("data/operation/batch")]
    public ApiResult dataBatchOperation([FromBody]Dictionary<string,object> data,[FromServices]AdminDto admin)
    {
        // The body's data entry holds a JSON array of operations, turned back into text with
        // ToString and parsed. If it is absent or null, nothing runs and the failure result is
        // returned.
        List<Dictionary<string, Object>> operations = null;
        if(data.ContainsKey("data") && data["data"] != null)
        {
            operations = JsonConvert.DeserializeObject<List<Dictionary<string, Object>>>(data["data"].ToString());
        }

        if(operations != null)
        {
            // All operations share one transaction, so an exception from any of them rolls back
            // the whole batch.
            this.db.beginTransaction();
            try
            {
                operations.ForEach(x =>
                {
                    // Each operation needs non-empty dataview and changeData entries. A missing
                    // key also throws from the dictionary indexer, and either way the catch rolls
                    // back.
                    if(x["dataview"] == null || x["dataview"].ToString() == "" || x["changeData"] == null || x["changeData"].ToString() == "")
                    {
                        throw new Exception("数据异常");
                    }

                    var changeData = JsonConvert.DeserializeObject<DataviewChangeDataArray>(x["changeData"].ToString());
                    // changeData is parsed into a DataviewChangeDataArray and applied through a
                    // cascading operation on the named view, stamped with the admin id.
                    var builder = new DataviewCascadingOperation(this.dataviewServiceFactory.build(x["dataview"].ToString()), changeData);
                    builder.execAction (admin.id.ToString());
                });
                this.db.commitTransaction();
                return ApiResult.toSuccess();
            }catch(Exception e)
            {
                // The error is only written to the console. The caller sees the generic failure
                // result below.
                this.db.rollBackTransaction();
                Console.WriteLine(e.StackTrace);
            }
        }

        return ApiResult.toFail("操作失败!");

    }

    /// <summary>
    /// 获取数据定义
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    [HttpPost("data/{name}/view/define")]
    public ApiResult getDataDefine(String name)
    {
        var service = this.dataviewServiceFactory.build(name);
        if (service != null)
        {
            return ApiResult.toSuccess(service.exportViewDefine());
        }
        else
        {
            return ApiResult.toFail("未找到资源!");
        }
    }

    /// <summary>
    /// 获取修改数据
    /// </summary>
    /// <param name="name"></param>
    /// <param name="recId"></param>
    /// <returns></returns>
    [HttpGet("data/{name}/{recId}")]
    public ApiResult getEditDataByRecID(String name,String recId)
    {
        var service = this.dataviewServiceFactory.build(name);
        if (service != null && !string.IsNullOrEmpty(recId))
        {
            // Convert.ToInt32 throws on a non-numeric id. Only the first row of the service's
            // result is returned.
            var d = service.getEditDataByRecID(Convert.ToInt32(recId));
            return ApiResult.toSuccess(d[0]);
        }
        else
        {
            return ApiResult.toFail("未找到资源!");
        }
    }    

    /// <summary>
    /// 保存数据
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    [HttpPost("data/{name}/save")]
    public ApiResult saveData(String name,[FromBody]Dictionary<string,Object> data,[FromServices]AdminDto admin)
    {

        var service = this.dataviewServiceFactory.build(name);
        if (service != null)
        {
            // The value returned by the service's save is sent back under the key recId.
            return ApiResult.toSuccess().addData("recId",service.save(data,admin.id.ToString()));
        }
        else
        {
            return ApiResult.toFail("未找到资源!");
        }
    }

    /// <summary>
    /// 删除数据
    /// </summary>
    /// <param name="recId"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    [HttpDelete("data/{name}/{recId}")]
    [HttpDelete("data/{name}")]
    public ApiResult deleteData(String recId,String name,[FromServices]AdminDto admin)
    {
        
        var conditionsStr = (string)Request.Query["c"];
        var service = this.dataviewServiceFactory.build(name);
        if(service != null)
        {
            // A recId in the route takes precedence. Without it, the c query is decrypted by
            // DataSafetyService and used as delete conditions. With neither, the failure result is
            // returned.
            if(!string.IsNullOrEmpty(recId))
            {
                return ApiResult.toSuccess().addData("count",service.delete(recId,admin.id.ToString()));
            }
            else if(!string.IsNullOrEmpty(conditionsStr))
            {
                conditionsStr = this.dataSafety.decrypt(conditionsStr);
                return ApiResult.toSuccess().addData("count",service.deleteByConditions(conditionsStr,admin.id.ToString()));
            }
        }

        return ApiResult.toFail("未找到资源!");
    }

    
    /// <summary>
    /// 按条件导出数据
    /// </summary>
    /// <param name="name"></param>
    /// <param name="formData"></param>
    [Route("data/{name}/exportCsv")]
    [HttpPost]
    public async Task exportCsv(string name,[FromForm]Dictionary<string,string> formData)
    {
        
        // User agents containing Mac, iPhone or iPad get UTF-8; every other agent gets GB2312.
        string agent = Request.Headers["User-Agent"].ToString();
        System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("GB2312");
        if(agent.IndexOf("Mac") > -1 || agent.IndexOf("iPhone") > -1 || agent.IndexOf("iPad") > -1)
        {
            encoding = System.Text.Encoding.UTF8;
        }

        
        var conditions = (string)Request.Query["c"];
        var orders = (string)Request.Query["o"];
        const string CSV_COLUMN_SEPARATOR = ",";
        const string CSV_ROW_SEPARATOR = "\r\n";  
        
        var dvService = this.dataviewServiceFactory.build(name);
        if(dvService != null)
        {
            var buf = new System.Text.StringBuilder();
            // The header callback receives the export file name and column titles. It returns a
            // writer that takes rows and the field names to read from each row.
            dvService.exportData(conditions,orders,(fileName,titles)=>{

                foreach(var title in titles)
                {
                    // Each title is quoted and followed by a comma, so every CSV line ends with a
                    // trailing separator.
                    buf.Append($"\"{title}\"").Append(CSV_COLUMN_SEPARATOR);
                }
                
                Response.Clear();
                // filename* carries the name percent-encoded as UTF-8, so non-ASCII export names
                // reach the browser intact.
                Response.Headers.Add("content-disposition", $"attachment; filename*=UTF-8''{Uri.EscapeDataString(fileName)}.csv");//告诉浏览器，作为文件下载
                Response.ContentType = "application/excel"; 


                return (datas,fields)=>{
                    foreach(var item in datas)
                    {
                        // The row separator comes before each data row, so the file never ends
                        // with a blank line.
                        buf.Append(CSV_ROW_SEPARATOR);
                        foreach(var field in fields)
                        {
                            // Inner quotes are doubled for CSV escaping, so a"b becomes "a""b". A
                            // null value yields an empty quoted cell.
                            buf.Append($"\"{item[field]?.ToString().Replace("\"", "\"\"")}\"").Append(CSV_COLUMN_SEPARATOR);
                        }
                    }
                };
            });

            // The whole file is built in memory and written once. For an unknown view, no body is
            // written.
            await Response.WriteAsync(buf.ToString(),encoding);
            buf.Clear();

        }
    }

    /// <summary>
    /// 按条件导出数据
    /// </summary>
    /// <param name="name"></param>
    /// <param name="formData"></param>
    [Route("data/{name}/export")]
    [HttpPost]
    public IActionResult exportExcel(string name,[FromForm]Dictionary<string,string> formData)
    {
        var conditions = (string)Request.Query["c"];
        var orders = (string)Request.Query["o"];
        
        var dvService = this.dataviewServiceFactory.build(name);
        if(dvService != null)
        {
            using (var xssfwb = new NPOI.XSSF.UserModel.XSSFWorkbook())
            {
                
                NPOI.SS.UserModel.ISheet TempSheet = xssfwb.CreateSheet("Sheet1");
                var excelName = "";
                dvService.exportData(conditions,orders,(fileName,titles)=>{
                    excelName = fileName;
                    // rowNum is shared by both lambdas. Titles take row 0, and data rows continue
                    // from row 1 across every call of the row writer.
                    int rowNum = 0;
                    NPOI.SS.UserModel.IRow row1 = TempSheet.CreateRow(rowNum);
                    for (int i = 0; i < titles.Count; i++)
                    {
                        var cell = row1.CreateCell(i);
                        
                        cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                        cell.SetCellValue(titles[i]); //设置值
                    }
                    rowNum++;

                    return (datas,fields)=>{
                        foreach(var item in datas)
                        {
                            NPOI.SS.UserModel.IRow row = TempSheet.CreateRow(rowNum);
                            int cellIndex = 0; 
                            foreach(var field in fields)
                            {
                                var cell = row.CreateCell(cellIndex);
                                
                                cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                                // Every cell is stored as a string. Convert.ToString turns a null
                                // value into an empty cell.
                                cell.SetCellValue(Convert.ToString(item[field])); //设置值

                                cellIndex++;
                            }
                            rowNum++;
                        }
                    };
                });

                using (var ms = new MemoryStream())
                {
                    // The workbook is serialized to memory and returned as an .xlsx file named
                    // after the export name from the header callback.
                    xssfwb.Write(ms);
                    return File(ms.ToArray(), "application/xlsx", excelName + ".xlsx");//返回文件
                }
                
            }
        }
        // An unknown view name makes the action return null instead of a file.
        return null;
    }

    
    /// <summary>
    /// 执行自定义动作
    /// </summary>
    /// <param name="name"></param>
    /// <param name="actionName"></param>
    /// <param name="formData"></param>
    /// <returns></returns>
    [Route("data/{name}/action/{actionName}")]
    [HttpPost]
    public ApiResult execAction(string name,string actionName,[FromBody]Dictionary<string,object> formData,[FromServices]AdminDto admin)
    {
        var service = this.dataviewServiceFactory.build(name);
        if(service != null)
        {
            // Custom actions receive the whole admin object and build their own ApiResult.
            return service.execAction(actionName,formData,admin);

        }
        
        return ApiResult.toFail("未找到资源!");

    }    


}
