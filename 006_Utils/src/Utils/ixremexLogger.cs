using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Filters;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Utils
{
    /// <summary>
    /// Static logger that, on every call, builds a new file-backed writer, writes one entry and
    /// disposes it; all writes go through LoggerLock so only one writer exists at a time.
    /// </summary>
    public class ixremexLogger
    {
        /// <summary>
        /// The lock is needed because each call replaces and then disposes the shared static
        /// _writer, so a second thread could otherwise write to a writer that is already disposed.
        /// </summary>
        private static readonly object LoggerLock = new object();
        /// <summary>
        /// Only valid inside the lock, between the Init that creates it and the Dispose that
        /// follows the single write.
        /// </summary>
        private static LogWriter _writer;

        /// <summary>
        /// Builds the target path as Logs, then Info or Error, then a file named by the current
        /// date and the logger type, under the assembly's folder; for Error and BLL the file name
        /// has the form MM_dd_yyyy_BLL.log.
        /// </summary>
        private static void Init(LoggerType loggerType, MessageType messageType)
        {
            var formatter = new TextFormatter("Timestamp: {timestamp}{newline}Message: {message}{newline}");
            // CodeBase is a URI, so it goes through Uri.LocalPath to get a file-system path before
            // taking its directory.
            string logdir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            logdir = logdir.MakeEndWithSeparator(false).MakeEndWith("bin", false);
            logdir = Path.Combine(logdir, "Logs");
            switch (messageType)
            {
                case MessageType.Info:
                // Any message type not matched below shares the Info branch and goes to the Info
                // folder.
                default:
                    logdir = Path.Combine(logdir, "Info");
                    break;

                case MessageType.Error:
                    logdir = Path.Combine(logdir, "Error");
                    break;
            }

            // Uses local time, and because Init runs on each write, entries roll into a new file
            // when the day changes.
            string date = DateTime.Now.Date.ToString("MM_dd_yyyy");
            switch (loggerType)
            {
                case LoggerType.WEB:
                    logdir = Path.Combine(logdir, date + "_WEB.log");
                    break;

                case LoggerType.SendingEmail:
                    logdir = Path.Combine(logdir, date + "_SendingEmail.log");
                    break;

                case LoggerType.BLL:
                    logdir = Path.Combine(logdir, date + "_BLL.log");
                    break;

                case LoggerType.Traces:
                    logdir = Path.Combine(logdir, date + "_Traces.log");
                    break;

                case LoggerType.Client:
                    logdir = Path.Combine(logdir, date + "_Client.log");
                    break;

                case LoggerType.Pricing:
                    logdir = Path.Combine(logdir, date + "_Pricing.log");
                    break;
            }
            // The dash strings are written as header and footer around each entry in the flat
            // file.
            var textFileListener = new FlatFileTraceListener(logdir, "----------", "----------", formatter);
            var logSource = new LogSource("MainLogSource", SourceLevels.All);
            logSource.Listeners.Add(textFileListener);

            var logSourceEmpty = new LogSource("Empty");
            var traceSources = new Dictionary<string, LogSource>();
            // The only category source is registered under Error, which is also the default
            // category given to the writer below.
            traceSources.Add("Error", logSource);
#pragma warning disable CS0618 // Type or member is obsolete
            // The writer has no filters; the Error category source receives entries, and the empty
            // source fills the two special-source slots.
            _writer = new LogWriterImpl(new ILogFilter[] { }, traceSources, logSourceEmpty, logSourceEmpty, logSource, "Error", false, true);
#pragma warning restore CS0618 // Type or member is obsolete
        }

        public static void Write(Exception exc, LoggerType loggerType)
        {
            lock (LoggerLock)
            {
                // Exceptions always go to the Error folder, whatever message type the caller might
                // otherwise use.
                Init(loggerType, MessageType.Error);
                StringBuilder excMessageBuilder = new StringBuilder();
                excMessageBuilder.Append("Message: " + exc.Message + Environment.NewLine);
                excMessageBuilder.Append("Data: " + exc.Data?.ToString() + Environment.NewLine);
                excMessageBuilder.Append("HelpLink: " + exc.HelpLink + Environment.NewLine);
                // The inner exception's ToString carries its own message and stack; the
                // null-conditional leaves an empty value when there is none.
                excMessageBuilder.Append("InnerException: " + exc.InnerException?.ToString() + Environment.NewLine);
                excMessageBuilder.Append("Source: " + exc.Source + Environment.NewLine);
                excMessageBuilder.Append("StackTrace: " + exc.StackTrace + Environment.NewLine);
                excMessageBuilder.Append("TargetSite: " + exc.TargetSite?.ToString());
                LogEntry entry = new LogEntry
                {
                    Message = excMessageBuilder.ToString()
                };
                _writer.Write(entry);
                // Disposing after each write releases the file, and the next call builds a fresh
                // writer.
                _writer.Dispose();
            }
        }

        public static void Write(string message, LoggerType loggerType, MessageType messageType = MessageType.Info)
        {
            lock (LoggerLock)
            {
                Init(loggerType, messageType);
                LogEntry entry = new LogEntry
                {
                    Message = message
                };
                _writer.Write(entry);
                _writer.Dispose();
            }
        }

        /// <summary>
        /// Captures the current call stack with file information, formats each frame as
        /// ---file:line:column method, and passes the text to Write; a frame without file data but
        /// with a method prints as ---:0:0 followed by the method signature.
        /// </summary>
        public static void PrintStack(LoggerType loggerType, MessageType messageType = MessageType.Info)
        {
            var stackFrames = new StackTrace(true).GetFrames();
            string stackTrace = "StackTrace\n";
            if (stackFrames != null)
            {
                foreach (var frame in stackFrames)
                {
                    // A frame is kept if any one of file name, line, column or method is present.
                    if (!string.IsNullOrEmpty(frame.GetFileName())
                        || frame.GetFileLineNumber() != 0
                        || frame.GetFileColumnNumber() != 0
                        || frame.GetMethod() != null)
                    {
                        stackTrace += "---" + frame.GetFileName() + ":" + frame.GetFileLineNumber().ToString()
                            + ":" + frame.GetFileColumnNumber().ToString()
                            + " " + frame.GetMethod()?.ToString() + "\n";
                    }
                }
            }
            else
            {
                stackTrace += "StackTrace was Null\n";
            }
            stackTrace += "EndStackTrace\n";
            ixremexLogger.Write(stackTrace, loggerType, messageType);
        }

        /// <summary>
        /// Uses reflection to list every public instance property as one "Name = Value" line; a
        /// null value appends nothing after the equals sign.
        /// </summary>
        public static string GetLogFor(object target)
        {
            // Select is lazy, so the property getters run during the foreach below, and a getter
            // that throws makes the whole call throw.
            var propertyNameAndValues = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(property => new { Name = property.Name, Value = property.GetValue(target, null) });

            var stringBuilder = new StringBuilder();

            foreach (var propertyNameAndValue in propertyNameAndValues)
            {
                stringBuilder.Append(propertyNameAndValue.Name).Append(" = ").Append(propertyNameAndValue.Value).AppendLine();
            }

            return stringBuilder.ToString();
        }
    }
}
