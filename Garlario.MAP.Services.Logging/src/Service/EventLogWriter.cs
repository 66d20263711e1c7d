/*
 * Reports internal failures of the logging service to the Windows Application event log under a
 * fixed source name, creating that source on first use. The message is followed by the exception
 * and its chain of inner exceptions, rendered as indented bracketed blocks. Any failure while
 * writing the entry is swallowed, so reporting an error never throws into its caller.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Garlario.MAP.Services.Logging.Service
{
    internal static class EventLogWriter
    {
        private const string EventSourceName = "Garlario.MAP.Services.Logging";

        public static void WriteException(string message, Exception exception)
        {
            try
            {
                if (!EventLog.SourceExists(EventSourceName))
                {
                    EventLog.CreateEventSource(EventSourceName, "Application");
                }

                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(message);
                AppendException(exception, stringBuilder, 0);

                EventLog.WriteEntry(EventSourceName, stringBuilder.ToString(), EventLogEntryType.Error);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Each level indents by two spaces, and an inner exception is nested two levels deeper
        /// than its parent. Example: a top-level exception's [Type] line starts at 2 spaces, its
        /// stack trace at 4, and its inner exception's [Exception] line at 4.
        /// </summary>
        internal static void AppendException(Exception exception, StringBuilder builder, int indentLevel)
        {
            Indent(builder, indentLevel).AppendLine("[Exception]");
            Indent(builder, indentLevel + 1).AppendLine($"[Type]: {exception.GetType()}");
            Indent(builder, indentLevel + 1).AppendLine("[Message]: " + exception.Message);
            Indent(builder, indentLevel + 1).AppendLine("[StackTrace]");
            Indent(builder, indentLevel + 2).AppendLine(exception.StackTrace);
            Indent(builder, indentLevel + 1).AppendLine("[/StackTrace]");
            if (exception.InnerException != null)
            {
                Indent(builder, indentLevel + 1).AppendLine("[InnerException]");
                AppendException(exception.InnerException, builder, indentLevel + 2);
                Indent(builder, indentLevel + 1).AppendLine("[/InnerException]");
            }

            Indent(builder, indentLevel).AppendLine("[/Exception]");
        }

        private static StringBuilder Indent(StringBuilder builder, int indentLevel)
        {
            builder.Append(new string(' ', indentLevel * 2));
            return builder;
        }
    }
}
