/*
 * One log entry: severity and source as enums, subject and detail text, exception text and call
 * stack, the method, machine and site it came from, and when it was created.
 */
using System;
using ValmeDex.Contracts.Enumerations;

namespace ValmeDex.Contracts.Models.Logging
{
    public class NotificationLogDetails
    {
        public int Id { get; set; }
        public LoggingType Type { get; set; }
        public LoggingSource Source { get; set; }
        public string Subject { get; set; }
        public string Details { get; set; }
        public string ExceptionText { get; set; }
        public string CallStack { get; set; }
        public string MethodName { get; set; }
        public string MachineName { get; set; }
        public string SiteURL { get; set; }
        /// <summary>
        /// If never set, this stays at DateTime.MinValue.
        /// </summary>
        public DateTime DateCreated { get; set; }
    }
}
