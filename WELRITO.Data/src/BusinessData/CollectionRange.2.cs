/*
 * Holds a mapping from stored (ram) values, used as keys, to display (UI) values. Lookups go
 * forward by key, or backward by scanning the values. Entries come in one at a time through Add,
 * or all at once through SetRange, which replaces the whole map. Values exposes the live map
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sharp.Common;

namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 数据集合范围.
    /// </summary>
    [Serializable]
    public class CollectionRange : ICloneable
    {
        #region private data
        private SafeDictionary<string, string> _values = new SafeDictionary<string, string>();
        #endregion

        #region public data

        /// <summary>
        /// Returns a new list copied from the UI values, so changing the list leaves the range
        /// untouched.
        /// </summary>
        public List<string> GetUIDatas()
        {
            var ds = new List<string>(_values.Values);
            return ds;
        }
        /// <summary>
        /// 真实数据，界面显示数据.
        /// </summary>
        public IDictionary<string, string> Values
        {
            // Hands out the live map, so callers can add null UI values or overwrite keys without
            // going through Add.
            get
            {
                if (_values == null)
                {
                    _values = new SafeDictionary<string, string>();
                }
                return _values;
            }
        }

        /// <summary>
        /// 获得UIValue.
        /// </summary>
        /// <param name="ramValue"></param>
        /// <returns>不存在返回string.Empty.</returns>
        public string GetUiValue(string ramValue)
        {
            if (ramValue != null && _values.ContainsKey(ramValue))
            {
                return _values[ramValue];
            }
            return string.Empty;
        }

        /// <summary>
        /// 根据界面值，按照匹配关系获得此界面对应的实际值.
        /// </summary>
        /// <param name="uiValue"></param>
        /// <returns></returns>
        public string GetRamData(string uiValue)
        {
            if (uiValue == null)
            {
                return null;
            }
            // Linear scan in enumeration order, so when two keys share a UI value, the first one
            // met wins. When nothing matches, the default pair comes back and its Key is null.
            var f = _values.FirstOrDefault(p => p.Value == uiValue);
            return f.Key;
        }

        public bool ContainsRamValue(string ramValue)
        {
            if ((ramValue != null) && (_values.ContainsKey(ramValue)))
            {
                return true;
            }
            return false;
        }

        public bool ContainsUiValue(string uiValue)
        {
            if (uiValue != null && _values.ContainsValue(uiValue))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 增加一个新键值对.
        /// </summary>
        /// <param name="ramValue"></param>
        /// <param name="uiValue"></param>
        public void Add(string ramValue, string uiValue)
        {
            if (ramValue == null)
            {
                return;
            }
            // An existing key is kept rather than overwritten: Add("1","A") then Add("1","B")
            // still maps "1" to "A".
            if (!_values.ContainsKey(ramValue))
            {
                _values.Add(ramValue, uiValue);
            }
        }

        /// <summary>
        /// 设置集范围合.
        /// </summary>
        /// <param name="values"></param>
        public void SetRange(IDictionary<string, string> values)
        {
            try
            {
                // If copying throws, the assignment never happens and the previous map stays in
                // place after the error is logged.
                _values = new SafeDictionary<string, string>(values);
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("CollectionRange SetRange error : {0}",ex.Message+ex.StackTrace));
            }
        }

        public void Clear()
        {
            _values.Clear();
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The clone gets its own map, so adding to or clearing either object does not affect
            // the other.
            var clone = new CollectionRange();
            foreach (var pair in _values)
            {
                clone._values.Add(pair.Key, pair.Value == null ? null : (string)pair.Value.Clone());
            }
            return clone;
        }
        #endregion
    }
}
