/*
 * Supplies a fixed set of RAM-to-UI value pairs as a RamUiValueCollection. ParseData builds
 * _values from the parallel RamValues and UiValues lists. A UI value prefixed with '@' is resolved
 * through LanguagePackage, and the language active at that moment is recorded. GetExtendDatas
 * requires a prior successful ParseData and parses again when a language-dependent extend sees
 * that the current language has changed. It returns a copy of the pairs, passed through every
 * FilterItem when doFilter is set.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 参数值扩展
    /// </summary>
    public class ParamValueExtend : DataExtendBase
    {
        /// <summary>
        /// 扩展的值
        /// </summary>
        private Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>
        /// 是否受语言化影响
        /// </summary>
        private bool _affectByLanguageType = false;

        /// <summary>
        /// 当前语言类型
        /// </summary>
        private LanguageType _currentLanguageType;

        /// <summary>
        /// ram值
        /// </summary>
        public List<string> RamValues { get; set; }

        /// <summary>
        /// ui值
        /// </summary>
        public List<string> UiValues { get; set; }

        /// <summary>
        /// 获取扩展数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="doFilter"></param>
        /// <param name="targetTable"></param>
        /// <param name="targetRow"></param>
        /// <returns></returns>
        public override CollectionDataBase GetExtendDatas(TemplateBase template, bool doFilter, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetExtendDatas Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetExtendDatas NotParseData!");
            }

            //受语言化影响和当前语言化已经修改
            if (_affectByLanguageType && InstanceBase<LinkHelper>.Instance.GetCurrentLanguageType() != _currentLanguageType)
            {
                // ParseDataRight must be cleared first or ParseData would return at once; LinkItem
                // is the item saved by the earlier parse.
                ParseDataRight = false;
                ParseData(LinkItem);
            }

            // An empty set yields null instead of an empty collection.
            if (!_values.Any())
            {
                return null;
            }

            // The collection wraps a copy of _values, so filters that remove entries leave this
            // extend's own values intact.
            RamUiValueCollection collection = new RamUiValueCollection(new Dictionary<string, string>(_values));

            // With doFilter false, the unfiltered copy is returned even when filters are
            // configured.
            if (!doFilter)
            {
                //不用过滤，直接返回
                return collection;
            }

            if (FilterItems == null || !FilterItems.Any())
            {
                //没有过滤条件，直接返回
                return collection;
            }

            //数据过滤
            foreach (var filter in FilterItems)
            {
                // Every filter works on the same collection and may remove entries, so later
                // filters only see what earlier ones kept.
                filter.FilterData(template, collection, null, null);
            }

            return collection;
        }

        /// <summary>
        /// 解析数据
        /// <exception cref="G2CPS.ErrorService.ErrorCodeException">异常时抛出</exception> 
        /// </summary>
        /// <param name="linkItem">规则条目</param>
        public override void ParseData(SourceLinkItem linkItem)
        {
            if (ParseDataRight)
            {
                return;
            }

            // The link item must name a parameter.
            if (linkItem == null || linkItem.ParamId == null)
            {
                ThrowParseDataError();
            }

            // Kept so that GetExtendDatas can parse again with the same item after a language
            // change.
            LinkItem = linkItem;

            // RamValues and UiValues are parallel lists of equal, non-zero length, where index i
            // pairs RamValues[i] with UiValues[i].
            if (RamValues == null || !RamValues.Any() || UiValues == null || RamValues.Count != UiValues.Count)
            {
                ThrowParseDataError();
            }

            // Clearing matters when parsing again, because _values still holds the pairs built
            // under the previous language.
            _values.Clear();

            //如果值受语言化影响，记录下语言化类型
            for (int i = 0; i < RamValues.Count; i++)
            {
                // For a repeated RAM value only the first pair is kept; for example, Ram [1,2,1]
                // with Ui [A,B,C] gives {1:A, 2:B}.
                if (!_values.ContainsKey(RamValues[i]))
                {
                    string value = UiValues[i];
                    //以@开头，说明受语言化影响
                    if (value.StartsWith("@"))
                    {
                        _affectByLanguageType = true;
                        // The '@' is dropped and the rest is looked up as a language key. If
                        // FindKey returns null the key text itself is used, so "@Key" becomes the
                        // translation or "Key".
                        value = value.Substring(1, value.Length - 1);
                        var uiValue = LanguagePackage.FindKey(value);
                        if (uiValue != null)
                        {
                            value = uiValue;
                        }
                    }

                    _values.Add(RamValues[i], value);
                }
            }


            // The language is recorded only when some UI value depended on it, and GetExtendDatas
            // compares against this recorded value.
            if (_affectByLanguageType)
            {
                //记录下当前语言化类型
                _currentLanguageType = InstanceBase<LinkHelper>.Instance.GetCurrentLanguageType();
            }

            // Set after every check, so a throw above leaves the extend unparsed.
            ParseDataRight = true;
        }

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "ParamValueExtend ParseData error!");
        }

        private void ThrowGetExtendDataError()
        {
            throw new ErrorCodeException(1179650, "ParamValueExtend GetExtendData error!");
        }
    }
}
