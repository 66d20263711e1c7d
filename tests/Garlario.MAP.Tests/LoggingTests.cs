/*
 * Tests build a LoggingChannelFactory from one data store, one configuration, the shared signing
 * service, a key generator that hands out Crypto's key, and a TimeService. They log through its
 * channels, dispose it, and then read back the archived .zlf zips. Each zip holds the .ulf log
 * text and a .sign signature document. The tests cover global and per-channel thresholds,
 * rollover, repair of a leftover .ulf, the critical low-space mode, and refusal without a data
 * store. LowSpaceDataStore proxies a real store and reports zero free space.
 */
using System.IO.Compression;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using Garlario.MAP.Contracts.Services.Cryptography;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Contracts.Services.Logging.Exceptions;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.Logging;
using Garlario.MAP.Services.Logging.Client.Channel;
using Garlario.MAP.Services.Logging.Service;
using Garlario.MAP.Services.Logging.Service.Signing;
using TimeService = Garlario.MAP.Services.TimeService.TimeService;

namespace Garlario.MAP.Tests;

// One class: the factory sets the process-wide Activity channel, so these tests must not overlap.
public sealed class LoggingTests : IDisposable
{
    /// <summary>
    /// Static, so every test signs with the same key, and StoredKey hands that key to the factory.
    /// </summary>
    private static readonly Crypto Crypto = new();
    private readonly TempDataStore _config = new();
    private readonly IDataStore _store;

    public LoggingTests() => _store = new DataStore(_config);

    public void Dispose() => _config.Dispose();

    [Fact]
    public void ChannelWritesEntriesAtOrAboveTheLevelIntoASignedLogFile()
    {
        // The serial number "SN1" becomes the root's serialnumber attribute, and Info is the
        // global threshold.
        var configuration = new LoggingConfiguration("App", "SN1", "1.0", LoggingConfiguration.DefaultMaximumFileSizeInBytes, Severity.Info);
        // Disposing the factory finishes and archives the log, so archives are only read after
        // this block.
        using (var factory = CreateFactory(configuration, _store))
        {
            var channel = factory.CreateChannel(typeof(LoggingTests));
            // Debug is below the Info threshold, so this entry never reaches the file.
            channel.Log(() => "debug entry", Severity.Debug);
            // Entries logged inside the ActivityBlock carry its name as ActivityName.
            using (new ActivityBlock("Job"))
            {
                channel.Log(() => "info entry", Severity.Info);
            }
            channel.LogException(() => "error entry", new InvalidOperationException("boom"));
        }

        var (log, signature) = ReadArchives().Single();
        var entries = XDocument.Parse(log).Root!.Elements("Log").ToList();
        Assert.Equal(new[] { "info entry", "error entry" }, entries.Select(e => (string)e.Attribute("Message")));
        // The dropped debug entry takes no number, so the two written entries are numbered 1 and
        // 2.
        Assert.Equal(new[] { "1", "2" }, entries.Select(e => (string)e.Attribute("MsgID")));
        Assert.Equal(new[] { "Info", "Error" }, entries.Select(e => (string)e.Attribute("Severity")));
        // The channel name is the type's namespace-qualified name with the dots turned into
        // slashes.
        Assert.Equal("Garlario/MAP/Tests/LoggingTests", (string)entries[0].Attribute("Channel"));
        Assert.Equal("Job", (string)entries[0].Attribute("ActivityName"));
        // The exception's message is written into the error entry.
        Assert.Contains("boom", entries[1].ToString());
        Assert.Equal("SN1", (string)XDocument.Parse(log).Root.Attribute("serialnumber"));

        // The signature covers the UTF-8 bytes of the log text and is checked with the public key
        // of the application key. The signer's user id is the current OS user name.
        var info = Crypto.Signing.VerifySignature(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(log)), signature,
            Crypto.Provider.ExtractPublicKey(Crypto.ApplicationKey));
        Assert.Equal(Environment.UserName, info.UserId);
    }

    [Fact]
    public void ChannelThresholdLetsLowerEntriesOfThatChannelThrough()
    {
        var configuration = new LoggingConfiguration(Severity.Error);
        // The Debug threshold applies to channels whose names start with this prefix. A
        // System.String channel falls outside it and stays at the global Error level, so its Info
        // entry is dropped.
        configuration.SetChannelSeverityThreshold("Garlario/MAP", Severity.Debug);
        using (var factory = CreateFactory(configuration, _store))
        {
            factory.CreateChannel(typeof(string)).Log(() => "other info", Severity.Info);
            factory.CreateChannel(typeof(LoggingTests)).Log(() => "own debug", Severity.Debug);
        }

        Assert.Equal(new[] { "own debug" }, Messages(ReadArchives().Single().Log));
    }

    [Fact]
    public void FullLogFileIsRolledOverAndEachPartIsArchived()
    {
        // A maximum file size of one byte makes every entry overflow the file, so each entry ends
        // up in its own archive. Archives without entries are skipped by the filter below.
        using (var factory = CreateFactory(new LoggingConfiguration(1, Severity.Debug), _store))
        {
            var channel = factory.CreateChannel(typeof(LoggingTests));
            channel.Log(() => "first");
            channel.Log(() => "second");
        }

        var logs = ReadArchives().Select(a => Messages(a.Log)).ToList();
        Assert.Equal(new[] { "first", "second" }, logs.Where(m => m.Length > 0).Select(m => m.Single()));
        // After dispose, no unfinished .ulf file remains in the store.
        Assert.DoesNotContain(_store.GetNames(typeof(LogFile)), n => n.EndsWith(".ulf"));
    }

    [Fact]
    public void UnfinishedLogFileFromAnEarlierRunIsRepairedAndArchived()
    {
        // An earlier run's file: a dated .ulf name with an xmllog root that was never closed.
        using (var writer = new StreamWriter(_store.OpenToWrite("LogFile 2000-01-01 00.00.00.000.ulf", typeof(LogFile))))
        {
            writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n<xmllog>\n<Log Message=\"old\" />\n");
        }

        // Constructing the factory repairs and archives the file, and disposing it at once leaves
        // only that work.
        CreateFactory(new LoggingConfiguration(), _store).Dispose();

        Assert.Contains(ReadArchives(), a => Messages(a.Log).SequenceEqual(new[] { "old" }));
    }

    [Fact]
    public void OnlyErrorsAreLoggedWhileDiskSpaceIsCritical()
    {
        // DispatchProxy.Create needs a parameterless proxy, so the inner store is set afterwards
        // through a cast.
        var store = DispatchProxy.Create<IDataStore, LowSpaceDataStore>();
        ((LowSpaceDataStore)(object)store).Inner = _store;
        using (var factory = CreateFactory(new LoggingConfiguration(Severity.Debug), store))
        {
            // Polls every 20 ms, for up to 10 seconds, until the factory has written its own
            // Caution entry after seeing zero free space.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!CurrentLogText().Contains("Caution") && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(20);
            }

            var channel = factory.CreateChannel(typeof(LoggingTests));
            // While space is critical, the Warning is dropped even though the threshold is Debug,
            // and the Error is kept.
            channel.Log(() => "dropped", Severity.Warning);
            channel.Log(() => "kept", Severity.Error);
        }

        // Only the text before the first colon is compared, because the Caution message carries
        // more text after it.
        Assert.Equal(new[] { "Caution", "kept" }, Messages(ReadArchives().Single().Log).Select(m => m.Split(':')[0]));
    }

    [Fact]
    public void InProcessLoggingWithoutADataStoreIsUnavailable()
    {
        // An empty data store list makes construction throw LoggingUnavailableException.
        Assert.Throws<LoggingUnavailableException>(() => new LoggingChannelFactory(Array.Empty<IDataStore>(),
            new[] { new LoggingConfiguration() }, new[] { Crypto.Signing }, new IKeyGenerator[] { new StoredKey() }, new TimeService()));
    }

    private static LoggingChannelFactory CreateFactory(LoggingConfiguration configuration, IDataStore store) =>
        new(new[] { store }, new[] { configuration }, new[] { Crypto.Signing }, new IKeyGenerator[] { new StoredKey() }, new TimeService());

    private static string[] Messages(string log) =>
        XDocument.Parse(log).Root!.Elements("Log").Select(e => (string)e.Attribute("Message")).ToArray();

    private string CurrentLogText()
    {
        // Live log files sit under a different path segment from the records in DataStoreTests.
        var folder = Path.Combine(_config.BaseDirectory, "Tests", "MAP.Services.Logging.Service", "LogFile");
        // FileShare.ReadWrite lets the test read a file that the factory still holds open for
        // writing.
        return string.Concat(Directory.GetFiles(folder, "*.ulf").Select(f =>
            new StreamReader(new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)).ReadToEnd()));
    }

    /// <summary>The log text and signature metadata of each archived (.zlf) log file.</summary>
    private List<(string Log, Dictionary<string, string> Signature)> ReadArchives()
    {
        var result = new List<(string, Dictionary<string, string>)>();
        foreach (var name in _store.GetNames(typeof(LogFile)).Where(n => n.EndsWith(".zlf")).Order())
        {
            using var zip = new ZipArchive(_store.OpenToRead(name, typeof(LogFile)));
            // Inside each zip, the log entry has the archive's name with .ulf in place of .zlf,
            // and the signature entry uses .sign.
            var log = new StreamReader(zip.GetEntry(name.Replace(".zlf", ".ulf"))!.Open()).ReadToEnd();
            var sign = (SignatureMetadata)new XmlSerializer(typeof(SignatureMetadata)).Deserialize(zip.GetEntry(name.Replace(".zlf", ".sign"))!.Open());
            // Signature items become a key-to-value dictionary; a duplicate key would make
            // ToDictionary throw.
            result.Add((log, sign!.SignItems.ToDictionary(i => i.key, i => i.value)));
        }

        return result;
    }

    /// <summary>Stands in for the Windows key container of RSACryptoProvider.GetOrCreateStoredKey.</summary>
    private sealed class StoredKey : IKeyGenerator
    {
        public PrivateKey GenerateNewKey() => Crypto.Provider.GenerateNewKey();

        /// <summary>
        /// Returns the shared application key, so signatures verify against its extracted public
        /// key.
        /// </summary>
        public PrivateKey GetOrCreateStoredKey() => Crypto.ApplicationKey;

        public PublicKey ExtractPublicKey(PrivateKey privateKey) => Crypto.Provider.ExtractPublicKey(privateKey);
    }
}

/// <summary>A data store that reports no free space and passes everything else on.</summary>
public class LowSpaceDataStore : DispatchProxy
{
    /// <summary>
    /// Set after the proxy is created, since DispatchProxy builds the proxy itself.
    /// </summary>
    internal IDataStore Inner;

    /// <summary>
    /// Only GetAvailableFreeSpace is answered here, with a boxed 0L. Every other call is forwarded
    /// to Inner by reflection, which wraps any exception in TargetInvocationException.
    /// </summary>
    protected override object Invoke(MethodInfo targetMethod, object[] args) =>
        targetMethod!.Name == nameof(IDataStore.GetAvailableFreeSpace) ? 0L : targetMethod.Invoke(Inner, args);
}
