namespace com.dallato.app
{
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
