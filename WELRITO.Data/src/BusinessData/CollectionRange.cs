/*
 * Keeps a two-way lookup between stored RAM values and the strings shown in the UI, in one
 * dictionary keyed by the RAM value. Forward lookups use the key and reverse lookups scan the
 * values. Add, SetRange and Clear change the dictionary that every other member reads. Clone
 * builds a separate instance with its own dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using Sharp.Common;


namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 值域集合
    /// </summary>
    [Serializable]
    public class CollectionRange : ICloneable
    {
        #region 公开属性

        public List<string> GetUIDatas()
        {
            // Returns a new list of the UI strings, so changes to the list leave the range
            // untouched.
            return new List<string>(_values.Values);
        }
        
        /// <summary>
        /// 获取集合字典
        /// </summary>   
        public IDictionary<string, string> Values
        {
            get
            {
                if (this._values == null)
                {
                    this._values = new SafeDictionary<string, string>();
                }
                return this._values;
            }
        }
        #endregion

        #region 公开方法


        /// <summary>
        /// Returns an empty string, not null, for a null or unknown RAM value.
        /// </summary>
        public string GetUiValue(string ramValue)
        {
            if (ramValue != null && _values.ContainsKey(ramValue))
            {
                return _values[ramValue];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A reverse lookup: the first pair whose UI string matches wins. If none matches,
        /// FirstOrDefault yields a default pair whose key is null, so null and unknown inputs both
        /// return null.
        /// </summary>
        public string GetRamData(string uiValue)
        {
            if (uiValue == null)
            {
                return null;
            }

            else
            {
                return _values.FirstOrDefault(p => p.Value == uiValue).Key;
            }
        }

        public bool ContainsRamValue(string ramValue)
        {
            if (ramValue != null && _values.ContainsKey(ramValue))
                return true;
            return false;
        }

        public bool ContainsUiValue(string uiValue)
        {
            if (uiValue != null && _values.ContainsValue(uiValue))
                return true;
            return false;
        }

        /// <summary>
        /// Null keys are dropped and an existing key keeps its first UI string, so adding
        /// ("1","On") and then ("1","Off") leaves "On".
        /// </summary>
        public void Add(string ramValue, string uiValue)
        {
            if (ramValue == null)
            {
                return;
            }

            if (!_values.ContainsKey(ramValue))
            {
                _values.Add(ramValue, uiValue);
            }
        }

        /// <summary>
        /// 设置值域
        /// </summary>
        /// <param name="values">值域</param>
        public void SetRange(IDictionary<string, string> values)
        {
            // If copying the given dictionary throws, the error is logged and the previous
            // contents stay.
            try
            {
                _values = new SafeDictionary<string, string>(values);
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("CollectionRange SetRange error : {0}", (ex.Message + ex.StackTrace)));
            }


        }

        /// <summary>
        /// 清除集合值
        /// </summary>
        public void Clear()
        {
            _values.Clear();
        }
        #endregion

        #region Private Members

        SafeDictionary<String, String> _values = new SafeDictionary<string, string>();

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            CollectionRange copy = new CollectionRange();
            foreach (KeyValuePair<String, String> kvp in this._values)
            {
                // String.Clone returns the same instance, so the strings are shared while the
                // dictionary is separate; a later Add or Clear on one side leaves the other alone.
                copy._values.Add(kvp.Key, kvp.Value == null ? null : (String)kvp.Value.Clone());
            }
            return copy;
        }

        #endregion
    }
}
