/*
 * Pairs a Guid identity with a display name and exposes both through the IRecord accessors.
 * ToString yields the name, so list controls show names. GetValue returns the Guid.
 */
using System;
using System.Collections;

namespace Storage
{
  public class ChildEntry : IRecord
  {
    private Guid id;
    private string name;

    public ChildEntry(Guid id, string name)
    {
      this.id = id;
      this.name = name;
    }

    public Guid Id
    {
      get
      {
        return this.id;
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
    /// Returns the position of the first ChildEntry whose Id equals the given Guid, or -1. Items of
    /// other types are skipped without error.
    /// </summary>
    public static int IndexOfId(IList list, Guid id)
    {
      foreach (object item in list)
      {
        if (item is Storage.ChildEntry && ((Storage.ChildEntry)item).Id == id)
        {
          return list.IndexOf(item);
        }
      }
      return -1;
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
