/*
 * Orders integer keys by their rank in a supplied dictionary rather than by their own values. Both
 * CompareKeys overloads and the explicit IComparer<int> compute the same rank difference.
 */
namespace Storage
{
    using System.Collections.Generic;

    public class LookupComparer : IComparer<int>
    {
        public LookupComparer(List<int> keys, Dictionary<int, int> ranks)
        { 
            this.keys = keys; this.ranks = ranks;
        }
        /// <summary>
        /// Ranks 5 and 2 give 3, so left sorts after right; a key absent from ranks throws
        /// KeyNotFoundException.
        /// </summary>
        public int CompareKeys(int left, int right)
           => ranks[left] - ranks[right];
        public int CompareKeys(object left, object right)
        {
            // Unboxes both arguments, so anything but boxed ints throws.
            return CompareKeys((int)left, (int)right);
        }
        int IComparer<int>.Compare(int left, int right)
           => ranks[left] - ranks[right];



        private List<int> keys; private Dictionary<int, int> ranks;
    }

}
