/*
 * Carries one loading notification: an id, a stage from LoadingEventType, and optionally a message
 * and a duration. The four constructors cover each mix of message and duration. Fields that a
 * constructor skips keep their defaults, so Message is null and Duration is 0 unless they are
 * given.
 */
namespace TELREBEX.Base.Data
{
    public class LoadingEvent
    {
        public enum LoadingEventType
        {
            Start,
            Finish,
            Success,
            Failed
        }

        public LoadingEvent(string id, LoadingEventType type) 
        {
            Id = id;
            Type = type;
        }

        public LoadingEvent(string id, LoadingEventType type, string message)
        {
            Id = id;
            Type = type;
            Message = message;
        }
        public LoadingEvent(string id, LoadingEventType type, string message, long duration)
        {
            Id = id;
            Type = type;
            Message = message;
            Duration = duration;
        }

        public LoadingEvent(string id, LoadingEventType type, long duration)
        {
            Id = id;
            Type = type;
            Duration = duration;
        }


        public string Id { get; set; }

        public LoadingEventType Type { get; set; }

        public string Message { get; set; }

        public long Duration { get; set; }
    }
}
