namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.Senders
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Matches file names by extension, required substrings and at least one optional substring.
    /// </summary>
    internal class FileNameConstraints : IFileNameConstraints
    {
        internal FileNameConstraints(
            string filePath,
            string extension,
            List<string> containsAll,
            List<string> containsOneOf)
        {
            FilePath = filePath;
            Extension = extension;
            ContainsAll = containsAll;
            ContainsOneOrMoreOf = containsOneOf;
        }

        public string FilePath { get; }

        public string Extension { get; }

        private List<string> ContainsAll { get; }

        private List<string> ContainsOneOrMoreOf { get; }

        /// <summary>
        /// Extension is compared without its dot and case-sensitively; substring checks are ordinal
        /// and case-sensitive. Example: "GARLARIO_FLUENT_1.config" passes for extension "config",
        /// all-of GARLARIO, one-of FLUENT/MYRIUS. An empty one-of list rejects every name.
        /// </summary>
        public bool Check(string fileName)
        {
            return Path.GetExtension(fileName)?.Trim('.') == Extension &&
                   ContainsOneOrMoreOf.Any(fileName.Contains) &&
                   ContainsAll.All(fileName.Contains);
        }
    }
}
