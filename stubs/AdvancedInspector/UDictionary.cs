// Stand-in for Advanced Inspector's UDictionary (a dictionary that Unity can serialize): the pairs
// live in two serialized lists, so Instantiate and JsonUtility copy them like any other field.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedInspector
{
    [Serializable]
    public class UDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        [SerializeField]
        private List<TKey> keys = new List<TKey>();

        [SerializeField]
        private List<TValue> values = new List<TValue>();

        private static readonly EqualityComparer<TKey> comparer = EqualityComparer<TKey>.Default;

        private int IndexOf(TKey _key)
        {
            if (_key == null) throw new ArgumentNullException("key");
            for (int i = 0; i < keys.Count; i++)
            {
                if (comparer.Equals(keys[i], _key)) return i;
            }
            return -1;
        }

        public TValue this[TKey key]
        {
            get
            {
                int i = IndexOf(key);
                if (i < 0) throw new KeyNotFoundException("The given key '" + key + "' was not present in the dictionary.");
                return values[i];
            }
            set
            {
                int i = IndexOf(key);
                if (i < 0)
                {
                    keys.Add(key);
                    values.Add(value);
                }
                else
                {
                    values[i] = value;
                }
            }
        }

        public ICollection<TKey> Keys { get { return keys.AsReadOnly(); } }
        public ICollection<TValue> Values { get { return values.AsReadOnly(); } }
        public int Count { get { return keys.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(TKey key, TValue value)
        {
            if (IndexOf(key) >= 0) throw new ArgumentException("An item with the same key has already been added. Key: " + key);
            keys.Add(key);
            values.Add(value);
        }

        public bool ContainsKey(TKey key) { return IndexOf(key) >= 0; }

        public bool Remove(TKey key)
        {
            int i = IndexOf(key);
            if (i < 0) return false;
            keys.RemoveAt(i);
            values.RemoveAt(i);
            return true;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            int i = IndexOf(key);
            value = i < 0 ? default(TValue) : values[i];
            return i >= 0;
        }

        public void Add(KeyValuePair<TKey, TValue> item) { Add(item.Key, item.Value); }

        public void Clear()
        {
            keys.Clear();
            values.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            int i = IndexOf(item.Key);
            return i >= 0 && EqualityComparer<TValue>.Default.Equals(values[i], item.Value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            for (int i = 0; i < keys.Count; i++) array[arrayIndex + i] = new KeyValuePair<TKey, TValue>(keys[i], values[i]);
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return Contains(item) && Remove(item.Key);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            for (int i = 0; i < keys.Count; i++) yield return new KeyValuePair<TKey, TValue>(keys[i], values[i]);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
