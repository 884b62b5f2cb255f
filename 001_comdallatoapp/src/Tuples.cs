using System;

namespace com.dallato.app
{
    /// <summary>
    /// Six values sent to a page in order, as Item1..Item6.
    /// </summary>
    public class PageTuple<T1, T2, T3, T4, T5, T6> : Tuple<T1, T2, T3, T4, T5, T6>
    {
        public PageTuple(T1 item1, T2 item2, T3 item3, T4 item4, T5 item5, T6 item6) : base(item1, item2, item3, item4, item5, item6)
        {
        }
    }

    /// <summary>
    /// A cache entry: its key and its item.
    /// </summary>
    public class CacheEntry<TKey, TItem>
    {
        public CacheEntry(TKey key, TItem item)
        {
            Key = key;
            Item = item;
        }

        public TKey Key { get; }

        public TItem Item { get; }
    }
}
