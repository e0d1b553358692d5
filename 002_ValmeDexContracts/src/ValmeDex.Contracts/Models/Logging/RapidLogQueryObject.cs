/*
 * Filter criteria for log entries, using the same text fields as NotificationLogDetails. It adds
 * an optional creation-time range, and takes severity and source as nullable integers rather than
 * enums.
 */
using System;

namespace ValmeDex.Contracts.Models.Logging
{
    public class RapidLogQueryObject : BaseQueryObject
    {
        public string Subject { get; set; }
        public string Details { get; set; }
        public string ExceptionText { get; set; }
        public string CallStack { get; set; }
        public string MethodName { get; set; }
        public string MachineName { get; set; }
        public string SiteURL { get; set; }
        public DateTime? DateCreatedMin { get; set; }
        public DateTime? DateCreatedMax { get; set; }
        public int? TypeId { get; set; }
        public int? SourceId { get; set; }
    }
}
