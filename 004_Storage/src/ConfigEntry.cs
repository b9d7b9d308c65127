/*
 * Represents an entry keyed by an integer Id with a display name. It also holds static lookups
 * over untyped lists that may mix ConfigEntry and ChildEntry items. Every lookup walks the list
 * once. It returns the position through list.IndexOf, or -1 when nothing matches. GetIndexByName
 * builds on the case-insensitive name search. FindIndex and FindIndexIgnoreCase are thin wrappers
 * that differ only in whether names are considered.
 */
using System;
using System.Globalization;
using System.Collections;

namespace Storage
{
  public class ConfigEntry : IComparable, IRecord
  {
    private int index;
    private string name;

    public ConfigEntry(int index, string name)
    {
      this.index = index;
      this.name = name;
    }

    public int Id
    {
      get
      {
        return this.index;
      }
    }

    public string Name
    {
      get
      {
        return this.name;
      }
    }

    public override string ToString()
    {
      return this.name;
    }

    /// <summary>
    /// Orders by name; a null sorts first, and any object that is not a ConfigEntry compares as
    /// equal.
    /// </summary>
    int IComparable.CompareTo(object other)
    {
      if (other == null)
      {
        return 1;
      }
      ConfigEntry entry = other as ConfigEntry;
      if (entry != null)
      {
        return string.Compare(this.Name, entry.Name);
      }
      return 0;
    }

    /// <summary>
    /// Compares only the textual form of each entry's Id with value, because matchName is false
    /// here.
    /// </summary>
    public static int FindIndex(IList list, string value)
    {
      return Storage.ConfigEntry.FindIndexMatching(list, value, false);
    }

    /// <summary>
    /// Matches either an Id exactly or a name case-insensitively.
    /// </summary>
    public static int FindIndexIgnoreCase(IList list, string value)
    {
      return Storage.ConfigEntry.FindIndexMatching(list, value, true);
    }

    /// <summary>
    /// An Id match returns at once, while a name match is only remembered and must be the first one
    /// found. A later Id match therefore wins over an earlier name match. Example: for [A(Id 5,
    /// name "7"), B(Id 7, name "x")] with value "7" and matchName true, A's name sets result to 0,
    /// then B's Id "7" returns 1.
    /// </summary>
    public static int FindIndexMatching(IList list, string value, bool matchName)
    {
      int result = -1;
      // Lower-cases value once up front, for comparison with each lower-cased name. Null or empty
      // input is kept unchanged.
      string lowerValue = (!string.IsNullOrEmpty(value)) ? value.ToLower() : value;
      foreach (object item in list)
      {
        if (item is Storage.ConfigEntry)
        {
          int entryIndex = ((Storage.ConfigEntry)item).Id;
          // The Id is compared through its default decimal string with no case folding, so value
          // "007" does not match Id 7.
          if (entryIndex.ToString() == value)
          {
            return list.IndexOf(item);
          }
          // The result == -1 guard keeps the first name match and ignores later duplicates.
          if (matchName && ((Storage.ConfigEntry)item).Name.ToLower() == lowerValue && result == -1)
          {
            result = list.IndexOf(item);
          }
        }
        else if (item is Storage.ChildEntry)
        {
          Guid id = ((Storage.ChildEntry)item).Id;
          // A ChildEntry Guid is formatted with a format string from the string table before the
          // exact comparison.
          if (id.ToString(StringTable.ReadString(64)) == value)
          {
            return list.IndexOf(item);
          }
          if (matchName && ((Storage.ChildEntry)item).Name.ToLower() == lowerValue && result == -1)
          {
            result = list.IndexOf(item);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Both sides are lower-cased with the current culture, so name must not be null. The first
    /// entry of either type whose name matches is returned.
    /// </summary>
    public static int IndexOfNameIgnoreCase(IList list, string name)
    {
      string lowerName = name.ToLower();
      foreach (object item in list)
      {
        if (item is Storage.ConfigEntry)
        {
          if (((Storage.ConfigEntry)item).Name.ToLower() == lowerName)
          {
            return list.IndexOf(item);
          }
        }
        else if (item is Storage.ChildEntry && ((Storage.ChildEntry)item).Name.ToLower() == lowerName)
        {
          return list.IndexOf(item);
        }
      }
      return -1;
    }

    /// <summary>
    /// Compares with the invariant culture, ignoring case and diacritics, so "Café" matches "cafe".
    /// Unlike IndexOfNameIgnoreCase, this does not lower-case name first.
    /// </summary>
    public static int IndexOfNameInvariant(IList list, string name)
    {
      CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;
      foreach (object item in list)
      {
        if (item is Storage.ConfigEntry)
        {
          if (compareInfo.Compare(((Storage.ConfigEntry)item).Name, name, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0)
          {
            return list.IndexOf(item);
          }
        }
        else if (item is Storage.ChildEntry && compareInfo.Compare(((Storage.ChildEntry)item).Name, name, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0)
        {
          return list.IndexOf(item);
        }
      }
      return -1;
    }

    /// <summary>
    /// ChildEntry items are never matched here, even when they appear in the same list.
    /// </summary>
    public static int FindIndexById(IList list, int id)
    {
      foreach (object item in list)
      {
        if (item is Storage.ConfigEntry)
        {
          if (((Storage.ConfigEntry)item).Id == id)
          {
            return list.IndexOf(item);
          }
        }
      }
      return -1;
    }

    /// <summary>
    /// Returns the entry's own Id rather than its list position; -1 when the name is missing or
    /// the match is a ChildEntry.
    /// </summary>
    public static int GetIndexByName(IList list, string name)
    {
      int num = Storage.ConfigEntry.IndexOfNameIgnoreCase(list, name);
      if (num != -1 && list[num] is Storage.ConfigEntry)
      {
        return ((Storage.ConfigEntry)list[num]).Id;
      }
      return -1;
    }

    public static void ValidateCollection(EntryList list)
    {
    }

    public object GetValue()
    {
      return this.Id;
    }

    public string GetName()
    {
      return this.Name;
    }

  }
}
