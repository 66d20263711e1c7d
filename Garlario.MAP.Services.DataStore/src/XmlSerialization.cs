/*
 * Converts between XML files, XmlDocument instances and XmlSerializer objects for DataStore. Reads
 * go through Load, optionally schema-validated, and then Deserialize. Writes go through Serialize
 * to an XmlDocument that the caller writes out.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Services.DataStore
{
    internal static class XmlSerialization
    {
        [NotNull]
        public static XmlDocument Load([NotNull] string xmlFilePath, [NotNull] string xsdFilePath)
        {
            PreCondition.AssertNotNull(xmlFilePath, nameof(xmlFilePath));
            PreCondition.AssertNotNull(xsdFilePath, nameof(xsdFilePath));

            var document = new XmlDocument
            {
                PreserveWhitespace = false
            };

            var schemaSet = new XmlSchemaSet();
            // Passing null takes the target namespace from the XSD file itself.
            schemaSet.Add(null, xsdFilePath);

            var settings = new XmlReaderSettings
            {
                Schemas = schemaSet,
                ValidationType = ValidationType.Schema,
                ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings | 
                                  XmlSchemaValidationFlags.ProcessIdentityConstraints
            };

            settings.ValidationEventHandler += ValidationEventHandler;

            using (var reader = XmlReader.Create(xmlFilePath, settings))
            {
                document.Load(reader);
            }
            return document;
        }

        [NotNull]
        public static XmlDocument Load([NotNull] string xmlFilePath)
        {
            PreCondition.AssertNotNull(xmlFilePath, nameof(xmlFilePath));

            var document = new XmlDocument
            {
                PreserveWhitespace = false
            };

            // No validation here, so any well-formed XML loads.
            using (var reader = XmlReader.Create(xmlFilePath))
            {
                document.Load(reader);
            }

            return document;
        }

        [NotNull]
        public static T Deserialize<T>([NotNull] XmlDocument xmlDocument) where T : class
        {
            PreCondition.AssertNotNull(xmlDocument, nameof(xmlDocument));

            // A document without a root element is rejected with ArgumentException before the
            // serializer runs.
            if (xmlDocument.DocumentElement == null)
            {
                throw new ArgumentException("The XML document must have a document element.", nameof(xmlDocument));
            }

            T result;

            var serializer = new XmlSerializer(typeof(T));

            // Reading from the document element skips the XML declaration and any nodes before the
            // root.
            using (var reader = new XmlNodeReader(xmlDocument.DocumentElement))
            {
                result = (T) serializer.Deserialize(reader);
            }

            return result;
        }

        [NotNull]
        public static XmlDocument Serialize<T>([NotNull] T configuration) where T : class
        {
            PreCondition.AssertNotNull(configuration, nameof(configuration));

            var document = new XmlDocument
            {
                PreserveWhitespace = false
            };

            var serializer = new XmlSerializer(typeof(T));

            // Reporting UTF-8 makes XmlSerializer write encoding="utf-8" into the declaration that
            // the returned document carries.
            using (var sw = new StringWriterWithEncoding(Encoding.UTF8))
            {
                serializer.Serialize(sw, configuration);
                sw.Flush();
                using (var reader = new StringReader(sw.ToString()))
                {
                    document.Load(reader);
                }
            }

            return document;
        }

        /// <summary>
        /// Rethrows the event's exception, so validation stops at the first error or warning and
        /// the exception reaches Load's caller.
        /// </summary>
        private static void ValidationEventHandler(object sender, [NotNull] ValidationEventArgs validationEventArgs)
        {
            throw validationEventArgs.Exception;
        }
    }
}
