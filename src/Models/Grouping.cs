/*
 * Pairs a key with a list of items, copying them in through the inner Items list so no change
 * notifications fire while it is built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalneTix.Models
{
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { private set; get; }

        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
