/*
 * Wraps a private Dictionary and serializes access to it through one lock object, so several
 * threads can add, read and remove entries. Each locked member holds the lock only while the
 * single inner dictionary call runs.
 */
using System;
using System.Collections.Generic;

namespace Sharp.Common
{
    /// <summary>
    /// Writes, TryGetValue, Keys, Values, CopyTo, the indexer read, ContainsKey and Count take the
    /// lock. ContainsValue, Contains and enumeration do not.
    /// </summary>
    public class SafeDictionary<TKey, TValue> : System.Collections.Generic.IDictionary<TKey, TValue>
    {
        #region [ Members ]

        /// <summary>
        /// Created once in a constructor and never replaced; any access meant to be synchronized
        /// must go through _locker.
        /// </summary>
        private System.Collections.Generic.Dictionary<TKey, TValue> _valueDic;
        private object _locker = new object();

        #endregion

        #region [ Constructor ]

        /// <summary>
        /// 构造函数
        /// </summary>
        public SafeDictionary()
        {
            _valueDic = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dictionary">已存在的字典</param>
        public SafeDictionary(IDictionary<TKey, TValue> dictionary)
        {
            // Entries are copied, so later changes to the source dictionary do not show up here.
            // The default key comparer is used, and a null argument throws.
            _valueDic = new Dictionary<TKey, TValue>(dictionary);
        }

        #endregion

        #region [ IDictionary<TKey, TValue> ]
        public ICollection<TKey> Keys
        {
            // Returns the inner dictionary's live key view. The lock guards only fetching it, so
            // reading or enumerating the result later runs unlocked while other threads may change
            // the dictionary; the same holds for Values.
            get { lock (_locker) { return _valueDic.Keys; } }
        }

        public ICollection<TValue> Values
        {
            get { lock (_locker) { return _valueDic.Values; } }
        }

        public TValue this[TKey key]
        {
            get
            {
                // A missing key throws KeyNotFoundException, so use TryGetValue to test and read
                // in one locked step. The setter adds a new key or overwrites an existing one,
                // unlike Add, which throws on a duplicate key.
                lock (_locker) { return _valueDic[key]; }
            }
            set
            {
                lock (_locker) { _valueDic[key] = value; }
            }
        }

        public void Add(TKey key, TValue value)
        {
            lock (_locker) { _valueDic.Add(key, value); }
        }

        public bool ContainsKey(TKey key)
        {
            lock (_locker) { return _valueDic.ContainsKey(key); }
        }

        public bool ContainsValue(TValue value)
        {
            return _valueDic.ContainsValue(value);
        }

        public bool Remove(TKey key)
        {
            lock (_locker) { return _valueDic.Remove(key); }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (_locker) { return _valueDic.TryGetValue(key, out value); }
        }

        #endregion

        #region [ ICollection<KeyValuePair<TKey, TValue>> ]

        public void Clear()
        {
            lock (_locker) { _valueDic.Clear(); }
        }

        public int Count
        {
            get { lock (_locker) { return _valueDic.Count; } }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the entry only when both key and value match, with the value compared by its
            // default equality comparer.
            lock (_locker) { return (_valueDic as ICollection<KeyValuePair<TKey, TValue>>).Remove(item); }
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // Throws if the array is null or lacks room for Count entries starting at arrayIndex.
            lock (_locker) { (_valueDic as ICollection<KeyValuePair<TKey, TValue>>).CopyTo(array, arrayIndex); }
        }

        #endregion

        #region [ IEnumerable<KeyValuePair<TKey, TValue>> ]

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The enumerator reads the inner dictionary directly and throws
            // InvalidOperationException on its next step if another call has changed the
            // dictionary meanwhile.
            return (_valueDic as ICollection<KeyValuePair<TKey, TValue>>).GetEnumerator();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return (_valueDic as ICollection<KeyValuePair<TKey, TValue>>).Contains(item);
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            lock (_locker) { (_valueDic as ICollection<KeyValuePair<TKey, TValue>>).Add(item); }
        }

        #endregion

        #region [ IEnumerable ]

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _valueDic.GetEnumerator();
        }

        #endregion
    }
}
