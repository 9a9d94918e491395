/*
 * Merge-style walk over two sorted sequences with a caller-given comparison, plus Guid generation.
 * The walk pulls one item at a time from each enumerator and advances only the side or sides that
 * the comparison result selects.
 */
using Mivivik.Delegates;
using System;
using System.Collections.Generic;

namespace Mivivik.Helpers
{
    public static class DataHelper
    {
        /// <summary>
        /// Walks two sequences sorted by the same order side by side. Items that compare equal are
        /// handed to both, the others to onlyFirst or onlySecond. A null action is skipped.
        /// </summary>
        public static void OrderedIteration<T1, T2>(
            IEnumerable<T1> first,
            IEnumerable<T2> second,
            ComparisonHandler<T1, T2> comparison,
            Action<T1, T2> both,
            Action<T1> onlyFirst,
            Action<T2> onlySecond)
        {
            using (var f = first.GetEnumerator())
            using (var s = second.GetEnumerator())
            {
                var hasFirst = f.MoveNext();
                var hasSecond = s.MoveNext();
                while (hasFirst || hasSecond)
                {
                    // A side that has run out counts as larger, so the rest of the other side goes
                    // to its only-action. For example, with first 1,3,4, second 3,5 and a-b as
                    // comparison: onlyFirst(1), both(3,3), onlyFirst(4), then onlySecond(5).
                    var result = !hasFirst ? 1 : !hasSecond ? -1 : comparison(f.Current, s.Current);
                    if (result == 0)
                    {
                        if (both != null)
                            both(f.Current, s.Current);
                        // On a match both sides advance. If one side has duplicates, the extra
                        // items are compared against the next item of the other side.
                        hasFirst = f.MoveNext();
                        hasSecond = s.MoveNext();
                    }
                    else if (result < 0)
                    {
                        if (onlyFirst != null)
                            onlyFirst(f.Current);
                        hasFirst = f.MoveNext();
                    }
                    else
                    {
                        if (onlySecond != null)
                            onlySecond(s.Current);
                        hasSecond = s.MoveNext();
                    }
                }
            }
        }

        public static Guid GenerateId()
        {
            return Guid.NewGuid();
        }
    }
}
