// Stand-in for the TELREBEX backend server, which cannot be had here (see README.md, "The stand-in
// server"). POST /query runs the client's Oracle SQL for real on MariaDB in
// sql_mode=ORACLE; every other POST path is recorded in t_rest_call and answered with success, except
// /fm/findPayAccount, answered with the account's balance in t_cache_amount, and the paths whose answer is
// the backend's own logic (NotBuilt), answered with a failure. A GET answers 404: the stand-in holds no files.
// Usage: Server <port> [<MySqlConnector connection string>]  (or the connection string in TELREBEX_DB).
// Listens on 127.0.0.1 only.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using MySqlConnector;

var port = args.Length > 0 ? args[0] : "5080";
var connection = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("TELREBEX_DB")
    ?? "Server=127.0.0.1;Port=5306;User ID=telrebex;Password=telrebex;Database=telrebex";
// start.sh runs MariaDB with NO_BACKSLASH_ESCAPES (Oracle literals know no backslash escapes).
connection = new MySqlConnectionStringBuilder(connection) { NoBackslashEscapes = true }.ConnectionString;

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Stand-in server listening on http://127.0.0.1:{port}/");
while (true)
{
    var ctx = await listener.GetContextAsync();
    _ = Task.Run(async () =>
    {
        if (ctx.Request.HttpMethod != "POST")
        {
            ctx.Response.StatusCode = 404;
            ctx.Response.Close();
            return;
        }
        var body = await new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEndAsync();
        var answer = await Answer(connection, ctx.Request.Url.AbsolutePath, ctx.Request.RawUrl, body);
        ctx.Response.ContentType = "application/json; charset=utf-8";
        ctx.Response.ContentLength64 = answer.Length;
        await ctx.Response.OutputStream.WriteAsync(answer);
        ctx.Response.Close();
    });
}

static async Task<byte[]> Answer(string connection, string path, string rawUrl, string body)
{
    string status = "success", message = "", value = null;
    List<(string Name, string Type)> columns = null;
    var rows = new List<object[]>();
    try
    {
        await using var db = new MySqlConnection(connection);
        await db.OpenAsync();
        if (path == "/query")
        {
            using var request = JsonDocument.Parse(body);
            await using var cmd = new MySqlCommand(Rewrite(request.RootElement.GetProperty("sql").GetString()), db);
            if (request.RootElement.TryGetProperty("params", out var ps) && ps.ValueKind == JsonValueKind.Array)
                foreach (var p in ps.EnumerateArray())
                    cmd.Parameters.Add(new MySqlParameter { Value = p.ValueKind switch
                    {
                        JsonValueKind.String => p.GetString(),
                        JsonValueKind.Number => p.TryGetInt64(out var l) ? l : p.GetDecimal(),
                        JsonValueKind.True => true,
                        JsonValueKind.False => false,
                        JsonValueKind.Null => DBNull.Value,
                        _ => (object)p.GetRawText()
                    } });
            await using var reader = await cmd.ExecuteReaderAsync();
            columns = new();
            for (var i = 0; i < reader.FieldCount; i++)
            {
                var code = Type.GetTypeCode(reader.GetFieldType(i));
                columns.Add((reader.GetName(i).ToUpperInvariant(),
                    code >= TypeCode.SByte && code <= TypeCode.Decimal ? "number" : code == TypeCode.DateTime ? "date" : "string"));
            }
            while (await reader.ReadAsync())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
        }
        else
        {
            await using var cmd = new MySqlCommand("insert into t_rest_call (path, request_body, call_time) values (?, ?, sysdate)", db);
            cmd.Parameters.Add(new MySqlParameter { Value = rawUrl });
            cmd.Parameters.Add(new MySqlParameter { Value = body });
            await cmd.ExecuteNonQueryAsync();
            if (path == "/fm/findPayAccount")
            {
                using var request = JsonDocument.Parse(body);
                var account = request.RootElement.GetProperty("payAccount");
                await using var balance = new MySqlCommand("select nvl(sum(amount), 0) from t_cache_amount where pay_account = ?", db);
                balance.Parameters.Add(new MySqlParameter { Value = account.ValueKind == JsonValueKind.String ? account.GetString() : account.GetRawText() });
                value = (Convert.ToDecimal(await balance.ExecuteScalarAsync()) / 1.0000000000000000000000000000m).ToString(CultureInfo.InvariantCulture);
            }
            else if (NotBuilt.IsMatch(path))
            {
                status = "error";
                message = "The stand-in server does not build this answer (the backend's own logic): " + path;
            }
        }
    }
    catch (Exception e)
    {
        status = "error";
        message = e.Message;
        columns = null;
    }

    var buffer = new MemoryStream();
    using (var w = new Utf8JsonWriter(buffer, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
    {
        w.WriteStartObject();
        w.WriteString("status", status);
        w.WriteString("message", message);
        if (value != null)
            w.WriteString("data", value);
        else if (columns == null)
            w.WriteNull("data");
        else
        {
            w.WriteStartObject("data");
            w.WriteStartArray("columns");
            foreach (var c in columns)
            {
                w.WriteStartObject();
                w.WriteString("name", c.Name);
                w.WriteString("type", c.Type);
                w.WriteEndObject();
            }
            w.WriteEndArray();
            w.WriteStartArray("rows");
            foreach (var row in rows)
            {
                w.WriteStartArray();
                foreach (var v in row)
                {
                    var code = Type.GetTypeCode(v.GetType());
                    if (v is DBNull)
                        w.WriteNullValue();
                    else if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
                        w.WriteNumberValue(Convert.ToDecimal(v) / 1.0000000000000000000000000000m); // drops trailing zeros, like Oracle NUMBER
                    else if (v is DateTime t)
                        w.WriteStringValue(t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    else if (v is byte[] b)
                        w.WriteStringValue(Encoding.UTF8.GetString(b));
                    else
                        w.WriteStringValue(Convert.ToString(v, CultureInfo.InvariantCulture));
                }
                w.WriteEndArray();
            }
            w.WriteEndArray();
            w.WriteEndObject();
        }
        w.WriteEndObject();
    }
    return buffer.ToArray();
}

// The only changes made to the client's SQL, outside its string literals: the reserved column names
// KEY and VALUE quoted, Oracle's date arithmetic on SYSDATE (SYSDATE - n days, SYSDATE - date in days),
// a -- comment without a space after it, a space after a ? that a word follows (?and, which MySqlConnector
// takes for a named parameter), LISTAGG(x, sep) WITHIN GROUP (ORDER BY y) and (WMSYS.)WM_CONCAT(x)
// as GROUP_CONCAT.
static string Rewrite(string sql)
{
    var literals = new List<string>();
    var s = Regex.Replace(sql, "'(?:[^']|'')*'", m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0001"; });
    s = Regex.Replace(s, @"(?<![\w`""])(KEY|VALUE)(?![\w`""])", "`$1`", RegexOptions.IgnoreCase);
    s = Regex.Replace(s, @"\bSYSDATE\s*-\s*(\d+)\b", "SYSDATE - INTERVAL $1 DAY", RegexOptions.IgnoreCase);
    s = Regex.Replace(s, @"\bSYSDATE\s*-\s*(?!INTERVAL\b)([A-Za-z_][\w.]*)", "TIMESTAMPDIFF(SECOND, $1, SYSDATE) / 86400", RegexOptions.IgnoreCase);
    s = Regex.Replace(s, @"--(?=\S)", "-- ");
    s = Regex.Replace(s, @"\?(?=\w)", "? ");
    s = Regex.Replace(s, @"\b(?:WMSYS\s*\.\s*)?WM_CONCAT\s*\(", "GROUP_CONCAT(", RegexOptions.IgnoreCase);
    for (var m = Regex.Match(s, @"\bLISTAGG\s*\(", RegexOptions.IgnoreCase); m.Success;
         m = Regex.Match(s, @"\bLISTAGG\s*\(", RegexOptions.IgnoreCase))
    {
        int open = m.Index + m.Length - 1, close = Close(s, open), comma = open;
        for (int i = open + 1, depth = 0; i < close; i++)
            if (s[i] == '(') depth++;
            else if (s[i] == ')') depth--;
            else if (s[i] == ',' && depth == 0) comma = i;
        var x = comma == open ? s[(open + 1)..close] : s[(open + 1)..comma];
        var separator = comma == open ? "''" : s[(comma + 1)..close];
        var within = Regex.Match(s[(close + 1)..], @"^\s*WITHIN\s+GROUP\s*\(\s*ORDER\s+BY\s", RegexOptions.IgnoreCase);
        int end = close;
        var order = "";
        if (within.Success)
        {
            end = Close(s, s.IndexOf('(', close + 1));
            order = " ORDER BY " + s[(close + 1 + within.Length)..end];
        }
        s = s[..m.Index] + "GROUP_CONCAT(" + x + order + " SEPARATOR " + separator + ")" + s[(end + 1)..];
    }
    return Regex.Replace(s, "\u0001(\\d+)\u0001", m => literals[int.Parse(m.Groups[1].Value)]);
}

// Index of the ')' that closes the '(' at open.
static int Close(string s, int open)
{
    for (int i = open, depth = 0; i < s.Length; i++)
        if (s[i] == '(') depth++;
        else if (s[i] == ')' && --depth == 0) return i;
    throw new ArgumentException("unbalanced parentheses");
}

// The paths whose callers read an answer that is the backend's own logic: files, labels, prices, cost
// trials, import parsing, waybill number series, the attachment store, the SKU check, the amount to be paid,
// the JS rule test.
partial class Program
{
    static readonly Regex NotBuilt = new(@"^/(fm/orderFee/(downloadBill|queryBePaidFee|getFunds)|order/(downloadExecl|telrebexDownloadExecl"
        + @"|downloadPreBoxItem|downloadBoxItem|downloadCustomList|telrebexImportOrder|getWaybillNum|attachment/add)|label"
        + @"|calculationOrder/price|serviceProviderBill/calculateCost|good/checkSku|client/priceJsTest)(/|$)");
}
