/*
 * Stores uploaded files under a date-based subfolder of the web root, or of the content root when
 * there is no web root. It enforces a size limit in megabytes and an extension whitelist from
 * settings. It returns the public path of the stored file.
 */
using Allelor.Core.Ioc;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using System.Linq;

namespace Allelor.Bms.Services;

[AllelorComponent]
public class BmsUploadService
{
    [AllelorSettingValue("allelor:bms:upload:accessDir")]
    public string accessDir { get; set; } 

    [AllelorInject]
    public IWebHostEnvironment webHostEnvironment { get; set; } 

    [AllelorSettingValue("allelor:bms:upload:suffix")]
    public string suffix { get; set; } = "jpg,jpeg,png,gif,mp3,mp4,txt,excel,cvs,html,js,css";

    [AllelorSettingValue("allelor:bms:upload:max")]
    public int maxFileSize { get; set; } = 50; // 默认最大上传文件

    [AllelorSettingValue("allelor:bms:upload:saveDir")]
    public string saveDir { get; set; } = "/uploads/"; // 默认上传文件保存路径

    public string save(IFormFile file, bool isRandomFileName)
    {

        // Integer division truncates to whole megabytes. With maxFileSize 50, a 50.9 MB file
        // counts as 50 and passes, while 51 MB is rejected.
        var fileSize = file.Length / 1024 / 1024;
        if (fileSize > maxFileSize) {
            throw new Exception("超过最大允许上传的文件大小！");
        }
        string fileName = file.FileName;
        // The extension is the text after the last dot, or the whole name if there is none. It is
        // matched case-insensitively against the comma-split setting, so "PNG" passes and
        // untrimmed entries must match exactly.
        var suffix = fileName.Substring(fileName.LastIndexOf(".") + 1);
        string datePath = DateTime.Now.ToString("yyyy/MM/dd") + "/";
        if (!this.suffix.Split(',').Contains(suffix, StringComparer.OrdinalIgnoreCase))
        {
            throw new Exception("违法上传！");
        }
        // Without a random name, any client-supplied directory part is stripped by cutting after
        // the last '/' or '\'.
        fileName = isRandomFileName ? $"{Guid.NewGuid().ToString()}.{suffix}" : fileName.Substring(fileName.LastIndexOfAny(new[] { '/', '\\' }) + 1);


        string uri = $"{saveDir}{datePath}";
        // The returned path uses accessDir when it is set, otherwise saveDir. For example, with
        // saveDir "/uploads/" and no accessDir, the result is "/uploads/yyyy/MM/dd/<guid>.png".
        string uriAccessPath = string.IsNullOrEmpty(accessDir) ? saveDir : accessDir;


        string rootPath = string.IsNullOrEmpty(webHostEnvironment.WebRootPath) ? webHostEnvironment.ContentRootPath : webHostEnvironment.WebRootPath;
        // CreateDirectory builds any missing nested date folders and also succeeds when the folder
        // already exists. The leading '/' is trimmed so Path.Combine keeps rootPath.
        var dir = System.IO.Directory.CreateDirectory(Path.Combine(rootPath, uri.TrimStart('/')));
        var path = Path.GetFullPath($"{dir.FullName}{fileName}");

        // File.Create overwrites an existing file of the same name, which can happen when
        // isRandomFileName is false.
        using (FileStream fs = File.Create(path))
        {
            // Copy the file to the upload stream
            file.CopyTo(fs);
        }

        return uriAccessPath + datePath + fileName;
    }

}
