/*
 * Tests run DataStore over a TempDataStore folder, which each test instance creates and Dispose
 * deletes. Records are written, read, listed and deleted by name and type, with optional metadata
 * stored beside them. Raw streams are opened in append and overwrite modes. The tests also check
 * the on-disk layout, name validation and schema validation on read, and run MetadataStreamService
 * on its own over memory streams.
 */
using System.Runtime.Serialization;
using System.Xml.Schema;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Services.DataStore;

namespace Garlario.MAP.Tests;

/// <summary>
/// Public settable properties and a parameterless constructor give the store's serializer a plain
/// shape to round-trip; the signing tests reuse this type.
/// </summary>
public class Record
{
    public string Text { get; set; }
    public int Number { get; set; }
}

public sealed class DataStoreTests : IDisposable
{
    private readonly TempDataStore _config = new();
    private readonly IDataStore _store;

    public DataStoreTests() => _store = new DataStore(_config);

    public void Dispose() => _config.Dispose();

    [Fact]
    public void WrittenRecordIsReadBackWithItsMetadataListedAndDeleted()
    {
        // The ampersand must be escaped when written and restored when read, which the round trip
        // confirms.
        _store.Write("first", new Record { Text = "a & b", Number = 7 }, new Dictionary<string, string> { ["Owner"] = "me" });

        var record = _store.Read<Record>("first");
        Assert.Equal(("a & b", 7), (record.Text, record.Number));
        Assert.Equal("me", _store.ReadMetadata<Record>("first")["Owner"]);
        // The record lands at BaseDirectory/Tests/MAP.Tests/Record/first: the application name, a
        // further segment, the type name, then the record name.
        Assert.True(File.Exists(Path.Combine(_config.BaseDirectory, "Tests", "MAP.Tests", "Record", "first")));
        // Only "first" is listed, not its metadata companion.
        Assert.Equal(new[] { "first" }, _store.GetNames(typeof(Record)));

        _store.Delete("first", typeof(Record));
        Assert.False(_store.DoesNameExist("first", typeof(Record)));
        // Metadata lives under "first.metadata" and is deleted along with its record.
        Assert.False(_store.DoesNameExist("first.metadata", typeof(Record)));
        Assert.Empty(_store.GetNames(typeof(Record)));
    }

    [Fact]
    public void OpenToWriteAppendsUnlessOverwriteIsAsked()
    {
        // The using disposes the writer, which flushes and closes the stream before the next open.
        void Write(string text, Func<Stream> open)
        {
            using var writer = new StreamWriter(open());
            writer.Write(text);
        }

        string Read()
        {
            using var reader = new StreamReader(_store.OpenToRead("raw", typeof(Record)));
            return reader.ReadToEnd();
        }

        // The default mode on a new file writes "one", and the Append call then adds "two".
        Write("one", () => _store.OpenToWrite("raw", typeof(Record)));
        Write("two", () => _store.OpenToWrite("raw", typeof(Record), WriteMode.Append));
        Assert.Equal("onetwo", Read());
        // Overwrite truncates, so the result is "x", not "xnetwo".
        Write("x", () => _store.OpenToWrite("raw", typeof(Record), WriteMode.Overwrite));
        Assert.Equal("x", Read());
    }

    [Fact]
    public void MissingRecordsAndInvalidNamesAreRejected()
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => _store.Read<Record>("none"));
        // Null metadata leaves "other" without a metadata file, so the ReadMetadata below fails
        // the way a missing record does.
        _store.Write("other", new Record(), null);
        Assert.Throws<ArgumentOutOfRangeException>(() => _store.Delete("none", typeof(Record)));
        Assert.Throws<ArgumentOutOfRangeException>(() => _store.ReadMetadata<Record>("other"));
        // A slash in a name is refused.
        Assert.Throws<ArgumentException>(() => _store.DoesNameExist("a/b", typeof(Record)));
        // A trailing space in a name is also refused.
        Assert.Throws<ArgumentException>(() => _store.OpenToWrite("trailing ", typeof(Record)));
    }

    [Fact]
    public void ReadValidatesAgainstTheSchemaBesideTheRecord()
    {
        _store.Write("checked", new Record { Text = "t", Number = 1 }, null);
        var folder = Path.Combine(_config.BaseDirectory, "Tests", "MAP.Tests", "Record");
        // The schema beside the records only declares an element named Other, so the stored Record
        // document fails validation on Read.
        File.WriteAllText(Path.Combine(folder, "schema.xsd"),
            "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='Other' /></xs:schema>");

        Assert.ThrowsAny<XmlSchemaException>(() => _store.Read<Record>("checked"));
    }

    [Fact]
    public void MetadataStreamServiceRoundTripsAndRejectsOtherContent()
    {
        IMetadataStreamService service = new MetadataStreamService();
        var stream = new MemoryStream();

        // An empty value must round-trip as "" and not be dropped.
        service.WriteMetadata(new Dictionary<string, string> { ["k"] = "v", ["e"] = "" }, stream);
        stream.Position = 0;

        Assert.Equal(new Dictionary<string, string> { ["k"] = "v", ["e"] = "" }, service.ReadMetadata(stream));
        // XML that is not a metadata document causes a SerializationException.
        Assert.Throws<SerializationException>(() => service.ReadMetadata(new MemoryStream("<x/>"u8.ToArray())));
    }
}
