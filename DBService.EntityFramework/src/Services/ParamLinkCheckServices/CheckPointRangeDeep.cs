/*
 * Checks whether the discrete points that a link references on an old parameter still exist, with
 * the same storage and UI values, among the ranges of a new parameter. The constructor loads the
 * old parameter and calls InitialDatas, which picks the referenced storage values from the link
 * type and the linkType code. GetOldKeyValues then pairs each value with the UI value of the old
 * parameter's matching point. Check later looks up each pair in the new parameter's ranges. If no
 * pairs were collected, the check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ParamLinkCheckServices
{
    public class CheckPointRangeDeep : IParamPropertyCheck
    {
        private readonly DBDataService _dbDataService=DBDataService.GetDataService();
        private readonly DBParam _newDbParam;
        private readonly DBParam _oldDbParam;
        private readonly string _paramValue;

        /// <summary>
        /// Holds (storage value, UI value) pairs taken from the old parameter's points. It starts
        /// empty and stays empty for any type and linkType combination that InitialDatas does not
        /// handle.
        /// </summary>
        private List<Tuple<string, string>> _needCheckTuples;

        /// <summary>
        /// _oldDbParam and _paramValue are assigned before InitialDatas runs, because InitialDatas
        /// reads both of them.
        /// </summary>
        public  CheckPointRangeDeep(DBParam newParam, int oldDbParamId, string value,Type type ,int linkType)
        {
            _newDbParam = newParam;
            _oldDbParam = _dbDataService.FindDbParam(oldDbParamId);
            _paramValue = value;
            _needCheckTuples=new List<Tuple<string, string>>();
            InitialDatas( type , linkType);
        }

        private void InitialDatas(Type type, int linkType)
        {
            // For DbLinkInitiativeCondition, linkType 1 treats the value as one storage value, and
            // 0 parses it as a range list. For DbLinkPassivityResult, 3 is a single value and 2 is
            // a range list. Any other combination, including DbLinkInitiativeCondition with 2,
            // collects nothing.
            if (type == typeof (DbLinkInitiativeCondition))
            {
                if (linkType == 1)
                {
                    var varList=new List<string>(){_paramValue};
                    _needCheckTuples = GetOldKeyValues( _oldDbParam, varList);
                    return;
                }
                else if (linkType == 0)
                {
                    //public
                    var paramRangeDetails = GetPointDetails(_paramValue);
                    // Only the storage values of the parsed Point entries are passed on. Any other
                    // range kinds in the value are dropped by GetPointDetails.
                    _needCheckTuples = GetOldKeyValues(_oldDbParam,paramRangeDetails.Select(x => x.StoragePointValue).ToList());
                    return;
                }
                else if (linkType == 2)
                {
                    //private
                }
            }
            else if (type == typeof (DbLinkPassivityResult))
            {
                if (linkType == 3)
                {
                    var varList = new List<string>() { _paramValue };
                    _needCheckTuples = GetOldKeyValues(_oldDbParam, varList);
                    return;
                }
                else if (linkType == 2)
                {
                    //publc
                    var paramRangeDetails = GetPointDetails(_paramValue);
                    _needCheckTuples = GetOldKeyValues(_oldDbParam, paramRangeDetails.Select(x => x.StoragePointValue).ToList());
                    return;
                }
            }
        }


        public CheckPropertyResult Check()
        {
            if (!_needCheckTuples.Any()) return CheckPropertyResult.Succeed;
            // Passing English selects RangeIxsanix in GetParamRanges. This matches the language
            // used for the old parameter in GetOldKeyValues.
            var paramRanges = GetParamRanges(EnumsDefine. LanguageType.English, _newDbParam);
            foreach (var onePoint in _needCheckTuples)
            {
                var isSurvive = IsValueAtPointRanges(paramRanges, onePoint);
                // The first pair missing from the new parameter ends the loop, so a single lost
                // point fails the whole check.
                if (!isSurvive) return CheckPropertyResult.PointNotMatch;
            }
            return CheckPropertyResult.Succeed;
        }

        #region Method
        

        /// <summary>
        ///     将参数的储存值转换为UI值
        /// </summary>
        private List<Tuple<string, string>> GetOldKeyValues(DBParam oldParam, List<string> linkPointStorageList)
        {
            // Only Point entries can supply a storage-to-UI mapping. Any other range kinds are
            // ignored.
            var allpointsOfParam = GetParamRanges(EnumsDefine.LanguageType.English, oldParam)
                .Where(x => x.Type == ParamRangeDetail.RangeType.Point)
                .ToList();
            var list=new List<Tuple<string, string>>();
            foreach (var linkPointStorage in linkPointStorageList)
            {
                var detail = allpointsOfParam.FirstOrDefault(x => x.StoragePointValue == linkPointStorage);
                // Storage values with no matching point on the old parameter produce no pair, so
                // they are never checked against the new parameter.
                if (detail == null) continue;
                var keyValuePair=new Tuple<string, string>(detail.StoragePointValue,detail.UiPointValue);
                list.Add(keyValuePair);
            }

            return list;
        }

        private bool IsValueAtPointRanges(List<ParamRangeDetail> newParamRangeDetails, Tuple<string,string> onePoint)
        {
            var pointList = newParamRangeDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Point)
                .ToList();
            // A match needs both the storage value and the UI value to be equal. A point whose UI
            // text changed counts as missing.
            var point = pointList.FirstOrDefault(x => x.StoragePointValue == onePoint.Item1 && x.UiPointValue==onePoint.Item2);
            if (point == null) return false;
            return true;
        }



        #endregion

        

        private List<ParamRangeDetail> GetPointDetails(string rangeValue)
        {
            string[] ranges;
            // The value must not be null, because Contains is called on it directly. For example,
            // "a;b" gives two entries, and a value with no ';' is used as a single entry.
            if (rangeValue.Contains(";"))
            {
                ranges = rangeValue.Split(';');
            }
            else
            {
                ranges = new[] {rangeValue};
            }
            var allDetails = new List<ParamRangeDetail>();
            foreach (var range in ranges)
            {
                var detail = new ParamRangeDetail();
                var isParsed = detail.Range2ParamRangeDetail(range);
                // Entries that Range2ParamRangeDetail cannot parse are skipped rather than added.
                if (!isParsed) continue;
                allDetails.Add(detail);
            }
            return allDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Point).ToList();
        }


        private List<ParamRangeDetail> ConvertRange(List<DbDefaultRangeValue> defaultRangeValues)
        {
            var list = new List<ParamRangeDetail>();
            foreach (var one in defaultRangeValues)
            {
                var range=new ParamRangeDetail();
                // The parse result is not checked, so each stored range value yields one detail.
                // Callers filter the details by Type afterwards.
                range.Range2ParamRangeDetail(one.RangeValue);
                list.Add(range);
            }
            return list;
        }
        //获得参数的所有的范围
        private List<ParamRangeDetail> GetParamRanges(EnumsDefine.LanguageType languageType, DBParam dbParam)
        {
            var allList = new List<ParamRangeDetail>();
            List<ParamRangeDetail> list;
            // Chinese reads RangeCns, and every other language value reads RangeIxsanix.
            if (languageType == EnumsDefine.LanguageType.Chinese)
            {
                list = ConvertRange(dbParam.RangeCns.ToList());
                allList.AddRange(list);
            }
            else
            {
                list = ConvertRange(dbParam.RangeIxsanix.ToList());
                allList.AddRange(list);
            }
            return allList;
        }
    }
}
