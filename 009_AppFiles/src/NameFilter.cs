/*
 * Orders sequences lexicographically: elements are compared in pairs with an element comparer, the
 * first unequal pair decides the result, and a sequence that ends first sorts first. Also declares
 * an attribute whose constructor takes a string and ignores it.
 */
using System;
using System.Collections.Generic;

namespace App.Files
{
    public class SequenceComparer<T> : IComparer<IEnumerable<T>>
    {
        private IComparer<T> comparer;

        public SequenceComparer()
        {
            comparer = Comparer<T>.Default;
        }

        public SequenceComparer(IComparer<T> childComparer)
        {
            comparer = childComparer;
        }

        public int Compare(IEnumerable<T> x, IEnumerable<T> y)
        {
            using (var enum1 = x.GetEnumerator())
            using (var enum2 = y.GetEnumerator())
            {
                bool enum1Next, enum2Next;
                while (true)
                {
                    enum1Next = enum1.MoveNext();
                    enum2Next = enum2.MoveNext();
                    // Both ending together means equal; otherwise the shorter sorts first, e.g.
                    // [1,2] against [1,2,3] gives -1.
                    if (!enum1Next && !enum2Next)
                        return 0;
                    else if (!enum1Next)
                        return -1;
                    else if (!enum2Next)
                        return 1;

                    // Equal elements fall through and the loop moves on to the next pair.
                    var childCompareResult = comparer.Compare(enum1.Current, enum2.Current);
                    if (childCompareResult != 0)
                        return childCompareResult;
                }
            }
        }
    }

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
