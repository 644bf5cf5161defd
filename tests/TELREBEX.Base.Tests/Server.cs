using Xunit;

// The tests share the stand-in server's database, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELREBEX.Base.Tests
{
    /// <summary>
    /// Points the plug-in's data access at the stand-in server (stubs/server, started by
    /// stubs/server/start.sh) the way PluginImpl.Started does, and runs the SQL that sets up a test's rows.
    /// </summary>
    public static class Server
    {
        public static void Connect()
        {
            Include.DataAccess.DataRequest = new Common.DataRequest
            {
                Key = "test",
                Secret = "test",
                URL = System.Environment.GetEnvironmentVariable("TELREBEX_SERVER_URL") ?? "http://127.0.0.1:5080"
            };
        }

        public static void Execute(string sql, params object[] args)
        {
            Connect();
            DataRequest.Query(sql, args);
        }
    }
}
