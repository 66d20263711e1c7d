/*
 * Loads and persists the QC data paths configuration through the data store and lists the
 * StatisticInfo XML files found under its source paths. The constructor settles where the
 * configuration comes from: an entry stored under the repository's own name is read, deleted and
 * rewritten under the IQcDataPaths name; an existing IQcDataPaths entry is read; otherwise the
 * injected defaults are saved. Files rescans the directories on every read, so callers should
 * enumerate it once per use.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter.QcData
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Newtonsoft.Json;
    using Garlario.IoTClient.Common.Util.Wrappers;
    using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
    using Garlario.MAP.Contracts.Services.DataStore;

    /// <summary>
    /// Handles the QC data configuration.
    /// The source paths and the archive path are saved.
    /// </summary>
    internal class QcDataRepository : IQcDataRepository
    {
        private readonly IDirectory _directory;
        private readonly IDataStore _dataStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="QcDataRepository" /> class.
        /// </summary>
        /// <param name="dataStore">The data store.</param>
        /// <param name="data">The data.</param>
        /// <param name="directory">The directory.</param>
        public QcDataRepository(IDataStore dataStore, IQcDataPaths data, IDirectory directory)
        {
            _dataStore = dataStore;
            _directory = directory;
            Data = data;

            // Data stored under the repository's name and IConfigurationManagementRepository type
            // is moved over to the IQcDataPaths name and type.
            if (_dataStore.DoesNameExist(nameof(QcDataRepository), typeof(IConfigurationManagementRepository)))
            {
                using (var stream = _dataStore.OpenToRead(nameof(QcDataRepository), typeof(IConfigurationManagementRepository)))
                using (var reader = new StreamReader(stream))
                {
                    // Fill Configuration
                    var result = reader.ReadToEnd();
                    Data = JsonConvert.DeserializeObject<QcDataPaths>(result);
                }

                // Delete and write together with new Implementation
                _dataStore.Delete(nameof(QcDataRepository), typeof(IConfigurationManagementRepository));

                // The loaded data is written under the new key, so later starts take the else
                // branch.
                SaveChanges(nameof(IQcDataPaths), typeof(IQcDataPaths));
            }
            else
            {
                if (_dataStore.DoesNameExist(nameof(IQcDataPaths), typeof(IQcDataPaths)))
                {
                    // Fill Configuration
                    using var stream = _dataStore.OpenToRead(nameof(IQcDataPaths), typeof(IQcDataPaths));
                    using var reader = new StreamReader(stream);
                    var result = reader.ReadToEnd();
                    // This replaces the injected instance; the JSON must match QcDataPaths.
                    Data = JsonConvert.DeserializeObject<QcDataPaths>(result);
                }
                else
                {
                    // Nothing is stored yet, so the injected defaults are persisted for the next
                    // start.
                    SaveChanges(nameof(IQcDataPaths), typeof(IQcDataPaths));
                }
            }
        }

        /// <inheritdoc/>
        public IQcDataPaths Data { get; set; }

        /// <summary>
        /// Gets new or modified files to be sent.
        /// </summary>
        public IEnumerable<FileInfo> Files => GetFiles();

        private void SaveChanges(string fileName, Type type)
        {
            using var stream = _dataStore.OpenToWrite(fileName, type);

            // With no writable stream the save is skipped and nothing reports it.
            if (stream == null)
            {
                return;
            }

            using var file = new StreamWriter(stream);
            var serializer = new JsonSerializer { Formatting = Formatting.Indented };

            serializer.Serialize(file, Data);
        }

        /// <summary>
        /// Gets the files from all existing source paths.
        /// </summary>
        private IEnumerable<FileInfo> GetFiles()
        {
            var fileList = new List<FileInfo>();
            // A null Data, null SourcePaths or empty array all give an empty list.
            if (Data?.SourcePaths == null || Data.SourcePaths.Length < 1)
            {
                return new List<FileInfo>();
            }

            foreach (var xmlSourcePath in Data.SourcePaths)
            {
                // A source directory that does not exist adds nothing and does not throw.
                var files = _directory.Exists(xmlSourcePath) ? GetXmlFilesStartingWithStatisticInfo(xmlSourcePath) : new List<FileInfo>();

                // Files are matched by name only, so the first source path wins: with
                // A\StatisticInfo1.xml and B\StatisticInfo1.xml, only the one in A is kept. The
                // comparison is case-sensitive.
                foreach (var fileInfo in files.Where(fileInfo => fileList.All(x => x.Name != fileInfo.Name)))
                {
                    fileList.Add(fileInfo);
                }
            }

            return fileList;
        }

        private List<FileInfo> GetXmlFilesStartingWithStatisticInfo(string dataSourcePath)
        {
            // Both tests ignore case: "statisticinfo_7.XML" is kept, "Report.xml" and
            // "StatisticInfo.txt" are not.
            return _directory.GetFiles(dataSourcePath)
                             .Where(f => f.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                             .Select(s => new FileInfo(s))
                             .Where(d => d.Name.StartsWith(@"StatisticInfo", StringComparison.OrdinalIgnoreCase))
                             .ToList();
        }
    }
}
