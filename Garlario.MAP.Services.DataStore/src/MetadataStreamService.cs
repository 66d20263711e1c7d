/*
 * Reads and writes the same Header XML that DataStore uses for .metadata files, but on streams the
 * caller supplies instead of named files. Both methods wrap any failure in SerializationException
 * and leave the stream open for the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.DataStore;

namespace Garlario.MAP.Services.DataStore
{
    internal sealed class MetadataStreamService : IMetadataStreamService
    {
        public IReadOnlyDictionary<string, string> ReadMetadata([NotNull] Stream stream)
        {
            PreCondition.AssertNotNull(stream, nameof(stream));

            try
            {
                var xmlDocument = new XmlDocument();
                // A null resolver stops the loader from fetching external DTDs or entities that
                // the input refers to.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(stream);
                var header = XmlSerialization.Deserialize<Header>(xmlDocument);

                var metadata = new Dictionary<string, string>();
                if (header.Metadata != null)
                {
                    foreach (var headerEntry in header.Metadata)
                    {
                        // A repeated key throws here and, like any other error in this block, is
                        // rethrown as SerializationException.
                        metadata.Add(headerEntry.Key, headerEntry.Value);
                    }
                }

                return metadata;
            }
            catch (Exception e)
            {
                throw new SerializationException("Deserialization was not successful", e);
            }
        }

        public void WriteMetadata([NotNull] IReadOnlyDictionary<string, string> metadata, [NotNull] Stream stream)
        {
            PreCondition.AssertNotNull(metadata, nameof(metadata));
            PreCondition.AssertNotNull(stream, nameof(stream));

            try
            {
                // Each entry keeps Key as an XML attribute and Value as a child element.
                var header = new Header
                {
                    Metadata = metadata.Select(
                        entry => new MetadataEntry
                        {
                            Key = entry.Key,
                            Value = entry.Value
                        })
                        .ToArray()
                };

                var xmlDocument = XmlSerialization.Serialize(header);
                // Saves at the stream's current position without rewinding or closing it; the
                // caller disposes the stream.
                xmlDocument.Save(stream);
            }
            catch (Exception e)
            {
                throw new SerializationException("Serialization was not successful", e);
            }
        }
    }
}
