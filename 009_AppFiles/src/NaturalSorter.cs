using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;

namespace App.Files
{
    public class NaturalSorter
    {
        public static List<string> SortNaturally(List<string> names)
        {
            // OrderBy is stable, so names with equal keys keep their input order.
            return names.OrderBy(name => Regex.Split(name.Replace(StringTable.GetString(92), ""), StringTable.GetString(2707)).Select(chunk =>
            {
                try
                {
                    // A piece that parses as an integer is boxed as a BigInteger so it compares by
                    // value, e.g. 9 before 10. Any other piece stays text.
                    return (object)System.Numerics.BigInteger.Parse(chunk);
                }
                catch
                {
                    return chunk;
                }
            }), new SequenceComparer<object>()).ToList();
        }
    }
}
