/*
 * Decrypts Base64 ciphertext from the client with AES-CBC and PKCS7 padding, using the configured
 * key and IV.
 */
using System.Security.Cryptography;
using System.Text;
using Allelor.Core.Ioc;

namespace Allelor.Core.Services;

/// <summary>
/// 数据安全: 前端以 AES-CBC/PKCS7 加密并 Base64 编码的条件与排序
/// </summary>
[AllelorComponent]
public class DataSafetyService
{
    [AllelorSettingValue("allelor:dataSafety:key")]
    public string key { get; set; }

    [AllelorSettingValue("allelor:dataSafety:iv")]
    public string iv { get; set; }

    public string decrypt(string text)
    {
        using var aes = Aes.Create();
        // The key's UTF-8 bytes must be 16, 24 or 32 long and the IV's 16, or the cipher throws.
        // Bad Base64 or bad padding also throws.
        aes.Key = Encoding.UTF8.GetBytes(key);
        var plain = aes.DecryptCbc(Convert.FromBase64String(text), Encoding.UTF8.GetBytes(iv), PaddingMode.PKCS7);
        return Encoding.UTF8.GetString(plain);
    }
}
