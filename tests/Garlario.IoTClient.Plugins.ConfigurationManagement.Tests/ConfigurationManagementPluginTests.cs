/*
 * Tests the configuration management plugin through a PluginHost that supplies settings, stored
 * JSON values, a temporary folder and an in-memory registry, and records published messages and
 * log lines. One Start runs four senders in a fixed order: hardware info from an instrument file,
 * installed software from registry uninstall entries, QC statistic files that are moved to an
 * archive, and operating system values. Each helper seeds only what one sender needs, so a test
 * that seeds less expects the other senders to publish nothing. The first sender that throws ends
 * the cycle.
 */
using System.Text;
using System.Text.Json;
using Garlario.IoTClient.ReportingModule.Contracts;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Tests;

public class ConfigurationManagementPluginTests
{
    /// <summary>
    /// With platform FluentEvo and size 8, this serial gives the UniqueId FluentEvo-1234.8 asserted
    /// in the software test.
    /// </summary>
    private const string Serial = "1234";
    /// <summary>
    /// Expected back in the software payload, together with UpgradeCode, from the registry entries
    /// set up in that test.
    /// </summary>
    private const string ProductCode = "1b4dd67f-29cb-4d5e-a8f0-6a3c2b1e9d70";
    private const string UpgradeCode = "5e7c0a2d-84b1-4f36-9d2e-0c1f3a5b7e94";

    [Fact]
    public void Start_SendsHardwareSoftwareQcAndOsInThatOrder()
    {
        using var host = new PluginHost();
        // WithIdentity sets platform, serial and size before the hardware file is added.
        WithHardwareFile(WithIdentity(host), Serial);
        WithUninstallEntry(host, ProductCode, "Garlario AG", "FluentControl");
        WithQcFile(host, "StatisticInfo_1.xml");
        WithOsValues(host, "22H2");

        host.Start();

        Assert.Equal(
            new[] { MessageType.HardwareInfo, MessageType.SystemConfiguration, MessageType.ProcessingModuleInstrumentPerformanceQualification, MessageType.Signal },
            host.Published.Select(m => m.MessageType));
    }

    [Fact]
    public void Start_FirstFailingSenderStopsTheCycle()
    {
        using var host = new PluginHost();
        // A non-numeric size leads to a FormatException after the hardware message has gone out.
        WithHardwareFile(WithIdentity(host, size: "large"), Serial);
        var qcFile = WithQcFile(host, "StatisticInfo_1.xml");
        WithOsValues(host, "22H2");

        // ThrowsAny is used because the FormatException may arrive wrapped; GetBaseException
        // unwraps it.
        var error = Assert.ThrowsAny<Exception>(host.Start);

        Assert.IsType<FormatException>(error.GetBaseException());
        Assert.Equal(MessageType.HardwareInfo, Assert.Single(host.Published).MessageType);
        // The QC file is still in its source folder, which shows that the later senders never ran.
        Assert.True(File.Exists(qcFile));
    }

    [Fact]
    public void Hardware_PublishesTheInstrumentInfoOfTheConfiguredSerialOnly()
    {
        // Only the serial is set, and that is enough for the hardware sender to pick its file.
        using var host = new PluginHost().Set("SerialNumber", Serial);
        var wanted = WithHardwareFile(host, Serial);
        // A file for another serial in the same folder must be ignored.
        WithHardwareFile(host, "5678");

        host.Start();

        var message = Assert.Single(host.Published);
        Assert.Equal(MessageType.HardwareInfo, message.MessageType);
        Assert.Equal(File.ReadAllText(wanted), Encoding.UTF8.GetString(message.Payload));
    }

    [Fact]
    public void Software_PublishesThePublishersPackagesWithDriversAndUpgradeCodes()
    {
        using var host = WithIdentity(new PluginHost());
        // InstallDate in year-month-day digits is expected as midnight UTC in round-trip form.
        WithUninstallEntry(host, ProductCode, "Garlario AG", "FluentControl").SetValue("InstallDate", "20240315");
        // An entry from a different publisher is expected to be left out of the packages.
        WithUninstallEntry(host, "0a0b0c0d-1111-2222-3333-444455556666", "Other Corp", "Editor");
        // This UpgradeCodes entry is what links the package to the UpgradeCode asserted below.
        host.Registry.LocalMachineHive.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes\D2A0C7E51B4863F4D9E2C0F1A3B5E749")
            .SetValue("F76DD4B1BC92E5D48A0FA6C3B2E1D907", string.Empty);
        var driver = Path.Combine(host.Dir("drivers"), "PumpDriver.exe");
        // The driver has to be a real file, so this test assembly is copied; the file name without
        // extension becomes the module name.
        File.Copy(typeof(PluginHost).Assembly.Location, driver);
        // The ProgID's CLSID default value leads to a LocalServer32 command under Wow6432Node. The
        // command has a quoted path and an argument, while the expected InstallationPath is the
        // bare path.
        host.Registry.ClassesRootHive.CreateSubKey(@"FACTS.Pump\CLSID").SetValue(null, "{42}");
        host.Registry.ClassesRootHive.CreateSubKey(@"Wow6432Node\CLSID\{42}\LocalServer32").SetValue(null, $"\"{driver}\" /automation");

        host.Start();

        var message = Assert.Single(host.Published, m => m.MessageType == MessageType.SystemConfiguration);
        var info = JsonDocument.Parse(message.Payload).RootElement;
        Assert.Equal("FluentEvo-1234.8", info.GetProperty("UniqueId").GetString());
        var package = Assert.Single(info.GetProperty("SoftwarePackages").EnumerateArray());
        Assert.Equal("FluentControl", package.GetProperty("Name").GetString());
        Assert.Equal(ProductCode, package.GetProperty("ProductCode").GetString());
        Assert.Equal(UpgradeCode, package.GetProperty("UpgradeCode").GetString());
        Assert.Equal("2024-03-15T00:00:00.0000000Z", package.GetProperty("InstallationDate").GetString());
        var module = Assert.Single(package.GetProperty("Modules").EnumerateArray());
        Assert.Equal("PumpDriver", module.GetProperty("Name").GetString());
        Assert.Equal(driver, module.GetProperty("InstallationPath").GetString());
    }

    [Fact]
    public void Software_MissingIdentitySendsNothing()
    {
        // Clearing only the size is enough for the software sender to log instead of publishing.
        using var host = WithIdentity(new PluginHost()).Set("InstrumentSize", null);
        WithUninstallEntry(host, ProductCode, "Garlario AG", "FluentControl");

        host.Start();

        Assert.DoesNotContain(host.Published, m => m.MessageType == MessageType.SystemConfiguration);
        Assert.Contains("Instrument Platform Or Size Or Serial No is Null", host.Logged);
    }

    [Fact]
    public void Qc_PublishesStatisticFilesAndMovesThemToTheArchive()
    {
        using var host = new PluginHost();
        var statistic = WithQcFile(host, "StatisticInfo_7.xml");
        var other = WithQcFile(host, "Other.xml");
        var content = File.ReadAllText(statistic);

        host.Start();

        var message = Assert.Single(host.Published);
        Assert.Equal(MessageType.ProcessingModuleInstrumentPerformanceQualification, message.MessageType);
        Assert.Equal(content, Encoding.UTF8.GetString(message.Payload));
        Assert.False(File.Exists(statistic));
        // The file is archived under its own name, while a file not named StatisticInfo_ stays in
        // the source folder.
        Assert.True(File.Exists(Path.Combine(host.Folder, "archive", "StatisticInfo_7.xml")));
        Assert.True(File.Exists(other));
    }

    [Fact]
    public void Os_PublishesTheVersionValuesFromTheRegistry()
    {
        using var host = new PluginHost();
        WithOsValues(host, "22H2");

        host.Start();

        var message = Assert.Single(host.Published);
        Assert.Equal(MessageType.Signal, message.MessageType);
        // osData joins Windows, the major version number and the edition ID; buildVersion is
        // DisplayVersion.
        Assert.Equal("{\"osData\":\"Windows 10 Professional\",\"buildVersion\":\"22H2\"}", Encoding.UTF8.GetString(message.Payload));
    }

    [Fact]
    public void Os_MissingValueIsLoggedAndNothingSent()
    {
        using var host = new PluginHost();
        WithOsValues(host, null);

        host.Start();

        Assert.Empty(host.Published);
        Assert.Contains("Collecting operating system data failed. Could not find DisplayVersion in registry", host.Logged);
    }

    private static PluginHost WithIdentity(PluginHost host, string size = "8") =>
        host.Set("Platform", "FluentEvo").Set("SerialNumber", Serial).Set("InstrumentSize", size);

    /// <summary>An InstrumentInfo file in the folder the stored SystemInfo names.</summary>
    private static string WithHardwareFile(PluginHost host, string serial)
    {
        var folder = host.Dir("hardware");
        // The sender fills the <serialnum> placeholder in the stored path, so serial 1234 selects
        // InstrumentInfoFluentNovo1234.xml.
        host.Store("SystemInfo", "FluentEvo.SystemInfo", new { HardwareInfoFilePath = Path.Combine(folder, "InstrumentInfoFluentNovo<serialnum>.xml") });
        var path = Path.Combine(folder, $"InstrumentInfoFluentNovo{serial}.xml");
        File.WriteAllText(path, $"<Instrument><SerialNumber>{serial}</SerialNumber></Instrument>");
        return path;
    }

    private static Stubs.Registry.InMemoryRegistryKey WithUninstallEntry(PluginHost host, string productCode, string publisher, string name) =>
        host.Registry.LocalMachineHive.CreateSubKey($@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{{{productCode}}}")
            .SetValue("Publisher", publisher).SetValue("DisplayName", name).SetValue("DisplayVersion", "3.4.1");

    /// <summary>A file in the QC source folder that the stored QC paths name.</summary>
    private static string WithQcFile(PluginHost host, string name)
    {
        host.Store("IQcDataPaths", "Contracts.IQcDataPaths", new { SourcePaths = new[] { host.Dir("qc") }, ArchivePath = Path.Combine(host.Folder, "archive") });
        var path = Path.Combine(host.Dir("qc"), name);
        File.WriteAllText(path, $"<Statistic>{name}</Statistic>");
        return path;
    }

    private static void WithOsValues(PluginHost host, string? displayVersion)
    {
        var key = host.Registry.LocalMachineHive.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion")
            .SetValue("CurrentMajorVersionNumber", 10).SetValue("CompositionEditionID", "Professional");
        // Passing null leaves DisplayVersion unset, which exercises the missing-value path.
        if (displayVersion is not null)
        {
            key.SetValue("DisplayVersion", displayVersion);
        }
    }
}
