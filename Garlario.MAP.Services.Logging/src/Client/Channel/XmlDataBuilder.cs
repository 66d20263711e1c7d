/*
 * Writes log data as XML elements straight into a caller-supplied XmlTextWriter; each Add writes
 * one complete element at once and returns the builder for chaining. Keys and attribute names are
 * encoded into valid XML names, and null values become the "[NULL]" marker. Exceptions are written
 * recursively as elements with a type attribute and Message, StackTrace, Data and InnerException
 * children. The builder never flushes or closes the writer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.MAP.Services.Logging.Client.Channel
{
    internal class XmlDataBuilder : IDataBuilder
    {
        private const string Null = "[NULL]";
        private const string TypeAttributeName = "type";
        private const string ExceptionKey = "Exception";
        private const string InnerExceptionKey = "InnerException";
        private const string MessageElementName = "Message";
        private const string StackTraceElementName = "StackTrace";

        private readonly XmlTextWriter _writer;

        public XmlDataBuilder(XmlTextWriter writer)
        {
            _writer = writer;
        }

        public IDataBuilder Add(string key, IEnumerable allItems, IDictionary<string, string> dataAttributes = null)
        {
            var validatedKey = ValidateKeyArgument(key);
            var validatedDataAttributes = ValidateDataAttributesArgument(dataAttributes);

            _writer.WriteStartElement(validatedKey);
            // Attributes are written right after the start tag, because XmlWriter accepts
            // attributes only before any content.
            AddAttributes(validatedDataAttributes);
            // A null collection yields the marker, and null items are skipped; key "ids" with
            // items {1, null, 3} gives <ids><item>1</item><item>3</item></ids>.
            if(allItems == null)
            {
                _writer.WriteRaw(Null);
            }
            else
            {
                foreach (var value in allItems)
                {
                    if(value != null)
                    {
                        WriteElement("item", value.ToString());
                    }
                }
            }
            _writer.WriteEndElement();
            return this;
        }

        public IDataBuilder Add(AggregateException aggregateException, IDictionary<string, string> dataAttributes = null)
        {
            if (aggregateException == null)
            {
                throw new ArgumentNullException(nameof(aggregateException));
            }

            var validatedDataAttributes = ValidateDataAttributesArgument(dataAttributes);

            // Data attributes end up on the Message child, not on the Exception element itself.
            WriteException(ExceptionKey, aggregateException, validatedDataAttributes);
            return this;
        }

        public IDataBuilder Add(Exception exception, IDictionary<string, string> dataAttributes = null)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            var validatedDataAttributes = ValidateDataAttributesArgument(dataAttributes);

            WriteException(ExceptionKey, exception, validatedDataAttributes);
            return this;
        }

        public IDataBuilder Add(string key, object value, IDictionary<string, string> dataAttributes = null)
        {
            var validatedKey = ValidateKeyArgument(key);
            var validatedDataAttributes = ValidateDataAttributesArgument(dataAttributes);
            // A null value becomes "[NULL]", and any other value is written through its ToString.
            var serializedValue = (value ?? Null).ToString();

            WriteElement(validatedKey, serializedValue, validatedDataAttributes);

            return this;
        }

        public IDataBuilder Add(string key, string value, IDictionary<string, string> dataAttributes = null)
        {
            var validatedKey = ValidateKeyArgument(key);
            var validatedDataAttributes = ValidateDataAttributesArgument(dataAttributes);

            // A null string becomes the marker, while an empty string yields an empty element.
            WriteElement(validatedKey, value ?? Null, validatedDataAttributes);
            return this;
        }

        private void WriteException(string key, AggregateException exception, IDictionary<string, string> dataAttributes)
        {
            _writer.WriteStartElement(key);
            // The type attribute must precede the Message child, so it is written before any
            // content.
            _writer.WriteAttributeString(TypeAttributeName, exception.GetType().FullName);

            WriteElement(MessageElementName, exception.Message, dataAttributes);
            WriteElement(StackTraceElementName, exception.StackTrace);
            
            if (exception.Data.Count > 0)
            {
                WriteExceptionData(exception);
            }

            foreach (var innerException in exception.InnerExceptions)
            {
                // Every inner exception is nested as its own InnerException element, without data
                // attributes.
                WriteException(InnerExceptionKey, innerException, null);
            }
            
            _writer.WriteEndElement();
        }

        private void WriteException(string key, Exception exception, IDictionary<string, string> dataAttributes)
        {
            // Aggregates are routed to the overload above, because
            // AggregateException.InnerException exposes only the first of its inner exceptions.
            var aggregateException = exception as AggregateException;
            if (aggregateException != null)
            {
                WriteException(key, aggregateException, dataAttributes);
                return;
            }

            _writer.WriteStartElement(key);
            _writer.WriteAttributeString(TypeAttributeName, exception.GetType().FullName);

            WriteElement(MessageElementName, exception.Message, dataAttributes);
            WriteElement(StackTraceElementName, exception.StackTrace);

            if (exception.Data.Count > 0)
            {
                WriteExceptionData(exception);
            }


            if (exception.InnerException != null)
            {
                WriteException(InnerExceptionKey, exception.InnerException, null);
            }

            _writer.WriteEndElement();
        }
        private void WriteExceptionData(Exception exception)
        {
            var exceptionData = exception.Data;
            // Null or empty keys are skipped, and the others are encoded like normal keys. A null
            // value produces an empty element rather than the marker.
            foreach(var dataKey in new ArrayList(exceptionData.Keys))
            {
                var key = dataKey == null ? null : dataKey.ToString();
                if(!String.IsNullOrEmpty(key))
                {
                    var value = exceptionData[dataKey];

                    WriteElement(ValidateKeyArgument(key), value == null ? null : value.ToString());
                }
            }
        }

        private void WriteElement(string elementName, string content, IDictionary<string, string> dataAttributes = null)
        {
            _writer.WriteStartElement(elementName);
            AddAttributes(dataAttributes);
            // WriteString escapes characters such as < and &, so content cannot break the document
            // structure.
            _writer.WriteString(content);
            _writer.WriteEndElement();
        }

        private void AddAttributes(IDictionary<string, string> dataAttributes)
        {
            if (dataAttributes == null)
            {
                return;
            }

            foreach (var attribute in dataAttributes)
            {
                _writer.WriteAttributeString(attribute.Key, attribute.Value);
            }
        }

        /// <summary>
        /// A null or empty key throws ArgumentNullException. EncodeName turns invalid characters
        /// into _xHHHH_ but leaves ':', so colons are escaped separately to avoid being read as a
        /// namespace prefix. For example, "a b:c" becomes "a_x0020_b:c" and then
        /// "a_x0020_b_x003A_c".
        /// </summary>
        public string ValidateKeyArgument(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            key = XmlConvert.EncodeName(key);
            key = key.Replace(":", EscapeSpecialCharacter(':'));
            return key;
        }

        private string EscapeSpecialCharacter(char character)
        {
            // ':' is 58, or 0x3A, which gives "_x003A_", the same form EncodeName uses.
            return $"_x{(int) character:X4}_";
        }

        /// <summary>
        /// This returns a new dictionary with encoded keys and unchanged values. Null stays null,
        /// so AddAttributes then writes nothing.
        /// </summary>
        private IDictionary<string, string> ValidateDataAttributesArgument(IDictionary<string, string> dataAttributes)
        {
            if (dataAttributes == null)
            {
                return null;
            }

            var validDataAttributes = new Dictionary<string, string>();
            foreach (var pair in dataAttributes)
            {
                var encodedKey = ValidateKeyArgument(pair.Key);
                // If two keys encode to the same name, the later pair overwrites the earlier one.
                validDataAttributes[encodedKey] = pair.Value;
            }

            return validDataAttributes;
        }
    }
}
