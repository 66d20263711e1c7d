/*
 * Maps AvailableID keys to IMappedConfiguration objects and keeps a parallel ConfigurationInfo
 * record per key with its simulated flag and template version. The Add overloads, indexer, Remove
 * and Clear change both dictionaries, while lookups, counts and enumeration read only the
 * configurations. WriteXml emits one Configuration element per entry carrying the type name, CAN
 * identifier, flag and version; ReadXml asks the IConfigurationTypeResolver for the type by name
 * and version, deserializes the inner element and adds it. Clone rebuilds the dictionary from the
 * info records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Garlario.CID.API.Shared.Configuration
{
  [Serializable]
  public class TemplateDictionary : ITemplateDictionary, IDictionary<AvailableID, IMappedConfiguration>, IXmlSerializable, ICloneable
  {
    private readonly Dictionary<AvailableID, IMappedConfiguration> _items = new Dictionary<AvailableID, IMappedConfiguration>();
    /// <summary>
    /// WriteXml and Clone look entries up here, so each key in _items needs a record.
    /// </summary>
    private readonly Dictionary<AvailableID, ConfigurationInfo> _configurationInfos = new Dictionary<AvailableID, ConfigurationInfo>();
    private readonly IConfigurationTypeResolver _typeResolver;

    /// <summary>
    /// Null when the one-argument constructor is used; ReadXml never sets it.
    /// </summary>
    private readonly AvailableID _prefix;

    public TemplateDictionary(IConfigurationTypeResolver typeResolver)
    {
      _typeResolver = typeResolver;
    }

    public TemplateDictionary(IConfigurationTypeResolver typeResolver, AvailableID prefix)
      : this(typeResolver)
    {
      _prefix = prefix;
    }

    public AvailableID Prefix
    {
      get { return _prefix; }
    }

    public IList<ConfigurationInfo> GetConfigurationInfos()
    {
      return _configurationInfos.Values.ToList();
    }

    public void Add(AvailableID key, IMappedConfiguration configuration, bool isSimulated, int templateVersion)
    {
      _items.Add(key, configuration);
      _configurationInfos.Add(key, new ConfigurationInfo(key, isSimulated, templateVersion));
    }

    /// <summary>
    /// A duplicate key throws before any info change; an existing info record is kept, otherwise
    /// not simulated and version -1 are recorded.
    /// </summary>
    public void Add(AvailableID key, IMappedConfiguration value)
    {
      _items.Add(key, value);

      if (!_configurationInfos.ContainsKey(key))
      {
        _configurationInfos.Add(key, new ConfigurationInfo(key, false, -1));
      }
    }

    public bool ContainsKey(AvailableID key)
    {
      return _items.ContainsKey(key);
    }

    public bool Remove(AvailableID key)
    {
      var removed = _items.Remove(key);
      _configurationInfos.Remove(key);
      return removed;
    }

    public bool TryGetValue(AvailableID key, out IMappedConfiguration value)
    {
      return _items.TryGetValue(key, out value);
    }

    ICollection<AvailableID> IDictionary<AvailableID, IMappedConfiguration>.Keys
    {
      get { return _items.Keys; }
    }

    public ICollection<IMappedConfiguration> Values
    {
      get { return _items.Values; }
    }

    public IMappedConfiguration this[AvailableID key]
    {
      get { return _items[key]; }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value", "Value must be defined.");
        }

        _items[key] = value;
        // Resets the info record to not simulated and version -1, even when replacing an existing
        // entry.
        _configurationInfos[key] = new ConfigurationInfo(key, false, -1);
      }
    }

    public void Add(KeyValuePair<AvailableID, IMappedConfiguration> item)
    {
      // Rejects only the default pair, a null key with a null value.
      if (item.Equals(default(KeyValuePair<AvailableID, IMappedConfiguration>)))
      {
        throw new ArgumentNullException("item", "Item must be defined.");
      }

      Add(item.Key, item.Value);
    }

    public bool Contains(KeyValuePair<AvailableID, IMappedConfiguration> item)
    {
      return _items.Contains(item);
    }

    public void CopyTo(KeyValuePair<AvailableID, IMappedConfiguration>[] array, int arrayIndex)
    {
      (_items as ICollection<KeyValuePair<AvailableID, IMappedConfiguration>>).CopyTo(array, arrayIndex);
    }

    public bool Remove(KeyValuePair<AvailableID, IMappedConfiguration> item)
    {
      // Removes by key alone; the pair's value is not compared.
      var removed = _items.Remove(item.Key);
      _configurationInfos.Remove(item.Key);
      return removed;
    }

    public void Clear()
    {
      _items.Clear();
      _configurationInfos.Clear();
    }

    public ICollection Keys
    {
      get { return _items.Keys; }
    }

    public int Count
    {
      get { return _items.Count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    IEnumerator<KeyValuePair<AvailableID, IMappedConfiguration>> IEnumerable<KeyValuePair<AvailableID, IMappedConfiguration>>.GetEnumerator()
    {
      return _items.GetEnumerator();
    }

    public IEnumerator GetEnumerator()
    {
      return _items.GetEnumerator();
    }

    public XmlSchema GetSchema()
    {
      return null;
    }

    public void ReadXml(XmlReader reader)
    {
      reader.MoveToContent();
      // Taken before ReadStartElement moves off the wrapper; an empty wrapper has no end tag to
      // consume.
      var isEmptyWrapper = reader.IsEmptyElement;
      reader.ReadStartElement();
      if (isEmptyWrapper)
      {
        return;
      }

      // Stops at the wrapper's end tag or at a self-closing element.
      while (reader.NodeType != XmlNodeType.EndElement && !reader.IsEmptyElement)
      {
        var type = reader.GetAttribute("Type");
        if (type == null)
        {
          // Nodes without a Type attribute, such as whitespace, are passed one at a time.
          reader.Read(); // just throw it away since it is junk!
          continue;
        }

        var idSuffix = reader.GetAttribute("IdSuffix");
        var simulated = reader.GetAttribute("Simulated");
        var isSimulated = simulated != null && Convert.ToBoolean(simulated);

        var version = reader.GetAttribute("TemplateVersion");
        // Missing attributes mean not simulated and version 0; present ones must parse with
        // Convert, e.g. True and 2.
        var templateVersion = version != null ? Convert.ToInt32(version) : 0;

        var resolvedType = _typeResolver.ResolveType(type, templateVersion);
        if (resolvedType == null)
        {
          throw new ConfigurationTypeDeserializationException(type, idSuffix);
        }

        var serializer = new XmlSerializer(resolvedType);
        // Takes the serialized configuration and moves past its Configuration element; a separate
        // reader with no XmlResolver parses it.
        var innerXml = reader.ReadInnerXml();
        var innerReader = new XmlTextReader(new StringReader(innerXml)) { XmlResolver = null };
        var config = (IMappedConfiguration)serializer.Deserialize(innerReader);
        // The IdSuffix attribute holds the CAN identifier; the entry is keyed by the
        // configuration's own IdSuffix, so duplicates throw.
        config.CanIdentifier = idSuffix;
        Add(config.IdSuffix, config, isSimulated, templateVersion);
      }

      if (reader.NodeType == XmlNodeType.EndElement)
      {
        // Consumes the wrapper's end tag so the caller reads on after it.
        reader.ReadEndElement();
      }
    }

    public void WriteXml(XmlWriter writer)
    {
      // ReadXml does not read this attribute back.
      writer.WriteAttributeString("IdPrefix", _prefix);
      foreach (var config in _items.Values)
      {
        writer.WriteStartElement("Configuration");
        writer.WriteAttributeString("Type", config.GetType().FullName);

        writer.WriteAttributeString("IdSuffix", config.CanIdentifier.ToString());

        // Needs each configuration's IdSuffix to equal its key, or this throws
        // KeyNotFoundException.
        var configurationInfo = _configurationInfos[config.IdSuffix];
        // Invariant output such as True and 3 is what ReadXml's Convert calls parse.
        writer.WriteAttributeString("Simulated", configurationInfo.IsSimulated.ToString(CultureInfo.InvariantCulture));
        writer.WriteAttributeString("TemplateVersion", configurationInfo.TemplateVersion.ToString(CultureInfo.InvariantCulture));

        var serializer = new XmlSerializer(config.GetType());
        serializer.Serialize(writer, config);
        writer.WriteEndElement();
      }
    }

    public AvailableID ConvertMappedSuffixToCANSuffix(AvailableID mappedSuffix)
    {
      return _items[mappedSuffix].CanIdentifier;
    }

    public AvailableID ConvertCANSuffixToMappedSuffix(AvailableID canSuffix)
    {
      // Linear scan comparing string forms; throws InvalidOperationException when nothing matches.
      return _items.Values.First(config => config.CanIdentifier == canSuffix).IdSuffix;
    }

    public object Clone()
    {
      var copy = new TemplateDictionary(_typeResolver, _prefix);
      // Walks the info records, so the copy keeps flags and versions; configurations are cloned,
      // while the resolver and prefix are shared.
      foreach (var info in GetConfigurationInfos())
      {
        copy.Add(info.ConfigurationID, (IMappedConfiguration)_items[info.ConfigurationID].Clone(), info.IsSimulated, info.TemplateVersion);
      }

      return copy;
    }
  }
}
