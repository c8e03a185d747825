/*
 * One log entry. The full constructor stamps Date with local time and stores the exception's
 * ToString text, which includes the stack trace, or null when no exception is given. The empty
 * constructor leaves every field at its default.
 */
using System;

namespace Ixrono.App4Sales.Client.Models
{
    public class Log
    {
        public Log()
        {
        }

        public Log(LogLevel level, string type, string message, Exception exception, string json)
        {
            Date = DateTime.Now;
            Level = level;
            Type = type;
            Message = message;
            Exception = exception?.ToString();
            Json = json;
        }

        public DateTime Date { get; set; }
        public LogLevel Level { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
        public string Json { get; set; }
    }
}
