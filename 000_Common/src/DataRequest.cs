using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Common
{
    /// <summary>
    /// Client of the backend server: SQL queries with JDBC-style ? parameters (POST /query) and
    /// JSON REST calls (POST to a path), both to URL with the Key and Secret headers.
    /// The DataColumn arguments (row) are added to the returned table, each row holding the
    /// column's DefaultValue. The trailing bool of Query (log) writes the SQL and its parameters to
    /// Trace; that of QueryDictionary (keepColumns) keeps the columns, with null values, when there is no row.
    /// In a returned table, numbers are decimal and dates are text ("yyyy-MM-dd HH:mm:ss"); a null, or "" in a
    /// column that is not text, written into a row is stored as DBNull, in the table and in its Clone() and Copy().
    /// </summary>
    public class DataRequest
    {
        private const int QueryTimeout = 300000;

        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        public string Key { get; set; }

        public string Secret { get; set; }

        public string URL { get; set; }

        public DataTable Query(string sql, params DataColumn[] row)
        {
            return Query(sql, null, row, false);
        }

        public DataTable Query(string sql, bool log)
        {
            return Query(sql, null, (DataColumn[])null, log);
        }

        public DataTable Query(string sql, DataColumn row, bool log)
        {
            return Query(sql, null, row == null ? null : new[] { row }, log);
        }

        public DataTable Query(string sql, DataColumn[] row, bool log)
        {
            return Query(sql, null, row, log);
        }

        public DataTable Query(string sql, object[] args)
        {
            return Query(sql, args, (DataColumn[])null, false);
        }

        public DataTable Query(string sql, object[] args, DataColumn row, bool log = false)
        {
            return Query(sql, args, row == null ? null : new[] { row }, log);
        }

        public DataTable Query(string sql, object[] args, DataColumn[] row, bool log)
        {
            DataTable table = Execute(sql, args, log);
            if (row != null)
            {
                foreach (DataColumn column in row)
                {
                    // A column can belong to one table only, and callers may pass the same one
                    // to many queries, so a copy is added.
                    DataColumn copy = new DataColumn(column.ColumnName, column.DataType);
                    copy.DefaultValue = column.DefaultValue;
                    table.Columns.Add(copy);
                    foreach (DataRow r in table.Rows)
                    {
                        r[copy] = copy.DefaultValue;
                    }
                }
                table.AcceptChanges();
            }
            return table;
        }

        public Dictionary<string, object> QueryDictionary(string sql)
        {
            return QueryDictionary(sql, null, false);
        }

        public Dictionary<string, object> QueryDictionary(string sql, bool keepColumns)
        {
            return QueryDictionary(sql, null, keepColumns);
        }

        /// <summary>
        /// The first row by column name, DB nulls as null. When there is no row: null, or with
        /// keepColumns every column with a null value.
        /// </summary>
        public Dictionary<string, object> QueryDictionary(string sql, object[] args, bool keepColumns = false)
        {
            DataTable table = Execute(sql, args, false);
            if (table.Rows.Count == 0 && !keepColumns)
            {
                return null;
            }
            Dictionary<string, object> result = new Dictionary<string, object>();
            foreach (DataColumn column in table.Columns)
            {
                object value = table.Rows.Count == 0 ? null : table.Rows[0][column];
                result[column.ColumnName] = value is DBNull ? null : value;
            }
            return result;
        }

        /// <summary>
        /// The first column of every row, converted to T.
        /// </summary>
        public List<T> QueryList<T>(string sql, object[] args = null)
        {
            DataTable table = Execute(sql, args, false);
            return table.Rows.Cast<DataRow>().Select(r => Converter.Convert<T>(r[0])).ToList();
        }

        /// <summary>
        /// The first column of the first row converted to T; default(T) when there is no row.
        /// </summary>
        public T QueryOne<T>(string sql, object[] args = null)
        {
            DataTable table = Execute(sql, args, false);
            if (table.Rows.Count == 0 || table.Columns.Count == 0)
            {
                return default(T);
            }
            return Converter.Convert<T>(table.Rows[0][0]);
        }

        /// <summary>
        /// Posts the JSON text to the path and returns the answer with its data converted to T.
        /// </summary>
        public Result<T> Post<T>(string path, string json, int timeout = 300000)
        {
            string answer = Send(path, json, timeout);
            return JsonConvert.DeserializeObject<Result<T>>(answer);
        }

        private DataTable Execute(string sql, object[] args, bool log)
        {
            JArray parameters = new JArray();
            if (args != null)
            {
                foreach (object arg in args)
                {
                    parameters.Add(ToJson(arg));
                }
            }
            if (log)
            {
                Trace.WriteLine(sql + Environment.NewLine + "params: " + parameters.ToString(Formatting.None));
            }
            JObject body = new JObject();
            body["sql"] = sql;
            body["params"] = parameters;
            string text = Send("/query", body.ToString(Formatting.None), QueryTimeout);

            JObject answer = JsonConvert.DeserializeObject<JObject>(text, new JsonSerializerSettings
            {
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Decimal
            });
            string status = (string)answer.GetValue("status", StringComparison.OrdinalIgnoreCase);
            if (status != "success")
            {
                throw new Exception((string)answer.GetValue("message", StringComparison.OrdinalIgnoreCase));
            }
            JObject data = (JObject)answer.GetValue("data", StringComparison.OrdinalIgnoreCase);

            DataTable table = new QueryTable();
            List<string> types = new List<string>();
            foreach (JToken column in (JArray)data.GetValue("columns", StringComparison.OrdinalIgnoreCase))
            {
                string name = (string)((JObject)column).GetValue("name", StringComparison.OrdinalIgnoreCase);
                string type = (string)((JObject)column).GetValue("type", StringComparison.OrdinalIgnoreCase);
                types.Add(type);
                table.Columns.Add(name, type == "number" ? typeof(decimal) : typeof(string));
            }
            foreach (JToken row in (JArray)data.GetValue("rows", StringComparison.OrdinalIgnoreCase))
            {
                JArray cells = (JArray)row;
                object[] values = new object[types.Count];
                for (int i = 0; i < types.Count; i++)
                {
                    object value = ((JValue)cells[i]).Value;
                    if (value == null)
                    {
                        values[i] = DBNull.Value;
                    }
                    else if (types[i] == "number")
                    {
                        values[i] = System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        values[i] = System.Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                }
                table.Rows.Add(values);
            }
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// A ? parameter as JSON: null, number, boolean, a date as "yyyy-MM-dd HH:mm:ss", or text.
        /// </summary>
        private static JToken ToJson(object value)
        {
            if (value == null || value is DBNull)
            {
                return JValue.CreateNull();
            }
            if (value is DateTime)
            {
                return new JValue(((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture));
            }
            if (value is bool || value is string || value is decimal || value is double || value is float
                || value is int || value is long || value is short || value is byte
                || value is uint || value is ulong || value is ushort || value is sbyte)
            {
                return new JValue(value);
            }
            return new JValue(value.ToString());
        }

        private string Send(string path, string json, int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL.TrimEnd('/') + path);
            request.Method = "POST";
            request.ContentType = "application/json; charset=utf-8";
            request.Headers["Key"] = Key;
            request.Headers["Secret"] = Secret;
            request.Timeout = timeout;
            request.ReadWriteTimeout = timeout;
            byte[] bytes = Encoding.UTF8.GetBytes(json ?? "");
            request.ContentLength = bytes.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                // An error status still carries the server's JSON answer with the reason.
                response = e.Response as HttpWebResponse;
                if (response == null)
                {
                    throw;
                }
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// The table of a query: a null, or "" in a column that is not text, is stored as DBNull; Clone() and Copy() keep the rule.
    /// </summary>
    public class QueryTable : DataTable
    {
        public QueryTable()
        {
            ColumnChanging += (sender, e) =>
            {
                if (e.ProposedValue == null || (e.Column.DataType != typeof(string) && "".Equals(e.ProposedValue)))
                {
                    e.ProposedValue = DBNull.Value;
                }
            };
        }
    }
}
