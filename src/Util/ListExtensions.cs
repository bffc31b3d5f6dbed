/*
 * Extension helpers for sequences, dictionaries and read-only lists: duplicate detection through a
 * hash set, bulk dictionary writes, predicate index searches and a binary search. Each works in
 * one pass over its input, and none changes the source collection except the AddRange methods,
 * which write into the destination dictionary.
 */
using System;
using System.Collections.Generic;

namespace Dax.Analyzer.Util
{
    public static class ListExtensions
    {
        public static T FindFirstDuplicate<T>(this IEnumerable<T> source)
        {
            HashSet<T> set = new HashSet<T>();
            foreach (T el in source)
            {
                // HashSet.Add returns false for an element already seen, so the second occurrence
                // is returned; if every element is distinct, default(T) comes back.
                if (!set.Add(el))
                {
                    return el;
                }
            }
            return default(T);
        }

        public static T FindFirstDuplicateBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            HashSet<TKey> set = new HashSet<TKey>();
            foreach (T el in source)
            {
                // Only keys are compared, so the element returned is the first whose key repeats
                // an earlier one.
                if (!set.Add(keySelector(el)))
                {
                    return el;
                }
            }
            return default(T);
        }

        public static T AddRange<T, TKey, TValue>(this T destination, IEnumerable<KeyValuePair<TKey, TValue>> source) where T : IDictionary<TKey, TValue>
        {
            foreach (KeyValuePair<TKey, TValue> pair in source)
            {
                // The indexer overwrites instead of throwing, so existing keys and repeated source
                // keys end up with the last value given.
                destination[pair.Key] = pair.Value;
            }

            // Returns the same dictionary so calls can be chained.
            return destination;
        }

        public static void AddRange<T, U>(this IDictionary<T, U> destination, IEnumerable<T> keys, U value)
        {
            foreach (T key in keys)
            {
                destination[key] = value;
            }
        }

        public static int FirstIndexOf<T>(this IReadOnlyList<T> list, Func<T, bool> predicate)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (predicate(list[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        public static int LastIndexOf<T>(this IReadOnlyList<T> list, Func<T, bool> predicate)
        {
            // An empty list gives a start of -1, so the loop is skipped and -1 is returned.
            return LastIndexOf(list, predicate, list.Count - 1);
        }

        public static int LastIndexOf<T>(this IReadOnlyList<T> list, Func<T, bool> predicate, int searchFrom)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            // Scans backwards from searchFrom inclusive, so the highest matching index at or below
            // it wins.
            for (int i = searchFrom; i >= 0; i--)
            {
                if (predicate(list[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        public static int BinarySearch<T>(this IReadOnlyList<T> list, T value, IComparer<T> comparer = null)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            comparer = comparer ?? Comparer<T>.Default;
            int lower = 0;
            int upper = list.Count - 1;

            // The list must already be sorted by the same comparer, or the result has no meaning.
            while (lower <= upper)
            {
                // Written as an offset from lower so that the sum of lower and upper cannot
                // overflow int.
                int middle = lower + (upper - lower) / 2;
                int comparisonResult = comparer.Compare(value, list[middle]);
                if (comparisonResult == 0)
                {
                    return middle;
                }
                else if (comparisonResult < 0)
                {
                    upper = middle - 1;
                }
                else
                {
                    lower = middle + 1;
                }
            }

            // A miss returns the complement of the insertion point: searching 4 in [1, 3, 5] ends
            // with lower at 2, giving -3.
            return ~lower;
        }
    }
}
