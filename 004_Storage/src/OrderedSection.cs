/*
 * Pairs an OrderedDictionary with a Guid key. The constructor and setter store the given
 * dictionary reference itself, so changes made through either side are shared.
 */
using System;
using System.Collections.Specialized;

namespace Storage
{
  public class OrderedSection
  {
    private OrderedDictionary entries;
    private Guid key;

    public OrderedSection(OrderedDictionary entries, Guid key)
    {
      this.entries = entries;
      this.key = key;
    }

    public OrderedDictionary Entries
    {
      get
      {
        return this.entries;
      }
      set
      {
        this.entries = value;
      }
    }

    public Guid Key
    {
      get
      {
        return this.key;
      }
      set
      {
        this.key = value;
      }
    }
  }
}
