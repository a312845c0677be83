/*
 * Works like Grouping but with two keys and a settable CheckedIsVisible flag; items are copied
 * through Items without notifications, and setting the flag raises no property change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalneTix.Models
{
    public class Grouping1<K, K1, T> : ObservableCollection<T>
    {
        public K Key { private set; get; }

        public K1 Key1 { private set; get; }

        public bool CheckedIsVisible { get; set; }

        public Grouping1(K key, K1 key1, IEnumerable<T> items)
        {
            Key = key;
            Key1 = key1;
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
