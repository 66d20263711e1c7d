/*
 * Tests for configuration dictionaries, template dictionaries, configuration cloning and
 * AvailableID parsing. The dictionary tests write through XmlSerializer or WriteXml and read the
 * text back, so the write and read paths are checked as a pair. The cloning test changes nested
 * parts of a copy and checks the source. The unknown-type test edits the written XML so one entry
 * cannot be resolved. The AvailableID tests check parsing, queries and module-number replacement
 * on slash-separated IDs.
 */
using System.Xml;
using System.Xml.Serialization;
using Garlario.CID.API.Shared.Configuration;

namespace Garlario.CID.API.Shared.Tests;

public class ConfigurationTests
{
    /// <summary>
    /// Writes the whole dictionary as a root element through XmlSerializer; Read undoes it with a
    /// serializer for the same type, so a round trip uses both paths.
    /// </summary>
    private static string Write(ConfigurationDictionary dictionary)
    {
        var text = new StringWriter();
        new XmlSerializer(typeof(ConfigurationDictionary)).Serialize(text, dictionary);
        return text.ToString();
    }

    private static ConfigurationDictionary Read(string xml)
    {
        return (ConfigurationDictionary)new XmlSerializer(typeof(ConfigurationDictionary)).Deserialize(new StringReader(xml));
    }

    [Fact]
    public void Dictionary_round_trips_configurations_with_ranges_and_keeps_prefix_and_suffix()
    {
        // The Voltage arguments are nominal, minimum and maximum, as the asserts on NominalVoltage
        // and VoltageLimitRange show.
        var control = new TeControlConfigConfiguration { IdSuffix = "TECONTROL:1", FirmwareVersion = "2.1", PartNumber = 42 };
        control.Voltages.Add(new Voltage(24.0, 22.5, 25.5));
        // Adds entries three ways: with an explicit ConfigurationInfo (simulated, template version
        // 3), with Add alone, and through the indexer. The read-back checks that entries added
        // without info come back as not simulated.
        var dictionary = new ConfigurationDictionary(new CidApiSharedConfigurationTypeResolver(), "INSTR:X,7");
        dictionary.Add("INSTR:X,7/TECONTROL:1", control, new ConfigurationInfo("INSTR:X,7/TECONTROL:1", true, 3));
        dictionary.Add("INSTR:X,7/MODULE:5", new EmptyConfiguration { IdSuffix = "MODULE:5" });
        dictionary["INSTR:X,7/MODULE:6"] = new EmptyConfiguration { IdSuffix = "MODULE:6" };

        var read = Read(Write(dictionary));

        // The prefix given to the constructor must survive the round trip as an equal AvailableID.
        Assert.Equal(new AvailableID("INSTR:X,7"), read.Prefix);
        Assert.Equal(3, read.Count);
        Assert.False(read.GetConfigurationInfo("INSTR:X,7/MODULE:6").IsSimulated);
        var readControl = Assert.IsType<TeControlConfigConfiguration>(read["INSTR:X,7/TECONTROL:1"]);
        Assert.Equal("2.1", readControl.FirmwareVersion);
        Assert.Equal(42u, readControl.PartNumber);
        var voltage = Assert.Single(readControl.Voltages);
        Assert.Equal(24.0, voltage.NominalVoltage);
        Assert.Equal(22.5, voltage.VoltageLimitRange.Min);
        Assert.Equal(25.5, voltage.VoltageLimitRange.Max);
        var info = read.GetConfigurationInfo("INSTR:X,7/TECONTROL:1");
        Assert.True(info.IsSimulated);
        Assert.Equal(3, info.TemplateVersion);
        // IdSuffix was set as a string and reads back as an AvailableID that equals the same text.
        Assert.Equal(new AvailableID("MODULE:5"), ((EmptyConfiguration)read["INSTR:X,7/MODULE:5"]).IdSuffix);
        Assert.False(read.GetConfigurationInfo("INSTR:X,7/MODULE:5").IsSimulated);
    }

    [Fact]
    public void A_cloned_motion_drive_configuration_is_edited_apart_from_the_original()
    {
        var original = new TeMotionDriveConfiguration();
        original.SecurityDistance.Max = 5;
        original.EncoderCalibration.Speed = 2;

        // The clone must be deep: the nested range, the calibration object and the controller list
        // are all changed on the copy only.
        var clone = (TeMotionDriveConfiguration)original.Clone();
        clone.SecurityDistance.Max = 9;
        clone.EncoderCalibration.Speed = 7;
        clone.ControllerConfigurations.Add(new ControllerConfiguration());

        Assert.Equal((5d, 2d), (original.SecurityDistance.Max, original.EncoderCalibration.Speed));
        Assert.Empty(original.ControllerConfigurations);
    }

    [Fact]
    public void Unknown_type_name_is_reported_and_the_other_entries_still_load()
    {
        var dictionary = new ConfigurationDictionary(new CidApiSharedConfigurationTypeResolver(), "P");
        dictionary.Add("P/MODULE:1", new EmptyConfiguration());
        dictionary.Add("P/MODULE:2", new EmptyConfiguration());
        var xml = Write(dictionary);
        // Only the first occurrence of the type name is replaced. The test relies on that
        // occurrence belonging to the MODULE:1 entry, so only that entry becomes unresolvable.
        var first = xml.IndexOf(typeof(EmptyConfiguration).FullName, StringComparison.Ordinal);
        xml = xml.Substring(0, first) + "No.Such.Configuration" + xml.Substring(first + typeof(EmptyConfiguration).FullName.Length);

        var target = new ConfigurationDictionary();
        // ReadXml throws only after reading the rest, because the remaining entry is found in Keys
        // afterwards.
        var ex = Assert.Throws<ConfigurationTypeDeserializationException>(
            () => target.ReadXml(XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreWhitespace = true })));

        var entry = Assert.Single(ex.InvalidElements);
        Assert.Equal("No.Such.Configuration", entry.TypeName);
        // The error reports the entry's suffix "MODULE:1", not the full key "P/MODULE:1".
        Assert.Equal("MODULE:1", entry.Id);
        Assert.Equal(new[] { new AvailableID("P/MODULE:2") }, target.Keys);
    }

    [Fact]
    public void Template_dictionary_reads_back_what_it_wrote_also_when_empty()
    {
        // WriteXml writes only the inner content, so ReadBack writes the TemplateDictionary
        // wrapper element around it before reading.
        static TemplateDictionary ReadBack(TemplateDictionary written)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("TemplateDictionary");
                written.WriteXml(writer);
                writer.WriteEndElement();
            }

            var read = new TemplateDictionary(new CidApiSharedConfigurationTypeResolver());
            // Bounded, since a read that finds no Configuration element must not loop for ever.
            Assert.True(Task.Run(() => read.ReadXml(XmlReader.Create(new StringReader(text.ToString())))).Wait(TimeSpan.FromSeconds(10)));
            return read;
        }

        var template = new TemplateDictionary(new CidApiSharedConfigurationTypeResolver(), "P");
        // The arguments after the configuration are the simulated flag and the template version,
        // which must come back from GetConfigurationInfos.
        template.Add("MODULE:1", new EmptyConfiguration { IdSuffix = "MODULE:1", CanIdentifier = "CAN:3" }, true, 2);

        var info = Assert.Single(ReadBack(template).GetConfigurationInfos());
        Assert.Equal((new AvailableID("MODULE:1"), true, 2), (info.ConfigurationID, info.IsSimulated, info.TemplateVersion));
        // An empty template must also read back, within the ten-second bound, with no values.
        Assert.Empty(ReadBack(new TemplateDictionary(new CidApiSharedConfigurationTypeResolver(), "P")).Values);
    }

    [Fact]
    public void AvailableID_parses_and_answers_instrument_axis_and_module_questions()
    {
        // Leading and trailing slashes are dropped, as the ToString result shows.
        var axis = AvailableID.Parse("/INSTR:X,7/ARM:1/DRIVE:L,X/");
        Assert.Equal("INSTR:X,7/ARM:1/DRIVE:L,X", axis.ToString());
        // GetInstrument takes the first segment. It returns the last comma-separated value after
        // the colon ("INSTR:X,7" gives "7", "INSTR:X" gives "X"), or the bare name when there is
        // no colon ("INSTR").
        Assert.Equal("7", axis.GetInstrument());
        Assert.Equal("INSTR", AvailableID.Parse("INSTR/ARM:1").GetInstrument());
        Assert.Equal("X", AvailableID.Parse("INSTR:X/ARM:1").GetInstrument());
        Assert.True(axis.IsAxisID());
        Assert.Equal("LY", axis.GetAxisName());
        // The trunk of an axis ID reports that axis as its own and is not itself an axis ID.
        Assert.True(axis.Trunk.IsAxisOfDevice(axis));
        Assert.False(axis.Trunk.IsAxisID());

        var function = AvailableID.Parse("INSTR:X/MODULE:3/FUNCTION:7");
        // ReplaceModuleId returns a new ID and leaves the source unchanged. It also works when
        // MODULE is the last segment, and it throws when no MODULE segment exists.
        var moved = function.ReplaceModuleId(12);
        Assert.Equal("INSTR:X/MODULE:12/FUNCTION:7", moved.ToString());
        Assert.Equal("INSTR:X/MODULE:3/FUNCTION:7", function.ToString());
        Assert.Equal(12, moved.ModuleId);
        Assert.Equal("INSTR:X/MODULE:9", AvailableID.Parse("INSTR:X/MODULE:3").ReplaceModuleId(9).ToString());
        Assert.Throws<InvalidOperationException>(() => axis.ReplaceModuleId(1));
    }

    [Fact]
    public void AvailableID_refuses_malformed_ids()
    {
        // Two colons in one segment give ArgumentException; an empty segment between slashes gives
        // ArgumentNullException.
        Assert.Throws<ArgumentException>(() => AvailableID.Parse("INSTR:X:Y/ARM"));
        Assert.Throws<ArgumentNullException>(() => AvailableID.Parse("INSTR//ARM"));
    }
}
