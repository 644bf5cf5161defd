namespace Common.Utils
{
    /// <summary>
    /// Status ("success" when the call worked) and Message of a server answer.
    /// </summary>
    public class JSONResult
    {
        public string Status { get; set; }

        public string Message { get; set; }
    }
}
