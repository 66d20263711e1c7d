/*
 * Captures one log call and renders it as a single XML "Log" element. The timestamp is taken in
 * local time at construction, while the message text and extra data are produced only when Format
 * runs, through the supplied delegates. Format writes the fixed attributes, then the caller's own
 * attributes (such as the application info), activity details, the message, activity tags and
 * custom data. It returns the element as a string ending in a newline, ready to append to an open
 * log file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.Logging.Client.Channel;

namespace Garlario.MAP.Services.Logging
{
    internal class XmlLogMessage
    {
        private const string MessageType = "GeneralMessage";
        internal readonly ActivityId ActivityId;
        internal readonly string ChannelName;
        internal readonly Func<string> MessageProvider;
        public readonly Severity Severity;
        internal readonly DateTime Timestamp;
        internal readonly Action<IDataBuilder> DataProvider;

        public XmlLogMessage(string channelName,
            Func<string> messageProvider,
            ActivityId activityId,
            Action<IDataBuilder> dataProvider,
            Severity severity)
        {
            Timestamp = DateTime.Now;
            ActivityId = activityId;
            ChannelName = channelName;
            MessageProvider = messageProvider;
            Severity = severity;
            DataProvider = dataProvider;
        }

        /// <summary>
        /// addAdditionalEntries runs while the start element is still open, so it may add
        /// attributes; ApplicationInfoAppender.AddInfo is made for this slot.
        /// </summary>
        public string Format(Action<XmlTextWriter> addAdditionalEntries)
        {
            using var memoryStream = new MemoryStream();
            using var writer = new XmlTextWriter(memoryStream, Encoding.UTF8);

            writer.WriteStartElement("Log");
            // MsgID is always written empty.
            writer.WriteAttributeString("MsgID", string.Empty);
            writer.WriteAttributeString("TimeStamp", Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff"
                , DateTimeFormatInfo.InvariantInfo));
            writer.WriteAttributeString("Channel", ChannelName);
            writer.WriteAttributeString("Type", MessageType);
            writer.WriteAttributeString("Severity", Severity.ToString());
            addAdditionalEntries?.Invoke(writer);
            WriteActivityId(writer);
            WriteActivityPath(writer);
            writer.WriteAttributeString("Message", MessageProvider());
            WriteActivityPathTags(writer);
            DataProvider?.Invoke(new XmlDataBuilder(writer));
            writer.WriteEndElement();
            // The trailing newline puts each entry on its own line in the file.
            writer.WriteString(Environment.NewLine);
            writer.Flush();

            // The bytes are decoded back to text and any U+FEFF byte order mark is trimmed, so the
            // entry can be written into the middle of a file without stray marks.
            var textContent = Encoding.UTF8.GetString(memoryStream.ToArray());
            return RemoveUtf8Bom(textContent);
        }

        private void WriteActivityId(XmlWriter writer)
        {
            // ActivityId.None gets no identifier attributes, but Chain is still written afterwards
            // for every message.
            if (ActivityId == ActivityId.None)
            {
                return;
            }

            writer.WriteAttributeString("RootActivityId", ActivityId.RootId.ToString());
            // An activity without a parent gets an empty ParentActivityId rather than no
            // attribute.
            writer.WriteAttributeString("ParentActivityId", ActivityId.ParentId?.Id.ToString() ?? string.Empty);
            writer.WriteAttributeString("ActivityId", ActivityId.Id.ToString());
            if (!string.IsNullOrEmpty(ActivityId.Name))
            {
                writer.WriteAttributeString("ActivityName", ActivityId.Name);
            }
        }

        private void WriteActivityPath(XmlWriter writer)
        {
            writer.WriteAttributeString("Chain", ActivityId.Chain);
        }

        private void WriteActivityPathTags(XmlTextWriter writer)
        {
            // Each tag is passed to an XmlDataBuilder as a key/value pair, the same way
            // DataProvider's custom data is added afterwards.
            if (ActivityId.Tags.Any())
            {
                new Action<IDataBuilder>(builder =>
                    {
                        foreach (var tag in ActivityId.Tags)
                        {
                            builder.Add(tag.Key, tag.Value);
                        }
                    }
                ).Invoke(new XmlDataBuilder(writer));
            }
        }

        private static string RemoveUtf8Bom(string input)
        {
            // Trim removes the mark only from the two ends of the text, not from inside it.
            return input.Trim(new[] {'\uFEFF'});
        }
    }
}
