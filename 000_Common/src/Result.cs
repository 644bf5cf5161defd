namespace Common
{
    /// <summary>
    /// The answer of a REST call: Status "success" or not, Message, and Data converted to T.
    /// </summary>
    public class Result<T> : Common.Utils.JSONResult
    {
        public T Data { get; set; }
    }
}
