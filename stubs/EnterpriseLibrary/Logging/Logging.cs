// Stand-in for the few Microsoft.Practices.EnterpriseLibrary.Logging types that Utils.ixremexLogger calls
// (EnterpriseLibrary is not served for this build). It really formats each entry and appends it to the file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging.Filters;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public string Message { get; set; }
        public DateTime TimeStamp { get; set; } = DateTime.UtcNow;
        public ICollection<string> Categories { get; set; } = new List<string>();
    }

    /// <summary>A named set of listeners that an entry is sent to.</summary>
    public class LogSource
    {
        public LogSource(string name) : this(name, SourceLevels.All) { }

        public LogSource(string name, SourceLevels level)
        {
            Name = name;
            Level = level;
        }

        public string Name { get; }
        public SourceLevels Level { get; }
        public List<TraceListener> Listeners { get; } = new List<TraceListener>();

        /// <summary>
        /// Level is stored but never consulted, so every entry reaches every listener, whereas an
        /// Enterprise Library LogSource passes on only the events its level admits.
        /// </summary>
        public void TraceData(LogEntry entry)
        {
            foreach (var listener in Listeners)
            {
                if (listener is IEntryListener entryListener)
                    entryListener.Write(entry);
                else
                    listener.WriteLine(entry.Message);
            }
        }
    }

    internal interface IEntryListener
    {
        void Write(LogEntry entry);
    }

    public abstract class LogWriter : IDisposable
    {
        public abstract void Write(LogEntry entry);
        public abstract void Dispose();
    }

    /// <summary>
    /// Sends each entry to the sources of its categories (the default category when it has none),
    /// to the all-events source, and to the not-processed source when no category has a source.
    /// </summary>
    public class LogWriterImpl : LogWriter
    {
        private readonly IEnumerable<ILogFilter> mFilters;
        private readonly IDictionary<string, LogSource> mTraceSources;
        private readonly LogSource mAllEvents, mNotProcessed, mErrors;
        private readonly string mDefaultCategory;
        private readonly bool mTracingEnabled, mWarnWhenNoCategoriesMatch;

        [Obsolete("Kept as the caller uses it")]
        public LogWriterImpl(IEnumerable<ILogFilter> filters, IDictionary<string, LogSource> traceSources,
            LogSource allEventsTraceSource, LogSource notProcessedTraceSource, LogSource errorsTraceSource,
            string defaultCategory, bool tracingEnabled, bool logWarningsWhenNoCategoriesMatch)
        {
            mFilters = filters;
            mTraceSources = traceSources;
            mAllEvents = allEventsTraceSource;
            mNotProcessed = notProcessedTraceSource;
            mErrors = errorsTraceSource;
            mDefaultCategory = defaultCategory;
            mTracingEnabled = tracingEnabled;
            mWarnWhenNoCategoriesMatch = logWarningsWhenNoCategoriesMatch;
        }

        public override void Write(LogEntry entry)
        {
            foreach (var filter in mFilters)
                if (!filter.ShouldLog(entry))
                    return;

            var categories = entry.Categories.Count > 0 ? entry.Categories : new List<string> { mDefaultCategory };
            var sent = new HashSet<LogSource>();
            foreach (var category in categories)
            {
                LogSource source;
                if (mTraceSources.TryGetValue(category, out source) && sent.Add(source))
                    source.TraceData(entry);
            }

            if (sent.Count == 0)
            {
                mNotProcessed?.TraceData(entry);
                if (mWarnWhenNoCategoriesMatch && mErrors != null)
                    mErrors.TraceData(new LogEntry { Message = "No source for the categories of: " + entry.Message });
            }

            if (mAllEvents != null && !sent.Contains(mAllEvents))
                mAllEvents.TraceData(entry);
        }

        public override void Dispose()
        {
            foreach (var source in mTraceSources.Values)
                foreach (var listener in source.Listeners)
                    listener.Dispose();
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    // ixremexLogger imports this namespace and uses nothing of it; a namespace without a type does not reach other assemblies.
    internal static class NamespaceMarker { }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Filters
{
    public interface ILogFilter
    {
        bool ShouldLog(LogEntry entry);
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    /// <summary>Fills the tokens {timestamp}, {message} and {newline} of a template.</summary>
    public class TextFormatter
    {
        private readonly string mTemplate;

        public TextFormatter(string template)
        {
            mTemplate = template;
        }

        /// <summary>
        /// Only these three tokens are replaced; any other token, such as {category} or {severity},
        /// stays in the text as written, whereas Enterprise Library's TextFormatter fills those
        /// too.
        /// </summary>
        public string Format(LogEntry entry)
        {
            return mTemplate.Replace("{timestamp}", entry.TimeStamp.ToString("u"))
                .Replace("{message}", entry.Message)
                .Replace("{newline}", Environment.NewLine);
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    /// <summary>Appends each formatted entry, between a header and a footer line, to a text file.</summary>
    public class FlatFileTraceListener : TraceListener, IEntryListener
    {
        private readonly string mFileName, mHeader, mFooter;
        private readonly TextFormatter mFormatter;

        public FlatFileTraceListener(string fileName, string header, string footer, TextFormatter formatter)
        {
            mFileName = fileName;
            mHeader = header;
            mFooter = footer;
            mFormatter = formatter;
        }

        public void Write(LogEntry entry)
        {
            Append(mHeader + Environment.NewLine + mFormatter.Format(entry) + mFooter + Environment.NewLine);
        }

        public override void Write(string message) => Append(message);

        public override void WriteLine(string message) => Append(message + Environment.NewLine);

        private void Append(string text)
        {
            string dir = Path.GetDirectoryName(mFileName);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.AppendAllText(mFileName, text);
        }
    }
}
