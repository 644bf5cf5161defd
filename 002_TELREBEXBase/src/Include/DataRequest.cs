/*
 * Forwards each static call from the pages to the shared request object without changing any
 * argument, so the pages need no reference to that object. Every overload below matches one
 * overload of the same shape on the request object.
 */
using System.Collections.Generic;
using System.Data;
using Common;

namespace TELREBEX.Base
{
    /// <summary>
    /// The pages call DataRequest.X(...) as static methods: each call goes to the one request object
    /// that PluginImpl.Started puts into Include.DataAccess.DataRequest.
    /// </summary>
    public static class DataRequest
    {
        /// <summary>
        /// Read again on every call, not cached, so a call reaches whatever object the property
        /// holds at that moment.
        /// </summary>
        private static Common.DataRequest Current => Include.DataAccess.DataRequest;

        public static DataTable Query(string sql, params DataColumn[] row) => Current.Query(sql, row);
        public static DataTable Query(string sql, bool log) => Current.Query(sql, log);
        public static DataTable Query(string sql, DataColumn row, bool log) => Current.Query(sql, row, log);
        public static DataTable Query(string sql, DataColumn[] row, bool log) => Current.Query(sql, row, log);
        /// <summary>
        /// args fill the ? placeholders of sql in order, as in the view models' calls such as
        /// "WHERE O.ID = ?" with new object[] { OrderId }.
        /// </summary>
        public static DataTable Query(string sql, object[] args, DataColumn row = null, bool log = false) => Current.Query(sql, args, row, log);
        public static DataTable Query(string sql, object[] args, DataColumn[] row, bool log) => Current.Query(sql, args, row, log);
        public static Dictionary<string, object> QueryDictionary(string sql, bool keepColumns = false) => Current.QueryDictionary(sql, keepColumns);
        public static Dictionary<string, object> QueryDictionary(string sql, object[] args, bool keepColumns = false) => Current.QueryDictionary(sql, args, keepColumns);
        public static List<T> QueryList<T>(string sql, object[] args = null) => Current.QueryList<T>(sql, args);
        public static T QueryOne<T>(string sql, object[] args = null) => Current.QueryOne<T>(sql, args);
        /// <summary>
        /// timeout is passed on as given; the view models pass 300000 explicitly, the same as the
        /// default.
        /// </summary>
        public static Result<T> Post<T>(string path, string json, int timeout = 300000) => Current.Post<T>(path, json, timeout);
    }
}
