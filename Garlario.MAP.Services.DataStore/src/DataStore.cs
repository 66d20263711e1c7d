/*
 * Persists XML-serialized objects and key/value metadata as files in a per-application directory
 * tree, with one directory per record type. The constructor fixes the root path and creates it.
 * Every other member maps a Type through GetAbsolutePath to a directory, and a validated name to a
 * file inside it. Write serializes the content and then opens the file through the private
 * OpenToWrite, which creates the directory on demand. Read looks for an optional schema, loads and
 * validates the file, then deserializes it. Metadata lives in a sibling file with the .metadata
 * suffix, stored through the Header type, and Delete removes both files together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.DataStore;

namespace Garlario.MAP.Services.DataStore
{
    /// <summary>
    /// Stores each record as a file under &lt;root&gt;/&lt;namespace without "Garlario."&gt;/&lt;type
    /// name&gt;/&lt;name&gt;, with optional notes in &lt;name&gt;.metadata beside it.
    /// </summary>
    internal class DataStore : IDataStore, IReadOnlyDataStore
    {
        /// <summary>
        /// Suffix of the sibling metadata file; GetNames hides files ending with it.
        /// </summary>
        private const string MetadataExtension = ".metadata";
        /// <summary>
        /// Fallback schema in a type's directory, used by Read only when no per-type schema file
        /// exists.
        /// </summary>
        private const string SchemaName = "schema.xsd";

        private readonly string _defaultBaseDirectory = Path.Combine("Garlario", "DataStore");
        private readonly string _rootPath;

        public DataStore([NotNull] IDataStoreConfiguration configuration)
        {
            PreCondition.AssertNotNull(configuration, nameof(configuration));
            PreCondition.AssertNotNullOrEmpty(configuration.ApplicationName, nameof(configuration.ApplicationName));

            // ApplicationName becomes exactly one directory level under the base, so it is checked
            // with the same pattern as record names; PathPart.Assert throws ArgumentException on a
            // mismatch.
            PathPart.Assert(configuration.ApplicationName);

            var baseDirectory = configuration.BaseDirectory;

            // Null or empty BaseDirectory selects the machine-wide application data folder, e.g.
            // <CommonApplicationData>/Garlario/DataStore/<ApplicationName>.
            if (string.IsNullOrEmpty(baseDirectory))
            {
                baseDirectory = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _defaultBaseDirectory);
            }

            _rootPath = Path.Combine(baseDirectory, configuration.ApplicationName);

            var di = new DirectoryInfo(_rootPath);

            if (!di.Exists)
            {
                // DirectoryInfo.Create also creates missing parent directories, so the default
                // base needs no separate setup.
                di.Create();
            }
        }

        /// <summary>
        /// Requires both the type directory and the record file, throwing
        /// ArgumentOutOfRangeException otherwise.
        /// </summary>
        public void Delete([NotNull] string name, [NotNull] Type type)
        {
            PreCondition.AssertNotNullOrEmpty(name, nameof(name));
            PreCondition.AssertNotNull(type, nameof(type));

            PathPart.Assert(name);

            var path = GetAbsolutePath(type);

            var pathAndFileName = Path.Combine(path, name);

            AssertDirectoryExist(path);
            AssertFileExist(pathAndFileName);

            var pathAndFileNameMetadata = Path.Combine(path, name + MetadataExtension);

            File.Delete(pathAndFileName);
            // File.Delete does not throw when the file is absent, so records written without
            // metadata still delete without error.
            File.Delete(pathAndFileNameMetadata);
        }

        public bool DoesNameExist([NotNull] string name, [NotNull] Type type)
        {
            PreCondition.AssertNotNullOrEmpty(name, nameof(name));
            PreCondition.AssertNotNull(type, nameof(type));

            PathPart.Assert(name);

            var path = GetAbsolutePath(type);

            var pathAndFileName = Path.Combine(path, name);

            // File.Exists also returns false when the directory is missing, so no directory check
            // is needed.
            return File.Exists(pathAndFileName);
        }

        public long GetAvailableFreeSpace()
        {
            // Free space is measured on the drive holding the root directory.
            var root = Directory.GetDirectoryRoot(_rootPath);

            var driveInfo = new DriveInfo(root);

            return driveInfo.AvailableFreeSpace;
        }

        public IReadOnlyList<string> GetNames([NotNull] Type type)
        {
            PreCondition.AssertNotNull(type, nameof(type));

            var path = GetAbsolutePath(type);

            // A type that was never written has no directory yet; that yields an empty list rather
            // than an exception.
            if (Directory.Exists(path))
            {
                // Only bare file names are returned, and metadata siblings are left out so each
                // name stands for one record.
                var names = Directory.EnumerateFiles(path)
                    .Select(Path.GetFileName)
                    .Where(p => !p.EndsWith(MetadataExtension));

                return names.ToList();
            }

            return new List<string>();
        }

        public Stream OpenToRead([NotNull] string name, [NotNull] Type type)
        {
            PreCondition.AssertNotNullOrEmpty(name, nameof(name));
            PreCondition.AssertNotNull(type, nameof(type));

            PathPart.Assert(name);

            var path = GetAbsolutePath(type);

            var pathAndFileName = Path.Combine(path, name);

            AssertDirectoryExist(path);
            AssertFileExist(pathAndFileName);

            var file = new FileInfo(pathAndFileName);

            return file.OpenRead();
        }

        /// <summary>
        /// Without a mode this appends: FileMode.Append creates a missing file and positions writes
        /// at its end.
        /// </summary>
        public Stream OpenToWrite([NotNull] string name, [NotNull] Type type)
        {
            return OpenToWrite(name, type, FileMode.Append, FileAccess.Write);
        }

        public Stream OpenToWrite(string name, Type type, WriteMode writeMode)
        {
            switch (writeMode)
            {
                case WriteMode.Append:
                    return OpenToWrite(name, type, FileMode.Append, FileAccess.Write);

                case WriteMode.Overwrite:
                    // FileMode.Create truncates an existing file, so its old contents are
                    // replaced.
                    return OpenToWrite(name, type, FileMode.Create, FileAccess.Write);

                default:
                    throw new ArgumentException("The write mode doesn't allow.");
            }
        }

        /// <summary>
        /// For example, TContent Garlario.MAP.Foo.Settings with name "main" reads
        /// &lt;root&gt;/MAP.Foo/Settings/main.
        /// </summary>
        public TContent Read<TContent>([NotNull] string name)
            where TContent : class
        {
            PreCondition.AssertNotNullOrEmpty(name, nameof(name));

            PathPart.Assert(name);

            var path = GetAbsolutePath(typeof(TContent));

            var pathAndFileName = Path.Combine(path, name);

            AssertDirectoryExist(path);
            AssertFileExist(pathAndFileName);

            // Schema precedence is <TypeName>.xsd in the type directory, then schema.xsd; if
            // neither exists, the file loads without validation.
            var xsdName = typeof(TContent).Name + ".xsd";
            var pathAndXsdFileName = Path.Combine(path, xsdName);
            var pathAndSchemaFileName = Path.Combine(path, SchemaName);

            XmlDocument xmlDocument;
            if (File.Exists(pathAndXsdFileName))
            {
                // A validation failure throws from XmlSerialization's handler before
                // deserialization starts, and the catch below does not wrap it.
                xmlDocument = XmlSerialization.Load(pathAndFileName, pathAndXsdFileName);
            }
            else
            {
                xmlDocument = File.Exists(pathAndSchemaFileName)
                    ? XmlSerialization.Load(pathAndFileName, pathAndSchemaFileName)
                    : XmlSerialization.Load(pathAndFileName);
            }

            try
            {
                return XmlSerialization.Deserialize<TContent>(xmlDocument);
            }
            catch (InvalidOperationException ie)
            {
                // Only XmlSerializer's InvalidOperationException is wrapped, so content that does
                // not match TContent surfaces as SerializationException.
                throw new SerializationException("Deserialization was not successful", ie);
            }
        }

        public void Write<TContent>([NotNull] string name, [NotNull] TContent content, 
            [CanBeNull] IReadOnlyDictionary<string, string> metadata)
            where TContent : class
        {
            PreCondition.AssertNotNullOrEmpty(name, nameof(name));
            PreCondition.AssertNotNull(content, nameof(content));

            PathPart.Assert(name);

            // Serializing before the file is opened means a serialization failure leaves an
            // existing record untouched instead of truncated.
            var xmlDocument = XmlSerialization.Serialize(content);

            // Records are always replaced, never appended, because FileMode.Create truncates.
            using (var stream = OpenToWrite(name, typeof(TContent), FileMode.Create, FileAccess.Write))
            using (var writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;

                // Write the XML into a formatting XmlTextWriter
                xmlDocument.WriteTo(writer);
            }

            // Null metadata skips the metadata file and leaves any earlier one for this name in
            // place.
            if (!(metadata is null))
            {
                WriteMetadata<TContent>(name, metadata);
            }
        }

        /// <summary>
        /// Combines the root with PathPart.GetPathPart, which drops a leading "Garlario." from the
        /// namespace and appends the type name, e.g. Garlario.MAP.Foo.Settings maps to
        /// MAP.Foo/Settings.
        /// </summary>
        private string GetAbsolutePath(Type type)
        {
            var pathPart = PathPart.GetPathPart(type);

            return Path.Combine(_rootPath, pathPart);
        }

        private static void AssertDirectoryExist(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new ArgumentOutOfRangeException("Could not find the directory: path=" + path);
            }
        }

        private static void AssertFileExist(string pathAndFileName)
        {
            if (!File.Exists(pathAndFileName))
            {
                // The inner FileNotFoundException carries the full path for diagnostics.
                throw new ArgumentOutOfRangeException("The given item does not exist.",
                    new FileNotFoundException("Could not find the file", pathAndFileName));
            }
        }

        /// <summary>
        /// Shared opener for the public write overloads, Write and WriteMetadata. It validates the
        /// name and creates the type directory on demand, whereas the read paths require that
        /// directory to exist.
        /// </summary>
        private Stream OpenToWrite([NotNull] string name, [NotNull] Type type,
            FileMode fileMode, FileAccess fileAccess)
        {
            PreCondition.AssertNotNullOrEmpty(name, nameof(name));
            PreCondition.AssertNotNull(type, nameof(type));

            PathPart.Assert(name);

            var path = GetAbsolutePath(type);

            var pathAndFileName = Path.Combine(path, name);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return new FileStream(pathAndFileName, fileMode, fileAccess);
        }

        /// <summary>
        /// Metadata is filed under TContent's directory, so ReadMetadata must use the same name and
        /// type; the record file itself need not exist.
        /// </summary>
        public void WriteMetadata<TContent>([NotNull] string name, [NotNull] IReadOnlyDictionary<string, string> metadata)
            where TContent : class
        {
            PreCondition.AssertNotNullOrEmpty(name, nameof(name));
            PreCondition.AssertNotNull(metadata, nameof(metadata));

            PathPart.Assert(name);

            // Each dictionary entry becomes one MetadataEntry; an empty dictionary yields a header
            // with an empty array.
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

            using (var stream = OpenToWrite(name + MetadataExtension, typeof(TContent), FileMode.Create, FileAccess.Write))
            using (var writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;

                // Write the XML into a formatting XmlTextWriter
                xmlDocument.WriteTo(writer);
            }
        }

        public IReadOnlyDictionary<string, string> ReadMetadata<TContent>([NotNull] string name)
            where TContent : class
        {
            PreCondition.AssertNotNullOrEmpty(name, nameof(name));

            PathPart.Assert(name);

            var path = GetAbsolutePath(typeof(TContent));

            var pathAndFileName = Path.Combine(path, name + MetadataExtension);

            AssertDirectoryExist(path);
            AssertFileExist(pathAndFileName);

            // Metadata files are parsed without schema validation.
            var xmlDocument = XmlSerialization.Load(pathAndFileName);

            try
            {
                var header = XmlSerialization.Deserialize<Header>(xmlDocument);

                var metadata = new Dictionary<string, string>();
                // A header without an entries array gives an empty dictionary.
                if (header.Metadata != null)
                {
                    foreach (var headerEntry in header.Metadata)
                    {
                        // Dictionary.Add throws ArgumentException for a key repeated in the file,
                        // and the catch below does not handle it.
                        metadata.Add(headerEntry.Key, headerEntry.Value);
                    }
                }

                return metadata;
            }
            catch (InvalidOperationException ie)
            {
                throw new SerializationException("Deserialization was not successful", ie);
            }
        }
    }
}
