/*
 * Tests run XmlDigitalSignatureTransform.Transform against an integrity JSON file written beside
 * the module's assembly. Each checks two results: the entries gathered by an in-memory logging
 * recorder and whether the transform file appears under the common application data folder. Every
 * test writes or leaves out the integrity file, runs Transform and asserts, and Dispose deletes
 * the file again so the next test starts without one. The last test builds the whole module over
 * the native wrapper and expects GetToken and GetAccessKey to fail with a wrapped
 * SoftwareSecurityException. RecordingLoggingFactory is both factory and channel, so all channels
 * share its single Entries list.
 */
using System.Diagnostics;
using Garlario.IoTClient.SoftwareSecurityModule.Contracts.Exceptions;
using Garlario.IoTClient.SoftwareSecurityModule.Wrapper;
using Garlario.IoTClient.SoftwareSecurityModule.Xml;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Security.Tests;

// PublicKeyIntegrity.json is read beside the module's assembly (the test output folder), so every test
// that reaches XmlDigitalSignatureTransform sits in this one collection and none runs in parallel.
[Collection(nameof(SoftwareSecurityModuleTests))]
public class SoftwareSecurityModuleTests : IDisposable
{
    /// <summary>
    /// Path.GetDirectoryName returns null only for a root path, so the ! relies on the assembly
    /// lying inside a folder.
    /// </summary>
    private static readonly string IntegrityFile = Path.Combine(
        Path.GetDirectoryName(typeof(XmlDigitalSignatureTransform).Assembly.Location)!, "PublicKeyIntegrity.json");

    // The data folder as coded: CommonApplicationData (/usr/share on Linux, fixed by the runtime) per process.
    private static readonly string TransformFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Garlario", "SoftwareSecurity", Process.GetCurrentProcess().ProcessName, "VersionSheetTransformFile.dat");

    /// <summary>
    /// xUnit builds a new class instance per test, so each test starts with an empty recorder.
    /// </summary>
    private readonly RecordingLoggingFactory _logging = new();

    /// <summary>
    /// File.Delete does not throw when the file is absent, so this also holds after the null case
    /// that never writes one.
    /// </summary>
    public void Dispose() => File.Delete(IntegrityFile);

    /// <summary>
    /// The four cases are: no integrity file, an empty product list, a sheet named with a .txt
    /// extension, and a sheet file that does not exist. Transform must treat all of them as nothing
    /// to do, not as errors.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("""{"Payload":{"Products":[]},"Signature":"s"}""")]
    [InlineData("""{"Payload":{"Products":[{"ProductId":"p","VersionSheetFile":"Sheet.txt"}]},"Signature":"s"}""")]
    [InlineData("""{"Payload":{"Products":[{"ProductId":"p","VersionSheetFile":"Missing.xml"}]},"Signature":"s"}""")]
    public void Transform_without_a_usable_version_sheet_writes_nothing_and_logs_nothing(string integrityJson)
    {
        // Null leaves the folder without an integrity file, since Dispose removed any file from an
        // earlier test.
        if (integrityJson != null)
        {
            File.WriteAllText(IntegrityFile, integrityJson);
        }

        new XmlDigitalSignatureTransform(_logging).Transform();

        Assert.Empty(_logging.Entries);
        // This holds only while no earlier run has left the file behind, which is why the writing
        // test deletes its folder in finally.
        Assert.False(File.Exists(TransformFile));
    }

    [Fact]
    public void Transform_writes_the_version_sheet_canonically_without_its_signature()
    {
        // Nothing moves the data folder, so the file is written where the code puts it and removed afterwards.
        var sheet = Path.Combine(Path.GetDirectoryName(IntegrityFile)!, "VersionSheet.xml");
        // VersionSheetFile holds a bare name, and the sheet is placed in the same folder as the
        // integrity file for it to resolve. It carries a comment, a Signature element and
        // attributes in Version-then-Name order, so the assertions can see all three changed.
        File.WriteAllText(sheet, """
            <?xml version="1.0"?>
            <!-- comment -->
            <ProductConfiguration Version="1.2" Name="IoT" xmlns="http://schemas.garlario.net/productconfiguration/v1/ProductConfigurationSheet.xsd">
              <Signature>c2lnbmF0dXJl</Signature>
            </ProductConfiguration>
            """);
        File.WriteAllText(IntegrityFile, """{"Payload":{"Products":[{"ProductId":"p","VersionSheetFile":"VersionSheet.xml"}]},"Signature":"s"}""");
        try
        {
            new XmlDigitalSignatureTransform(_logging).Transform();

            // ReadAllText throws if Transform wrote nothing, so a missing output fails the test
            // here.
            var canonical = File.ReadAllText(TransformFile);
            Assert.DoesNotContain("Signature", canonical);
            Assert.DoesNotContain("comment", canonical);
            // Canonical XML sorts attributes by name, so Name comes before Version even though the
            // source lists Version first.
            Assert.Contains("Name=\"IoT\" Version=\"1.2\"", canonical);
            Assert.Empty(_logging.Entries);
        }
        finally
        {
            File.Delete(sheet);
            var folder = Path.GetDirectoryName(TransformFile)!;
            // A recursive delete of the per-process folder, which holds the transform file.
            Directory.Delete(folder, true);
            // Its parents go too where this test made them and nothing else has come into them.
            foreach (var parent in new[] { Path.GetDirectoryName(folder)!, Path.GetDirectoryName(Path.GetDirectoryName(folder)!)! })
            {
                // A non-recursive Directory.Delete throws IOException on a folder that is not
                // empty, and the catch then keeps shared parents that hold other content.
                try { Directory.Delete(parent); } catch (IOException) { }
            }
        }
    }

    [Fact]
    public void Transform_with_a_broken_integrity_document_logs_an_error_and_writes_nothing()
    {
        // "{}" is valid JSON without a Payload, and Transform reports it as exactly one Error
        // entry.
        File.WriteAllText(IntegrityFile, "{}");

        new XmlDigitalSignatureTransform(_logging).Transform();

        // Assert.Single fails on zero entries or on more than one, so the error must be logged
        // once.
        Assert.Equal(Severity.Error, Assert.Single(_logging.Entries).Severity);
        Assert.False(File.Exists(TransformFile));
    }

    [Fact]
    public void GetToken_and_GetAccessKey_are_refused_by_the_native_library()
    {
        var module = new SoftwareSecurityModule.SoftwareSecurityModule(
            new SoftwareSecurityNativeWrapper(), new XmlDigitalSignatureTransform(_logging));

        // The inner exception is the module's own refusal, so the DllImport resolved to the native stand-in.
        var token = Assert.Throws<SoftwareSecurityException>(() => module.GetToken());
        Assert.IsType<SoftwareSecurityException>(token.InnerException);
        // The access key request takes the same route as the token and must show the same
        // two-level exception shape.
        var accessKey = Assert.Throws<SoftwareSecurityException>(() => module.GetAccessKey("database"));
        Assert.IsType<SoftwareSecurityException>(accessKey.InnerException);
    }
}

/// <summary>
/// Both interfaces on one object: CreateChannel ignores its type and returns this. Every Log
/// overload funnels into the first, which drops data builders and activity ids and keeps only the
/// message and severity. LogException records Error and never stores the exception itself. The
/// message delegate runs at once, so a provider that throws fails inside the caller.
/// </summary>
internal sealed class RecordingLoggingFactory : ILoggingChannelFactory, ILoggingChannel
{
    /// <summary>
    /// Entries are kept in call order as (message, severity) pairs.
    /// </summary>
    public List<(string Message, Severity Severity)> Entries { get; } = new();

    public ILoggingChannel CreateChannel(Type type) => this;
    /// <summary>
    /// Disposing does nothing, so the entries stay readable after the code under test disposes its
    /// channel or factory.
    /// </summary>
    public void Dispose() { }
    public void Log(Func<string> messageProvider, Severity severity = Severity.Debug) => Entries.Add((messageProvider(), severity));
    public void Log(Func<string> messageProvider, Action<IDataBuilder> dataProvider, Severity severity = Severity.Debug) => Log(messageProvider, severity);
    public void Log(Func<string> messageProvider, ActivityId activityId, Severity severity = Severity.Debug) => Log(messageProvider, severity);
    public void Log(Func<string> messageProvider, ActivityId activityId, Action<IDataBuilder> dataProvider, Severity severity = Severity.Debug) => Log(messageProvider, severity);
    public void LogException(Func<string> messageProvider, Exception exception) => Log(messageProvider, Severity.Error);
}
