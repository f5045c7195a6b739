/*
 * Hashes text to MD5 hex, as used for passwords and request signatures.
 */
using System.Security.Cryptography;
using System.Text;

namespace Allelor.Core.Support.Security;

public static class Md5Extensions
{
    /// <summary>
    /// UTF-8 文本的 MD5 (十六进制)
    /// </summary>
    public static string toMd5(this string text)
    {
        // Convert.ToHexString returns uppercase, so callers lowercase it.
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
