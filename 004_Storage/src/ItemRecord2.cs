/*
 * Holds a named record with a property table, version, XML document, record id and file path.
 * Typed getters read string values from the property table and fall back to the caller's default
 * when the table or key is missing. Every stored property value must be a string, since each
 * getter casts it.
 */
using System;
using System.Xml;
using System.Collections;

using nornedex.General;

namespace Storage
{
  public class ItemRecord2
  {
    private string name;
    /// <summary>
    /// Left null by the constructor, so every getter returns its default until Properties is
    /// assigned.
    /// </summary>
    private Hashtable values;
    private int version;
    private XmlDocument document;

    public ItemRecord2(string name)
    {
      this.name = name;
    }

    public string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        this.name = value;
      }
    }

    public Hashtable Properties
    {
      get
      {
        return this.values;
      }
      set
      {
        this.values = value;
      }
    }

    public int Version
    {
      get
      {
        return this.version;
      }
      set
      {
        this.version = value;
      }
    }

    public XmlDocument Document
    {
      get
      {
        return this.document;
      }
      set
      {
        this.document = value;
      }
    }

    public int RecordId { get; set; }

    public string FilePath { get; set; }

    /// <summary>
    /// Example: "42" yields 42, while "4x" or an empty value yields defaultValue.
    /// </summary>
    public int GetInt(string key, int defaultValue)
    {
      if (this.values != null)
      {
        string text = (string)this.values[key];
        if (!string.IsNullOrEmpty(text))
        {
          int result = defaultValue;
          if (int.TryParse(text, out result))
          {
            return result;
          }
        }
      }
      return defaultValue;
    }

    /// <summary>
    /// An empty string is treated like a missing key and gives defaultValue.
    /// </summary>
    public string ReadAttribute(string key, string defaultValue)
    {
      if (this.values != null)
      {
        string text = (string)this.values[key];
        if (!string.IsNullOrEmpty(text))
        {
          return text;
        }
      }
      return defaultValue;
    }

    /// <summary>
    /// The value is lower-cased, then checked against two string-table entries meaning true and one
    /// meaning false. Any other text yields defaultValue.
    /// </summary>
    public bool GetBool(string key, bool defaultValue)
    {
      if (this.values != null && this.values[key] != null)
      {
        string text = ((string)this.values[key]).ToLower();
        if (text == StringTable.ReadString(67) || text == StringTable.ReadString(76))
        {
          return true;
        }
        if (text == StringTable.ReadString(83))
        {
          return false;
        }
      }
      return defaultValue;
    }

    /// <summary>
    /// Parsing is handed to Utilities.Misc.ParseDate once the value is non-empty.
    /// </summary>
    public DateTime GetDateTime(string key, DateTime defaultValue)
    {
      if (this.values != null && this.values[key] != null)
      {
        string text = (string)this.values[key];
        if (!string.IsNullOrEmpty(text))
        {
          return nornedex.General.Utilities.Misc.ParseDate(text);
        }
      }
      return defaultValue;
    }

  }
}
