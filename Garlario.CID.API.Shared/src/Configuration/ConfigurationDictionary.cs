namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Maps identifiers to configurations and keeps a ConfigurationInfo per key beside them. Every
    /// write path keeps both maps in step.
    /// </summary>
    [Serializable]
    public class ConfigurationDictionary: IConfigurationDictionary
    {
        #region Constants and Fields

        private readonly IConfigurationTypeResolver _typeResolver;
        private AvailableID _prefix;
        private readonly Dictionary<AvailableID, IConfiguration> _items;
        private readonly Dictionary<AvailableID, ConfigurationInfo> _configurationInfos;

        /// <summary>
        /// Default implementation of a type resolver.
        /// </summary>
        public static IConfigurationTypeResolver DefaultTypeResolver { get; set; } = new CidApiSharedConfigurationTypeResolver();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationDictionary"/> class.
        /// </summary>
        /// <param name="typeResolver">
        /// The type resolver.
        /// </param>
        public ConfigurationDictionary(IConfigurationTypeResolver typeResolver)
        {
            _typeResolver = typeResolver;
            _items = new Dictionary<AvailableID, IConfiguration>();
            _configurationInfos = new Dictionary<AvailableID, ConfigurationInfo>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationDictionary"/> class.
        /// </summary>
        public ConfigurationDictionary()
            : this(DefaultTypeResolver)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationDictionary"/> class.
        /// </summary>
        /// <param name="typeResolver">
        /// The type resolver.
        /// </param>
        /// <param name="prefix">
        /// The prefix to be set for all the <see cref="AvailableID"/>s of the instances 
        /// in this configuartion dictionary. Without a prefix, <see cref="AvailableID"/>s
        /// have to be unique across all the configuration dictionaries.
        /// </param>
        public ConfigurationDictionary(IConfigurationTypeResolver typeResolver, AvailableID prefix)
            : this(typeResolver)
        {
            _prefix = prefix;
        }

        #endregion

        #region Public Properties

        public AvailableID Prefix
        {
            get
            {
                return _prefix;
            }
        }

        /// <inheritdoc/>
        public ICollection<ConfigurationInfo> GetConfigurationInfos()
        {
            // This is the live collection of values, so it reflects later adds and removes.
            return _configurationInfos.Values;
        }

        /// <inheritdoc/>
        public ConfigurationInfo GetConfigurationInfo(AvailableID configurationID)
        {
            // Throws for any key that has no stored info.
            if (!_configurationInfos.ContainsKey(configurationID))
            {
                throw new ArgumentException("The information whether " + configurationID + " is simultated or not could not be found.");
            }

            return _configurationInfos[configurationID];
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds a configuration to the dictionary with associated configuration info
        /// </summary>
        /// <param name="key">
        /// The id.
        /// </param>
        /// <param name="value">
        /// The configuration.
        /// </param>
        public void Add(AvailableID key, IConfiguration value)
        {
            // Without an explicit info, the entry counts as real, with template version -1.
            Add(key, value, new ConfigurationInfo(key, false, -1));
        }

        /// <summary>
        /// Add a new configuration and its associated configuration info.
        /// </summary>
        /// <param name="key">
        /// The configuration id
        /// </param>
        /// <param name="value">
        /// The configuration instance
        /// </param>
        /// <param name="info">
        /// The initial configuartion info.
        /// </param>
        public void Add(AvailableID key, IConfiguration value, ConfigurationInfo info)
        {
            // Assigning by indexer means a duplicate key replaces both the configuration and its
            // info instead of throwing.
            _items[key] = value;
            _configurationInfos[key] = info;
        }

        /// <see cref="IConfigurationDictionary.ContainsKey"/>
        public bool ContainsKey(AvailableID key)
        {
            return _items.ContainsKey(key);
        }

        /// <inheritdoc/>
        public ICollection<AvailableID> Keys
        {
            get
            {
                return _items.Keys;
            }
        }

        /// <summary>
        /// Removes a configuration from the dictionary.
        /// </summary>
        /// <remarks>
        /// The configuration is no longer part of the dictionary.
        /// Consequently the query method <see cref="ContainsKey(Garlario.CID.API.Shared.Configuration.AvailableID)"/> will return false
        /// and indexer getter <see cref="IConfiguration"/> this[AvailableID key] will throw an exception.
        /// </remarks>
        public bool Remove(AvailableID key)
        {
            _configurationInfos.Remove(key);
            return _items.Remove(key);
        }

        /// <see cref="IConfigurationDictionary.TryGetValue"/>
        public bool TryGetValue(AvailableID key, out IConfiguration value)
        {
            return _items.TryGetValue(key, out value);
        }

        /// <inheritdoc/>
        public ICollection<IConfiguration> Values
        {
            get
            {
                return _items.Values;
            }
        }

        /// <summary>
        /// Indexer getter and setter.
        /// </summary>
        /// <see cref="IConfigurationDictionary.Item"/>
        public IConfiguration this[AvailableID key]
        {
            get
            {
                return _items[key];
            }
            // A new key set here gets a default ConfigurationInfo. An existing key keeps its info.
            set
            {
                _items[key] = value;
                if (!_configurationInfos.ContainsKey(key))
                {
                    _configurationInfos[key] = new ConfigurationInfo(key, false, -1);
                }
            }
        }

        /// <inheritdoc/>
        public void Add(KeyValuePair<AvailableID, IConfiguration> item)
        {
            Add(item.Key, item.Value, new ConfigurationInfo(item.Key, false, -1));
        }

        /// <inheritdoc/>
        public bool Contains(
            KeyValuePair<AvailableID, IConfiguration> item)
        {
            return _items.Contains(item);
        }

        /// <inheritdoc/>
        public void CopyTo(
            KeyValuePair<AvailableID, IConfiguration>[] array, int arrayIndex)
        {
            // Refused because one array cannot carry both maps.
            throw new NotSupportedException("Not possible because copying would require to change both lists '_items' and '_configurationInfos'");
        }
        
        /// <summary>
        /// Removes a configuration from the dictionary.
        /// </summary>
        /// <see cref="Remove(Garlario.CID.API.Shared.Configuration.AvailableID)"/>
        public bool Remove(
            KeyValuePair<AvailableID, IConfiguration> item)
        {
            // Removes only when both key and value match. The info is dropped either way, even if
            // nothing was removed.
            bool result = ((ICollection<KeyValuePair<AvailableID, IConfiguration>>)_items).Remove(item);
            _configurationInfos.Remove(item.Key);
            return result;
        }

        /// <inheritdoc/>
        IEnumerator<KeyValuePair<AvailableID, IConfiguration>> IEnumerable<KeyValuePair<AvailableID, IConfiguration>>.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <inheritdoc/>
        public void Clear()
        {
            _items.Clear();
            _configurationInfos.Clear();
        }

        /// <inheritdoc/>
        public bool IsReadOnly
        {
            get
            {
                return ((IDictionary)_items).IsReadOnly;
            }
        }

        /// <inheritdoc/>
        public void CopyTo(Array array, int index)
        {
            throw new NotSupportedException(
                "Not possible because copying would requird to code to both lists '_items' and '_configurationInfos'");
        }

        /// <inheritdoc/>
        public int Count
        {
            get
            {
                return _items.Count;
            }
        }

        /// <inheritdoc/>
        public bool IsSynchronized
        {
            get
            {
                return ((ICollection)_items).IsSynchronized;
            }
        }

        /// <inheritdoc/>
        public object SyncRoot
        {
            get
            {
                return ((ICollection)_items).SyncRoot;
            }
        }

        /// <inheritdoc/>
        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        #endregion

        #region Serializable

        /// <inheritdoc/>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <inheritdoc/>
        public void ReadXml(XmlReader reader)
        {
            // Serializer construction is costly, so one serializer per type is reused within this
            // call.
            var serializerCache = new Dictionary<Type, XmlSerializer>(100);
            var failedElements = new List<ConfigurationTypeDeserializationException.Entry>();

            reader.MoveToContent();
            if (!reader.Name.Equals("ConfigurationDictionary"))
            {
                throw new InvalidOperationException("'ConfigurationDictionary' expected as root element.");
            }

            // A missing attribute gives a null prefix. It then turns into an empty text before the
            // separator in the built ids.
            _prefix = reader.GetAttribute("IdPrefix");
            reader.Read();
            if (reader.Name.Equals("Configuration"))
            {
                // The loop stops at the parent's end tag. Each pass either steps one node or
                // consumes a whole element through ReadInnerXml.
                while (reader.NodeType != XmlNodeType.EndElement && reader.IsEmptyElement == false)
                {
                    var moduleType = reader.GetAttribute("Type");
                    // Whitespace and elements without a Type attribute are skipped one node at a
                    // time.
                    if (moduleType == null)
                    {
                        reader.Read();
                        continue;
                    }
                    
                    string idSuffix = reader.GetAttribute("IdSuffix");
                    string templateVersionRead = reader.GetAttribute("TemplateVersion");
                    // A missing version means 0. A non-numeric one throws FormatException outside
                    // the try, which aborts the whole load.
                    int templateVersion = templateVersionRead != null ? Convert.ToInt32(templateVersionRead) : 0;
                    string simulatedRead = reader.GetAttribute("Simulated");
                    bool simulated = simulatedRead != null && Convert.ToBoolean(simulatedRead);

                    IConfiguration configuration;
                    try
                    {
                        // Read first, so the reader is already past this element even if type
                        // resolution fails and the loop continues.
                        var innerXml = reader.ReadInnerXml();
                        var deviceType = this._typeResolver.ResolveType(moduleType, templateVersion);
                        if (deviceType == null)
                        {
                            throw new InvalidOperationException(
                                string.Format(
                                    "The type '{0}' with template version {1} of the configuration file could not be resolved.",
                                    moduleType,
                                    templateVersion));
                        }
                            
                        if (!serializerCache.ContainsKey(deviceType))
                        {
                            serializerCache.Add(deviceType, new XmlSerializer(deviceType));
                        }

                        using (StringReader stringReader = new StringReader(innerXml))
                        {
                            using (XmlTextReader xmlTextReader = new XmlTextReader(stringReader))
                            {
                                configuration =
                                    (IConfiguration)
                                    serializerCache[deviceType]
                                        .Deserialize(xmlTextReader);
                            }
                        }
                    }
                    catch (XmlException ex)
                    {
                        // If the xml produced from the reader is invalid ReadInnerXml probably failed.
                        throw new ConfigurationDeserializationException("Xml of instrument configuration is invalid.", ex);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is recorded and the loop moves on, so every bad entry
                        // is reported together at the end.
                        failedElements.Add(new ConfigurationTypeDeserializationException.Entry(moduleType, idSuffix, ex));
                        continue;
                    }

                    // For example, prefix "P" and suffix "S" give P, the separator, then S.
                    var id = new AvailableID((string)_prefix + AvailableID.Separator.ToString() + idSuffix);
                    this.Add(id, configuration, new ConfigurationInfo(id, simulated, templateVersion));
                }
            }
            
            if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("ConfigurationDictionary"))
            {
                reader.ReadEndElement();
            }

            // The entries that did load stay in the dictionary even when this exception is thrown.
            if (failedElements.Count > 0)
            {
                throw new ConfigurationTypeDeserializationException(failedElements);
            }
        }

        /// <inheritdoc/>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("IdPrefix", _prefix);

            // Sorting keeps the output order stable between saves.
            List<AvailableID> ordered = _items.Keys.ToList();
            ordered.Sort();            
            foreach (var id in ordered)
            {
                var entry = this[id];
                writer.WriteStartElement("Configuration");
                writer.WriteAttributeString("Type", entry.GetType().FullName);
                string suffix = id;

                // The prefix and the single separator char after it are cut off. A 3-character
                // prefix drops the first 4 characters. Ids without the prefix are written in full.
                if (!string.IsNullOrWhiteSpace(_prefix) && suffix.StartsWith(_prefix))
                {
                    suffix = id.ToString().Substring(_prefix.ToString().Length + 1);
                }

                writer.WriteAttributeString("IdSuffix", suffix);
                ConfigurationInfo info = GetConfigurationInfo(id);
                // The invariant culture keeps "True"/"False" and numbers readable by Convert in
                // ReadXml.
                writer.WriteAttributeString("Simulated", info.IsSimulated.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString(
                    "TemplateVersion",
                    info.TemplateVersion.ToString(CultureInfo.InvariantCulture));
                // A new serializer is created for each entry.
                var serializer = new XmlSerializer(entry.GetType());
                serializer.Serialize(writer, entry);
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
