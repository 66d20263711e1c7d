using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Garlario.CID.API.Shared.Configuration
{
  /// <summary>
  /// ObjectIdentifier used as a dictionary key for hardware configurations and initialization instructions.
  /// </summary>
  [Serializable]
  public class AvailableID : IComparable<AvailableID>, IXmlSerializable, IEquatable<AvailableID>
  {
    /// <summary>
    /// Identifier for axes.
    /// </summary>
    internal const string DRIVE_IDENTIFIER = "DRIVE";

    /// <summary>
    /// _valueString is the joined form of _values and must be rebuilt whenever _values changes,
    /// because equality, hashing and ordering all rely on it.
    /// </summary>
    private List<KeyParams> _values;
    private string _valueString;

    public AvailableID() : this(new List<KeyParams>(0))
    {
    }

    public AvailableID(string id) : this(InternalParse(id))
    {
    }

    private AvailableID(KeyParams part)
    {
      _values = new List<KeyParams>(1) { part };
      _valueString = part.ToString();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AvailableID"/> class.
    /// </summary>
    /// <param name="parts"></param>
    public AvailableID(IEnumerable<KeyParams> parts)
    {
      _values = new List<KeyParams>(parts);

      if (_values == null || _values.Count < 1)
      {
        _valueString = string.Empty;
        return;
      }

      // Parts are joined with '/', for example "MODULE:3" and "FUNCTION:7" give
      // "MODULE:3/FUNCTION:7".
      _valueString = _values.ConvertAll(x => x.ToString()).Aggregate((x, y) => x + Separator + y);
    }

    public static AvailableID Parse(string id)
    {
      return new AvailableID(InternalParse(id));
    }

    private static List<KeyParams> InternalParse(string id)
    {
      if (string.IsNullOrEmpty(id))
      {
        return new List<KeyParams>(0);
      }

      // Leading and trailing '/', ':' and ',' are trimmed before splitting. An inner empty part
      // such as the one in "A//B" makes KeyParams throw.
      var parts = id.Trim(Separator, KeySeparator, ParamSeparator).Split(Separator);

      var result = new List<KeyParams>(parts.Length);

      foreach (var part in parts)
      {
        result.Add(new KeyParams(part));
      }

      return result;
    }

    /// <summary>
    /// Gets the parameter separator.
    /// </summary>
    /// <value>The parameter separator.</value>
    public static char ParamSeparator
    {
      get { return ','; }
    }

    /// <summary>
    /// Gets the key separator.
    /// </summary>
    /// <value>The key separator.</value>
    public static char KeySeparator
    {
      get { return ':'; }
    }

    /// <summary>
    /// Gets the separator.
    /// </summary>
    /// <value>The separator.</value>
    public static char Separator
    {
      get { return '/'; }
    }

    /// <summary>
    /// Gets the key of the right most part.
    /// </summary>
    /// <value>The key.</value>
    [Browsable(false)]
    public string Key
    {
      get
      {
        if (_values == null || _values.Count < 1)
        {
          return string.Empty;
        }

        return _values.Last().Key;
      }
    }

    /// <summary>
    /// Gets the parameters of the right most part.
    /// </summary>
    /// <value>The parameters.</value>
    [Browsable(false)]
    public string[] Parameters
    {
      // Throws on an empty identifier, unlike Key, which returns an empty string.
      get { return _values.Last().Parameters; }
    }

    /// <summary>
    /// Determines whether this instance has a <see cref="Trunk"/>, i.e. more than one Id part.
    /// </summary>
    public bool HasTrunk()
    {
      return _values.Count > 1;
    }

    /// <summary>
    /// Gets the trunk (all key-parameter pairs except the last).
    /// </summary>
    /// <value>The trunk.</value>
    [Browsable(false)]
    public AvailableID Trunk
    {
      get
      {
        if (_values.Count < 2)
        {
          // Needs at least two parts. A single-part identifier has no trunk and throws here.
          throw new InvalidOperationException("Sequence contains no elements");
        }

        return new AvailableID(new List<KeyParams>(_values.Take(_values.Count - 1)));
      }
    }

    /// <summary>
    /// Gets the leaf (only the last part).
    /// </summary>
    /// <value>The leaf.</value>
    [Browsable(false)]
    public AvailableID Leaf
    {
      get { return new AvailableID(_values.Last()); }
    }

    #region Operators

    public static implicit operator AvailableID(string id)
    {
      return new AvailableID(id);
    }

    public static implicit operator string(AvailableID id)
    {
      if (id == null)
      {
        return null;
      }

      return id.ToString();
    }

    public static bool operator ==(AvailableID id1, AvailableID id2)
    {
      if ((object)id1 == null)
      {
        return (object)id2 == null;
      }

      return id1.Equals(id2);
    }

    public static bool operator !=(AvailableID id1, AvailableID id2)
    {
      return !(id1 == id2);
    }

    /// <summary>
    /// A null left operand gives an empty identifier even when the right one is not null, while a
    /// null right operand just returns a copy of the left.
    /// </summary>
    public static AvailableID operator +(AvailableID id1, AvailableID id2)
    {
      var values = new List<KeyParams>();

      if (id1 != null)
      {
        values = new List<KeyParams>(id1._values);
        if (id2 != null)
        {
          values.AddRange(id2._values);
        }
      }

      return new AvailableID(values);
    }

    public static bool operator <(AvailableID id1, AvailableID id2)
    {
      return Compare(id1, id2) < 0;
    }

    public static bool operator >(AvailableID id1, AvailableID id2)
    {
      return Compare(id1, id2) > 0;
    }

    #endregion

    public override string ToString()
    {
      return _valueString;
    }

    /// <summary>
    /// The hash uses the string form, consistent with Equals, so equal identifiers hash alike
    /// whatever parts they were built from.
    /// </summary>
    public override int GetHashCode()
    {
      return ToString().GetHashCode();
    }

    /// <summary>
    /// Gets the instrument part of the identifier.
    /// and will leave the submodule (etc) part away.
    /// </summary>
    /// <returns></returns>
    public string GetInstrument()
    {
      if (_values.Count == 0)
      {
        return string.Empty;
      }

      // With one parameter the instrument is that parameter. With several, the first is dropped
      // and the rest are joined, so "X:a,b,c" gives "b,c".
      if (_values[0].Parameters.Length == 0)
      {
        return _values[0].Key;
      }

      if (_values[0].Parameters.Length == 1)
      {
        return _values[0].Parameters[0];
      }

      return string.Join(ParamSeparator.ToString(), _values[0].Parameters.Skip(1));
    }

    /// <summary>
    /// Determines whether the specified axis ID is axis of this instance.
    /// </summary>
    /// <param name="axisID">The axis ID.</param>
    /// <returns>
    ///   <c>true</c> if the specified axis ID is axis of this instance; otherwise, <c>false</c>.
    /// </returns>
    public bool IsAxisOfDevice(AvailableID axisID)
    {
      // Throws on a null argument. The axis must end in a DRIVE part, and only its direct parent
      // is compared with this instance.
      if (!axisID.IsAxisID())
      {
        return false;
      }

      // check if trunk of axisID equals this.
      return axisID.Trunk == this;
    }

    /// <summary>
    /// Determines whether this instance is an axis ID.
    /// </summary>
    public bool IsAxisID()
    {
      return Key == DRIVE_IDENTIFIER;
    }


    /// <summary>
    /// Gets the name of the axis, if it is an axis ID.
    /// </summary>
    /// <returns></returns>
    public string GetAxisName()
    {
      if (!IsAxisID())
      {
        return string.Empty;
      }

      var parameters = Parameters;
      switch (parameters.Count())
      {
        case 1: // just the device suffix
          return parameters[0];
        // With two parameters the result is the first parameter plus the character after the first
        // character of the second, so "DRIVE:L,X" gives "LY". An empty second parameter throws.
        case 2: // append the character following the second parameter's first character
          var secondCharOfName = parameters[1][0];
          secondCharOfName++; // use next character
          return parameters[0] + secondCharOfName;
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Replaces the function identifier.
    /// </summary>
    /// <returns>The available id with the function identifier replaced by the <paramref name="function"/> byte.</returns>
    /// <exception cref="System.InvalidOperationException">AvailableId does not contain a function identifier.</exception>
    public AvailableID ReplaceFunctionId(byte function)
    {
      if (Key.ToUpperInvariant() != "FUNCTION")
      {
        throw new InvalidOperationException("AvailableId does not contain a function identifier.");
      }

      // Create new values as deep copy to not change the origin values.
      var values = new List<KeyParams>(_values.Select(v => new KeyParams(v.Key, (string[])v.Parameters.Clone())));

      // Use InvariantCulture to give the same results even on machines with different cultures.
      values.Last().Parameters[0] = function.ToString(CultureInfo.InvariantCulture);
      return new AvailableID(values);
    }

    /// <summary>
    /// Replaces the module identifier.
    /// </summary>
    /// <param name="module">The module.</param>
    /// <returns>The available id with the module identifier replaced by the <paramref name="module"/> value.</returns>
    public AvailableID ReplaceModuleId(int module)
    {
      CheckHasModuleId();

      // Create new values as deep copy to not change the origin values.
      var values = new List<KeyParams>(_values.Select(v => new KeyParams(v.Key, (string[])v.Parameters.Clone())));

      // For a MODULE leaf the last part changes, otherwise the FUNCTION leaf's parent does; the
      // guard above ensures one of the two shapes.
      if (Key.ToUpperInvariant() == "MODULE")
      {
        // Use InvariantCulture to give the same results even on machines with different cultures.
        values.Last().Parameters[0] = module.ToString(CultureInfo.InvariantCulture);
      }
      else
      {
        values[values.Count - 2].Parameters[0] = module.ToString(CultureInfo.InvariantCulture);
      }

      return new AvailableID(values);
    }

    /// <summary>
    /// Gets the module identifier.
    /// </summary>
    /// <value>The module id.</value>
    public int ModuleId
    {
      get
      {
        CheckHasModuleId();
        if (Key.ToUpperInvariant() == "MODULE")
        {
          return int.Parse(_values.Last().Parameters[0]);
        }
        return int.Parse(_values[_values.Count - 2].Parameters[0]);
      }
    }

    /// <summary>
    /// Gets the function identifier.
    /// </summary>
    /// <value>The function id.</value>
    /// <exception cref="System.InvalidOperationException">AvailableId does not contain a function identifier.</exception>
    public byte FunctionId
    {
      get
      {
        // FunctionId and ReplaceFunctionId both need a FUNCTION leaf with at least one parameter.
        // A value outside 0-255 makes byte.Parse throw.
        if (Key.ToUpperInvariant() != "FUNCTION")
        {
          throw new InvalidOperationException("AvailableId does not contain a function identifier.");
        }

        return byte.Parse(_values.Last().Parameters[0]);
      }
    }

    /// <summary>
    /// Gets the values.
    /// </summary>
    /// <value>The values.</value>
    public List<KeyParams> Values
    {
      // Returns a new list, but the KeyParams inside are shared and their Parameters arrays can
      // still be changed.
      get { return new List<KeyParams>(_values); }
    }

    /// <summary>
    /// Gets a value whether the identifier is valid for can communication.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is can address; otherwise, <c>false</c>.
    /// </value>
    public bool IsCanAddress
    {
      get
      {
        // A CAN address either ends in MODULE, or ends in FUNCTION directly under MODULE. Key
        // matching is case-insensitive, unlike DRIVE in IsAxisID.
        if (Key.ToUpperInvariant() != "MODULE")
        {
          if (!HasTrunk()
            || Key.ToUpperInvariant() != "FUNCTION"
            || Trunk.Key.ToUpperInvariant() != "MODULE")
          {
            return false;
          }
        }

        return true;
      }
    }

    [Serializable]
    public class KeyParams
    {
      public KeyParams(string id)
      {
        ParseKeyAndParameters(id);
      }

      public KeyParams(string key, IEnumerable<string> parameters)
      {
        Key = key;
        Parameters = parameters.ToArray();
      }

      /// <summary>
      /// Gets the key.
      /// </summary>
      /// <value>The key.</value>
      public string Key { get; private set; }

      /// <summary>
      /// Gets the parameters.
      /// </summary>
      /// <value>The parameters.</value>
      public string[] Parameters { get; private set; }

      private void ParseKeyAndParameters(string id)
      {
        if (string.IsNullOrEmpty(id))
        {
          throw new ArgumentNullException("id");
        }

        var keyParams = id.Split(KeySeparator);

        switch (keyParams.Length)
        {
          case 1:
            Parameters = new string[0];
            break;
          case 2:
            // "KEY:a,b" gives Key "KEY" and Parameters ["a","b"]; "KEY" alone gives no parameters;
            // a second ':' is rejected.
            Parameters = keyParams[1].Split(ParamSeparator);
            break;
          default:
            throw new ArgumentException("Multiple keys defined in one part", "id");
        }

        Key = keyParams[0];
      }

      public override string ToString()
      {
        if (Parameters.Any())
        {
          return Key + KeySeparator + string.Join(ParamSeparator.ToString(), Parameters);
        }

        return Key;
      }
    }

    #region IEquatable<AvailableID> Members

    public bool Equals(AvailableID other)
    {
      if (other == null)
      {
        return false;
      }

      // Equality is ordinal on the joined string, so letter case matters here even though the
      // MODULE and FUNCTION checks ignore it.
      return ToString().Equals(other.ToString());
    }

    #endregion

    #region IEquatable Members

    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      // Plain strings count as equal when the text matches, but string.Equals does not return true
      // the other way round, so the relation is not symmetric.
      var id = obj as string;
      if (id != null)
      {
        return ToString().Equals(id);
      }

      var aid = obj as AvailableID;
      if (aid == null)
      {
        return false;
      }

      return Equals(aid);
    }

    #endregion

    #region IComparable

    public int CompareTo(AvailableID other)
    {
      if (other == null)
      {
        // Null sorts before any instance, and the ordering is ordinal on the string form.
        return 1;
      }

      return string.Compare(ToString(), other.ToString(), StringComparison.Ordinal);
    }

    #endregion

    public AvailableID GetCompleteInstrumentPartOfId()
    {
      if (_values.Count == 0)
      {
        return string.Empty;
      }

      return new AvailableID(_values[0]);
    }

    static public int Compare(AvailableID id1, AvailableID id2)
    {
      // The first check uses the overloaded ==, so two nulls compare equal and never reach
      // CompareTo.
      if (id1 == id2)
      {
        return 0;
      }

      if (id1 == null)
      {
        return -1;
      }

      return id1.CompareTo(id2);
    }

    #region IXmlSerializable Members

    public XmlSchema GetSchema()
    {
      return null;
    }

    public void ReadXml(XmlReader reader)
    {
      // Reads the identifier from the element text, consuming the element, then rebuilds the
      // cached string just as the constructor does.
      _values = InternalParse(reader.ReadElementContentAsString());

      if (_values == null || _values.Count < 1)
      {
        _valueString = string.Empty;
        return;
      }

      _valueString = _values.ConvertAll(x => x.ToString()).Aggregate((x, y) => x + Separator + y);
    }

    public void WriteXml(XmlWriter writer)
    {
      writer.WriteString(ToString());
    }

    #endregion

    public int ArmIndex()
    {
      if (Parameters.Length < 1)
      {
        // int.MinValue stands for a missing parameter here and in AxisIndex, while a parameter
        // that is not numeric throws.
        return int.MinValue;
      }

      return int.Parse(Parameters[0], CultureInfo.InvariantCulture);
    }

    public char AxisId()
    {
      return Parameters[0][0];
    }

    public int AxisIndex()
    {
      if (Parameters.Length <= 1)
      {
        return int.MinValue;
      }

      return int.Parse(Parameters[1], CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Determines whether this instance is sub device of the specified AvailableID
    /// </summary>
    /// <param name="id">An AvailableID of a device.</param>
    /// <returns>
    ///   <c>true</c> if this instance is a sub device of the specified AvailableID; otherwise, <c>false</c>.
    /// </returns>
    public bool IsSubDeviceOf(AvailableID id)
    {
      // The separator is appended so "A:1" is not treated as a parent of "A:10"; an identifier is
      // never a sub-device of itself.
      return ToString().StartsWith(id.ToString() + Separator, StringComparison.Ordinal);
    }

    /// <summary>
    /// Determines whether the specified AvailableID is a sub device of this instance
    /// </summary>
    /// <param name="id">An AvailableID of a device.</param>
    /// <returns>
    ///   <c>true</c> if the specified AvailableID is a sub device of this instance; otherwise, <c>false</c>.
    /// </returns>
    public bool IsRootDeviceOf(AvailableID id)
    {
      return id.IsSubDeviceOf(this);
    }

    private void CheckHasModuleId()
    {
      if (!IsCanAddress)
      {
        throw new InvalidOperationException("AvailableId does not contain a module identifier.");
      }
    }
  }
}
