/*
 * A typed ConfigEntry collection that can be seeded from names. Each seeded entry gets Id -1,
 * meaning no index.
 */
using System.Collections.ObjectModel;

namespace Storage
{
  public class EntryList : Collection<ConfigEntry>
  {
    public EntryList(string[] names)
    {
      string[] array = names;
      for (int i = 0; i < array.Length; i++)
      {
        string name = array[i];
        base.Add(new ConfigEntry(-1, name));
      }
    }

    public EntryList()
    {
    }
  }
}
