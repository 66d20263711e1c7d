/*
 * Finds the hardware info XML for this instrument. It takes the directory of the path held by the
 * hardware info repository and returns the first file there whose name and contents both carry the
 * configured serial number. Any failure, including unreadable XML, is logged and yields an empty
 * string.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.Senders
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;
    using Microsoft.Extensions.Configuration;
    using Garlario.MAP.Contracts.Services.Logging;

    internal class HardwareFileChecker : IHardwareFileChecker
    {
        private const string HardwareFileNameRegex = @"InstrumentInfo.+\D(?<sn>\d*).xml";

        private readonly IHardwareInfoFileRepository _hardwareInfoFileRepository;
        private readonly ILoggingChannel _loggingChannel;
        private readonly IConfiguration _configuration;

        public HardwareFileChecker(
            IHardwareInfoFileRepository hardwareInfoFileRepository,
            IConfiguration configuration,
            ILoggingChannelFactory loggingChannelFactory)
        {
            _hardwareInfoFileRepository = hardwareInfoFileRepository;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(HardwareFileChecker));
            _configuration = configuration;
        }

        public string GetHardwareInfoFilePath()
        {
            try
            {
                // Only the directory of the stored path is used, and its file name part is
                // ignored.
                var hardwareInfoFile =
                    new FileInfo(_hardwareInfoFileRepository.GetSystemInfo().HardwareInfoFilePath);
                var directory = hardwareInfoFile.Directory;
                if (directory == null)
                {
                    return string.Empty;
                }

                // The first match in the order GetFiles returns wins. FileIsValid can throw while
                // loading XML, and the catch below turns that into an empty result.
                var file = directory.GetFiles().FirstOrDefault(FileIsValid);

                if (file != null)
                {
                    return file.FullName;
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Hardware system info file couldn't be read.", e);
            }

            return string.Empty;
        }

        private bool FileIsValid(FileSystemInfo fileSystemInfo)
        {
            var match = Regex.Match(
                fileSystemInfo.Name,
                HardwareFileNameRegex);

            var serialNumber = _configuration["IoTClient:Configuration:SerialNumber"];
            // Groups[1] is the named group sn. For InstrumentInfoFluentNovo1234.xml, the greedy .+
            // pushes \D onto the last o, so sn is 1234 and must equal the setting exactly. A
            // missing setting reads as null, which no capture equals.
            if (!match.Success || match.Groups[1].Value != serialNumber)
            {
                return false;
            }

            var xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.Load(fileSystemInfo.FullName);
            // The file passes when any SerialNumber element's first child, normally its text,
            // equals the setting. Empty elements give null and are skipped.
            foreach (XmlNode node in xmlDocument.GetElementsByTagName("SerialNumber"))
            {
                if (node.ChildNodes[0]?.Value == serialNumber)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
