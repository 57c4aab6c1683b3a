using System;
using System.Collections.Generic;

namespace com.synonix.shared
{
    /// <summary>
    /// Values kept ordered by x, with lookups of the nearest value at or below (floor) and at or
    /// above (ceiling) a time. Both give null where there is none.
    /// </summary>
    public class SortedListWithFloorAndCeiling<T> where T : Value
    {
        private readonly List<T> items = new List<T>();

        public void Add(T item)
        {
            int index = items.FindLastIndex(v => v.x <= item.x);
            items.Insert(index + 1, item);
        }

        public T FloorValueFor(long time)
        {
            return items.FindLast(v => v.x <= time);
        }

        public T CeilingValueFor(long time)
        {
            return items.Find(v => v.x >= time);
        }
    }
}
