/*
 * Hosts the real program in-process and gives the tests helpers for signed HTTP calls, for direct
 * SQL against the same database, and for reading passwords that the program mails. Every request
 * goes to /api/allelor/bms/ with a timestamp header and a sign header, where sign is the lowercase
 * MD5 of the timestamp followed by the configured sign key. The HTTP client and the seeded admin's
 * token are created on first use and then reused by every test. The assembly attribute turns off
 * parallel runs, so tests that count rows or read the newest mail do not interfere with one
 * another.
 */
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using Allelor.Core.Support.Security;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Allelor.Tests;

/// <summary>
/// Every class marked [Collection("app")] receives this one shared AppFixture instance.
/// </summary>
[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }

/// <summary>
/// The real program (Program.cs) on the MariaDB that scripts/services.sh starts, and signed calls to it.
/// </summary>
public class AppFixture : WebApplicationFactory<Program>
{
    /// <summary>
    /// The MD5 that the seeded "admin" account logs in with; login always sends hashes, never plain
    /// text.
    /// </summary>
    public const string SEED_PASSWORD_MD5 = "01aaacfa5159477ac1c6c3a1a7b2de18";

    /// <summary>
    /// Computed once, when the type is first used, and used by mailedPassword to find the .mail
    /// folder.
    /// </summary>
    public static readonly string root = findRoot();

    private string _adminToken;

    /// <summary>
    /// CreateClient starts the in-process server, so nothing runs until a test first sends a
    /// request.
    /// </summary>
    public HttpClient client => _client ??= CreateClient();
    private HttpClient _client;

    public IConfiguration configuration => Services.GetRequiredService<IConfiguration>();

    /// <summary>
    /// Logged in once and then cached, so every later call uses the same token; the seeded account
    /// must keep its password for the whole run.
    /// </summary>
    public string adminToken => _adminToken ??= login("admin", SEED_PASSWORD_MD5)["token"]!.ToString();

    private static string findRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test binary folder until db/schema.sql exists; if no ancestor holds
        // it, dir turns null at the file system root and the dereference throws.
        while (!File.Exists(Path.Combine(dir!.FullName, "db", "schema.sql")))
        {
            dir = dir.Parent;
        }
        return dir.FullName;
    }

    public HttpRequestMessage request(HttpMethod method, string path, object body = null, string token = null)
    {
        var timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        var message = new HttpRequestMessage(method, "/api/allelor/bms/" + path);
        message.Headers.Add("timestamp", timestamp);
        // For example, at timestamp 1700000000 the sign is MD5("1700000000" + key) in lowercase
        // hex; sending the timestamp in its own header lets the server compute the same value.
        message.Headers.Add("sign", (timestamp + configuration["allelor:bms:sign:key"]).toMd5().ToLower());
        if (token != null)
        {
            message.Headers.Add("authorization", token);
        }
        // Ready-made HttpContent, such as the empty form posts used for exports, is sent as it is;
        // any other non-null body becomes JSON, and null sends no body.
        if (body is HttpContent content)
        {
            message.Content = content;
        }
        else if (body != null)
        {
            message.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }
        return message;
    }

    public JObject send(HttpRequestMessage message)
    {
        // Blocks on the async calls and parses the body as JSON, so a reply that is not JSON
        // throws here; raw is used for those cases.
        return JObject.Parse(client.SendAsync(message).Result.Content.ReadAsStringAsync().Result);
    }

    /// <summary>
    /// Returns the response unparsed, with the admin token, for tests that only check the HTTP
    /// status of a failing request.
    /// </summary>
    public HttpResponseMessage raw(HttpMethod method, string path, object body = null)
    {
        return client.SendAsync(request(method, path, body, adminToken)).Result;
    }

    public JObject send(HttpMethod method, string path, object body = null, string token = null)
    {
        return send(request(method, path, body, token));
    }

    public JObject call(HttpMethod method, string path, object body = null)
    {
        return send(method, path, body, adminToken);
    }

    public JObject login(string account, string passwordMd5)
    {
        // The verification code is sent empty.
        return send(HttpMethod.Post, "login", new { account, password = passwordMd5, verificationCode = "" });
    }

    /// <summary>
    /// What the front end does to c and o: AES-CBC/PKCS7 under the program's key and iv, in Base64.
    /// </summary>
    public string encrypt(string text)
    {
        // Key and iv are the UTF-8 bytes of the configured strings, so they must come to valid AES
        // sizes (16, 24 or 32 bytes for the key, 16 for the iv).
        using var aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes(configuration["allelor:dataSafety:key"]!);
        var bytes = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), Encoding.UTF8.GetBytes(configuration["allelor:dataSafety:iv"]!), PaddingMode.PKCS7);
        // The Base64 text is URL-escaped because it is placed in query strings, where '+', '/' and
        // '=' would otherwise be mangled.
        return Uri.EscapeDataString(Convert.ToBase64String(bytes));
    }

    private MySqlCommand command(string sql, object param)
    {
        // A fresh connection for each command, closed through the Disposed handler below when the
        // caller's using block ends.
        var connection = new MySqlConnection(configuration.GetConnectionString("allelor"));
        connection.Open();
        var command = new MySqlCommand(sql, connection);
        // Each public property of param becomes a parameter named "@" + property name, so new {
        // role } binds @role; a null param adds none.
        foreach (var property in param?.GetType().GetProperties() ?? [])
        {
            command.Parameters.AddWithValue("@" + property.Name, property.GetValue(param));
        }
        command.Disposed += (_, _) => connection.Dispose();
        return command;
    }

    public long execute(string sql, object param = null)
    {
        using var command = this.command(sql, param);
        command.ExecuteNonQuery();
        // Callers read this id only after an INSERT, where it is the new row's auto-increment key.
        return command.LastInsertedId;
    }

    public string scalar(string sql, object param = null)
    {
        using var command = this.command(sql, param);
        // Null when the query returns no row; a SQL NULL comes back as DBNull, whose ToString
        // gives an empty string.
        return command.ExecuteScalar()?.ToString();
    }

    /// <summary>
    /// An administrator of its own for a test; its password is "pw-" + account.
    /// </summary>
    public long createAdmin(string account, string isSuper = "0")
    {
        // Mail is account@localhost, the nick name repeats the account, and the password is stored
        // as the lowercase MD5 of "pw-" + account, which tokenOf relies on.
        return execute("INSERT INTO allelor_administrators (account, email, password, nick_name, is_super) VALUES (@account, @email, @password, @account, @isSuper)",
            new { account, email = account + "@localhost", password = ("pw-" + account).toMd5().ToLower(), isSuper });
    }

    /// <summary>
    /// The password in the newest mail that the SMTP server stored for this address.
    /// </summary>
    public string mailedPassword(string address)
    {
        // Newest file first, so when a test mails the same address twice, the latest password
        // wins.
        var mails = new DirectoryInfo(Path.Combine(root, ".mail", "new")).GetFiles().OrderByDescending(file => file.LastWriteTimeUtc);
        foreach (var mail in mails)
        {
            var text = File.ReadAllText(mail.FullName);
            // Headers end at the first blank line; the search assumes "\n" line endings.
            var split = text.IndexOf("\n\n", StringComparison.Ordinal);
            // The "To: " header must match the address exactly and end at a newline, so a longer
            // address that contains this one is not taken.
            if (!text.Substring(0, split).Contains("To: " + address + "\n"))
            {
                continue;
            }
            var body = text.Substring(split + 2);
            if (text.Substring(0, split).Contains("Content-Transfer-Encoding: base64"))
            {
                // Line breaks inside the Base64 body are removed before decoding.
                body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\n", "").Trim()));
            }
            // The password is taken from the first bold run of exactly eight letters or digits; a
            // mail without one gives an empty string, and no matching mail at all gives null.
            return System.Text.RegularExpressions.Regex.Match(body, "<b>([A-Za-z0-9]{8})</b>").Groups[1].Value;
        }
        return null;
    }
}
