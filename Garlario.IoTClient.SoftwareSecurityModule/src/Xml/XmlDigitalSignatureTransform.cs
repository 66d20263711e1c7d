/*
 * Locates the product's version sheet through PublicKeyIntegrity.json beside this assembly, strips
 * its Signature element, and writes the canonical XML bytes to a per-process file under the common
 * application-data folder. Transform chains GetVersionSheetFile and the generic Transform<T>. Any
 * missing input ends the run quietly, and any exception is logged rather than thrown. For a
 * process named Host, the output lands in CommonApplicationData, then Garlario, SoftwareSecurity,
 * Host, as VersionSheetTransformFile.dat.
 */
namespace Garlario.IoTClient.SoftwareSecurityModule.Xml
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.Xml;
    using System.Xml.Serialization;
    using MAP.Common.Units.Guards;
    using MAP.Contracts.Services.Logging;
    using Newtonsoft.Json;

    public class XmlDigitalSignatureTransform : IXmlDigitalSignatureTransform
    {
        /// <summary>
        /// The extension is compared after upper-casing, so .xml, .Xml and .XML all match.
        /// </summary>
        private const string VersionSheetFileXmlExtension = ".XML";
        private const string PublicKeyIntegrityFile = "PublicKeyIntegrity.json";
        private const string VersionSheetTransformFile = "VersionSheetTransformFile.dat";
        private readonly ILoggingChannel _loggingChannel;

        private static string GetExecutingAssemblyPath
        {
            // Directory of the loaded assembly file; the integrity file and the version sheet are
            // both resolved relative to it.
            get { return Path.GetDirectoryName(typeof(XmlDigitalSignatureTransform).Assembly.Location); }
        }

        private static string XmlTransformFullPath
        {
            get
            {
                // Recomputed on every access. The process-name segment keeps different host
                // processes from overwriting each other's output.
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Garlario", "SoftwareSecurity", GetCurrentProcessName());
            }
        }

        public XmlDigitalSignatureTransform([NotNull] ILoggingChannelFactory loggingChannelFactory)
        {
            PreCondition.AssertNotNull(loggingChannelFactory, nameof(loggingChannelFactory));
            _loggingChannel = loggingChannelFactory.CreateChannel(GetType());
        }

        public void Transform()
        {
            try
            {
                var versionSheetFile = GetVersionSheetFile();
                // An empty result means there is no integrity file or no products. For example,
                // "Sheet.xsd" upper-cases to ".XSD" and returns without writing.
                if (string.IsNullOrEmpty(versionSheetFile)
                    || Path.GetExtension(versionSheetFile).ToUpperInvariant() != VersionSheetFileXmlExtension)
                {
                    return;
                }

                if (File.Exists(versionSheetFile))
                {
                    Transform<PackageDefinitionDigitalSignature>(versionSheetFile, VersionSheetTransformFile);
                }
            }
            catch (Exception)
            {
                _loggingChannel.Log(() => "Error during Xml digital signature transform.", Severity.Error);
            }
        }

        private static string GetVersionSheetFile()
        {
            // If the directory is null, the empty fallback leaves a bare file name, which resolves
            // against the current working directory.
            var publicKeyIntegrityFile = Path.Combine(GetExecutingAssemblyPath ?? string.Empty, PublicKeyIntegrityFile);
            if (!File.Exists(publicKeyIntegrityFile))
            {
                return string.Empty;
            }

            // A null Payload or Products throws here; the exception reaches Transform's catch and
            // is only logged.
            var productSignedDoc = JsonConvert.DeserializeObject<IntegrityGuard.Contracts.Grpc.Client.ProductSignedDoc>(
                File.ReadAllText(publicKeyIntegrityFile));
            if (productSignedDoc.Payload.Products.Any())
            {
                // Only the first product's VersionSheetFile is used, and it is taken relative to
                // the assembly directory.
                return Path.Combine(
                    GetExecutingAssemblyPath ?? string.Empty,
                    productSignedDoc.Payload.Products.Select(s => s.VersionSheetFile).First());
            }

            return string.Empty;
        }

        private static void Transform<T>(string xmlFilePath, string transformFilename) where T : IDigitalSignature
        {
            var transformFile = Path.Combine(XmlTransformFullPath, transformFilename);
            // CreateDirectory also creates the Garlario and SoftwareSecurity parent folders if
            // they are missing.
            if (!Directory.Exists(XmlTransformFullPath))
            {
                Directory.CreateDirectory(XmlTransformFullPath);
            }

            var serializer = new XmlSerializer(typeof(T));
            T doc;
            using (var fsIn = File.OpenRead(xmlFilePath))
            {
                doc = (T)serializer.Deserialize(fsIn);
                // Clearing Signature makes the serializer omit that element, so the canonical
                // bytes cover the document without its own signature value.
                doc.Signature = null;
            }

            // Passing false leaves XML comments out of the canonical output.
            var xmlDsigC14NTransform = new XmlDsigC14NTransform(false);
            using (var memoryStream = new MemoryStream())
            {
                serializer.Serialize(memoryStream, doc);
                // Rewinds the stream so LoadInput reads the serialized document from its start
                // rather than from its end.
                memoryStream.Position = 0;
                xmlDsigC14NTransform.LoadInput(memoryStream);
                var content = ((MemoryStream) xmlDsigC14NTransform.GetOutput()).ToArray();
                // Overwrites any earlier output for this process.
                File.WriteAllBytes(transformFile, content);
            }
        }

        private static string GetCurrentProcessName()
        {
            return System.Diagnostics.Process.GetCurrentProcess().ProcessName;
        }
    }
}
