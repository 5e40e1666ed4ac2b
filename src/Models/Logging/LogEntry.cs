/*
 * Observable log line. The generated TimeStamp, Index and Message properties notify on change,
 * TimeStampString formats the time to milliseconds, and the collapsible variant holds child
 * entries.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DaldeDor.UI.Models.Logging
{
    public partial class LogEntry : ObservableObject
    {
        [ObservableProperty]
        private DateTimeOffset _timeStamp;
        [ObservableProperty]
        private int _index;
        [ObservableProperty]
        private string _message;
        public string TimeStampString => $"{TimeStamp:yyyy-MM-dd HH:mm:ss.fff}";
    }

    public class CollapsibleLogEntry : LogEntry
    {
        public List<LogEntry> Contents { get; set; } = new();
    }
}
