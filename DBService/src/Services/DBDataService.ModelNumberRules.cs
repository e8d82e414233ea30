/*
 * Reads model-number rule data from the database and from an XML file and assembles it into link
 * objects for callers of DBDataService. The two GetModelNumberLinkDatas overloads query several
 * link tables for one parameter or one affected UI id, group the rows by a group id, and merge
 * each group into one shared list. The DbModelNumberLinkData and UiModelNumberLinkData helpers
 * return an entry plus an isNewItem flag, and that flag decides whether the entry is appended. The
 * rule-type info from XML is cached lazily in a backing field. Several methods catch exceptions
 * and return a fallback value (the input list, null or an empty list) instead of throwing.
 */
namespace DBService.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using DBService.Common;
    using DBService.DBData;
    using DotNet.Log4Net.LogBuilder;
    using XMLStudio.DBService.DAL;
    using XMLStudio.DBService.DAL.Entities;

    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// Removes from dbParamIds every id that belongs to a param in any block of a file whose
        /// CpsNoReadFlag is 1. The remaining ids keep their order and any duplicates. For example,
        /// if the flagged files hold params 3 and 5, the input [1,3,4,5] gives [1,4]. If anything
        /// throws, the unfiltered input list is returned.
        /// </summary>
        private List<int> FilterCpsNoReadParamId(List<int> dbParamIds)
        {
            try
            {
                var tmpParamIds = new List<int>();
                var ignoreParamIds =
                    (from f in Files
                     where f.CpsNoReadFlag == 1
                     select f.Blocks into r
                     from b in r
                     from x in b.Params
                     select x.ParamId
                    ).ToList();
                // List.Contains is a linear scan, so the cost grows with the product of both list
                // sizes.
                tmpParamIds = dbParamIds.Where(x => !ignoreParamIds.Contains(x)).ToList();
                return tmpParamIds;
            }
            catch (Exception)
            {
                return dbParamIds;
            }
        }

        /// <summary>
        /// Changes only through SetModelNumberMaxGroupId, so it keeps the last value
        /// GetMaxModelNumberGroupId returned until that method is called again.
        /// </summary>
        public int MaxModelNumberGroupId { get; private set; }

        public void SetModelNumberMaxGroupId()
        {
            var groupId = GetMaxModelNumberGroupId();
            MaxModelNumberGroupId = groupId;
        }

        /// <summary>
        /// The info is loaded only when the cache is null and the XML file exists. If the file is
        /// missing, or the load fails and returns null, the getter returns null and tries again on
        /// the next read. Assigning null through the setter forces a reload.
        /// </summary>
        public ModelNumberRuleTypeInfo CurModelNumberRuleTypeInfo
        {
            get
            {
                if (_curmodelnumberruletypeinfo == null)
                {
                    if (System.IO.File.Exists(ModelNumberRuleTypeXmlPath))
                    {
                        _curmodelnumberruletypeinfo = GetModelNumberRuleTypeInfo();
                    }
                }
                return _curmodelnumberruletypeinfo;
            }
            set
            {
                _curmodelnumberruletypeinfo = value;
            }
        }

        /// <summary>
        /// Takes the first ModelTypeList and the first ProductTypeList element under the root of
        /// the XML file. Each child element's name becomes a list entry, and the entries are sorted
        /// by the child's text parsed as an integer. For example,
        /// &lt;A&gt;2&lt;/A&gt;&lt;B&gt;1&lt;/B&gt; gives [B, A].
        /// </summary>
        public ModelNumberRuleTypeInfo GetModelNumberRuleTypeInfo()
        {
            try
            {
                var info = new ModelNumberRuleTypeInfo();

                var doc = XElement.Load(ModelNumberRuleTypeXmlPath);
                var els = doc.Elements("ModelTypeList");
                var el = els.FirstOrDefault();
                var el2 = el.Elements();
                var el3 = el2.ToList();
                // OrderBy is stable, so children with equal numbers keep their document order.
                el3 = el3.OrderBy(i => int.Parse(i.Value)).ToList();
                var modeltypelist = el3;
                foreach (var xelement in modeltypelist)
                {
                    info.ModelTypeList.Add(xelement.Name.ToString());
                }

                var els1 = doc.Elements("ProductTypeList");
                var el1 = els1.FirstOrDefault();
                var el21 = el1.Elements();
                var el31 = el21.ToList();
                el31 = el31.OrderBy(i => int.Parse(i.Value)).ToList();
                var producttypelist = el31;
                foreach (var xelement in producttypelist)
                {
                    info.ProductTypeList.Add(xelement.Name.ToString());
                }

                return info;
            }
            catch (Exception e)
            {
                // A missing file, a missing list element (el would be null) or text that is not an
                // integer all end here, so callers get null, never a partly filled info.
                return null;
            }
        }


        /// <summary>
        /// Loads all ModelNumberTypeRule records but reads only the first. It returns RuleType as
        /// an int, or DB_NoData when the table is empty.
        /// </summary>
        public int GetModelNumberRuleProductType()
        {
            var ps = DbOperation.GetInstance();
            IEnumerable<ModelNumberTypeRule> vv = ps.Query.QueryAllRecords<ModelNumberTypeRule>().ToList();
            ModelNumberTypeRule de = vv.FirstOrDefault();
            if (de == null)
            {
                return DBErrorCode.DB_NoData;
            }

            return (int)de.RuleType;
        }

        /// <summary>
        /// Same lookup as GetModelNumberRuleProductType, but returns ModelRuleType from the first
        /// record, or DB_NoData when the table is empty.
        /// </summary>
        public int GetModelNumberRuleModelType()
        {
            var ps = DbOperation.GetInstance();
            var vv = ps.Query.QueryAllRecords<ModelNumberTypeRule>().ToList();
            var de = vv.FirstOrDefault();
            if (de == null)
            {
                return DBErrorCode.DB_NoData;
            }

            return de.ModelRuleType;
        }

        /// <summary>
        /// The collection is cleared before loading, so an empty table leaves ModelNumbers empty
        /// rather than stale.
        /// </summary>
        public void LoadModelNumberDescriptions()
        {
            ModelNumbers.Clear();
            var db = _entities.Query.QueryAllRecords<ModelNumberDescription>().ToList();
            if (!db.Any())
            {
                return;
            }

            foreach (ModelNumberDescription data in db)
            {
                ModelNumbers.Add(DbDataConvert.Convert(data));
            }
        }

        /// <summary>
        /// Builds link data for one parameter in four passes: default groups, visible groups, range
        /// groups and main (minimum) groups. The first pass creates entries, and the later passes
        /// add to an entry already in the list or get a new one from the helper. The order of the
        /// passes matters because the first pass creates entries without looking in the list.
        /// </summary>
        public List<DbModelNumberLinkData> GetModelNumberLinkDatas(int paramId)
        {
            var resultDatas = new List<DbModelNumberLinkData>();
            try
            {
                var linkDatas = new List<DbModelNumberLinkData>();
                // 写入型号选择组
                {
                    var groups =
                    _entities.Query.QueryAllRecords<ModelNumberDefaultGroupLink>()
                        .Where(x => x.param_id == paramId)
                        .GroupBy(x => x.model_number_group_id)
                        .ToList();

                    foreach (var item in groups)
                    {
                        // Each distinct model_number_group_id becomes a new entry marked
                        // IsStoraged. There is no lookup here because linkDatas is still empty.
                        var db = new DbModelNumberLinkData
                        {
                            CurrentState = DBData.DbModelNumberLinkData.ModelNumberDataState.IsStoraged,
                            ModelNumberGroupId = item.Key
                        };
                        foreach (var ui in item)
                        {
                            var link = DbDataConvert.Convert(ui);
                            db.AddDefaultModelNumberDefaultGroup(link);
                        }

                        linkDatas.Add(db);
                    }
                }

                // 写入型号可见域
                {
                    var groups =
                        _entities.Query.QueryAllRecords<ModelNumberVisibleGroupLink>()
                            .Where(x => x.param_id == paramId)
                            .GroupBy(x => x.default_group_id)
                            .ToList();
                    foreach (var item in groups)
                    {
                        // Visible rows are grouped by default_group_id. The entry is appended only
                        // when isNewItem is set, so an entry already in linkDatas is not added a
                        // second time.
                        var db = DbModelNumberLinkData(item, linkDatas, out var isNewItem);

                        foreach (var ui in item)
                        {
                            var link = DbDataConvert.Convert(ui);
                            db.AddDefaultModelNumberVisibleGroup(link);
                        }

                        if (isNewItem)
                        {
                            linkDatas.Add(db);
                        }
                    }
                }

                // 写入型号范围组
                {
                    var groups =
                    _entities.Query.QueryAllRecords<ModelNumberRangeGroupLink>().Where(x => x.param_id == paramId).ToList()
                    .GroupBy(x => x.default_group_id).ToList();

                    foreach (var item in groups)
                    {
                        var db = DbModelNumberLinkData(item, linkDatas, out var isNewItem);
                        // Rows are sorted by Index so that each language list stays in index
                        // order.
                        var groupitems = item.OrderBy(x => x.Index);
                        foreach (var ui in groupitems)
                        {
                            var link = DbDataConvert.Convert(ui);
                            // Rows whose language is neither CN nor EN are converted but not
                            // stored anywhere.
                            if (link.LanguageType == ModelNumberRangeGroupLink.ModelNumberLanguageType.CN)
                            {
                                db.ModelNumberRangeCns.Add(link);
                            }
                            else if (link.LanguageType == ModelNumberRangeGroupLink.ModelNumberLanguageType.EN)
                            {
                                db.ModelNumberRangeIxsanix.Add(link);
                            }
                        }

                        if (isNewItem)
                        {
                            linkDatas.Add(db);
                        }
                    }
                }
                // 写入型号最小组
                {
                    var groups =
                        _entities.Query.QueryAllRecords<ModelNumberMainGroup>()
                            .Where(x => x.param_id == paramId)
                            .GroupBy(x => x.model_number_group_id)
                            .ToList();
                    foreach (var item in groups)
                    {
                        var db = DbModelNumberLinkData(item, linkDatas, out var isNewItem);

                        // Conditions are added in start_index order, which fixes their position
                        // sequence within the entry.
                        foreach (var ui in item.OrderBy(x => x.start_index))
                        {
                            var link = DbDataConvert.Convert(ui);
                            db.AddModelNumberCondition(link);
                        }

                        if (isNewItem)
                        {
                            linkDatas.Add(db);
                        }
                    }
                }

                // ParamId is set last, so it also reaches entries that a helper created during the
                // later passes.
                foreach (DbModelNumberLinkData source in linkDatas)
                {
                    source.ParamId = paramId;
                }

                resultDatas = new List<DbModelNumberLinkData>(linkDatas);
            }
            catch (Exception ex)
            {
                // Any failure drops all partial results, and the caller gets an empty list after
                // the error is logged.
                Logger.Error($"GetModelNumberLinkDatas Error:\n{ex}");
                return new List<DbModelNumberLinkData>();
            }

            return resultDatas;
        }

        /// <summary>
        /// The UI version follows the same pattern, keyed by AffectedId. ModelNumberUILink rows are
        /// matched on relatedUI_id and ModelNumberUIMainGroup rows on releted_id, and both are
        /// grouped by model_number_group_id. Both passes go through UiModelNumberLinkData, so
        /// property groups and conditions for the same group id end up in one entry.
        /// </summary>
        public List<UiModelNumberLinkData> GetModelNumberLinkDatas(int AffectedId, int type)
        {
            var resultDatas = new List<UiModelNumberLinkData>();
            try
            {
                var linkDatas = new List<UiModelNumberLinkData>();
                // 写入型号关联数据
                {
                    var groups =
                        _entities.Query.QueryAllRecords<ModelNumberUILink>()
                            .Where(x => x.relatedUI_id == AffectedId)
                            .GroupBy(x => x.model_number_group_id)
                            .ToList();

                    foreach (var item in groups)
                    {
                        var db = UiModelNumberLinkData(item, linkDatas, out var isNewItem);

                        foreach (var ui in item)
                        {
                            var link = DbDataConvert.Convert(ui);
                            db.AddDefaultModelNumberPropertyGroup(link);
                        }

                        if (isNewItem)
                        {
                            linkDatas.Add(db);
                        }
                    }
                }

                // 写入型号最小组
                {
                    var groups =
                        _entities.Query.QueryAllRecords<ModelNumberUIMainGroup>()
                           .Where(x => x.releted_id == AffectedId)
                            .GroupBy(x => x.model_number_group_id)
                            .ToList();
                    foreach (var item in groups)
                    {
                        var db = UiModelNumberLinkData(item, linkDatas, out var isNewItem);

                        // Conditions are added in start_index order, as in the parameter version.
                        foreach (var ui in item.OrderBy(x => x.start_index))
                        {
                            var link = DbDataConvert.Convert(ui);
                            db.AddUiModelNumberCondition(link);
                        }

                        if (isNewItem)
                        {
                            linkDatas.Add(db);
                        }
                    }
                }


                // AffectedId is set on every entry after both passes, including entries that a
                // helper created.
                foreach (UiModelNumberLinkData source in linkDatas)
                {
                    source.AffectedId = AffectedId;
                }

                resultDatas = new List<UiModelNumberLinkData>(linkDatas);
            }
            catch (Exception ex)
            {
                // On failure the exception is logged and an empty list is returned instead of a
                // partial one.
                Logger.Error($"Error:\n{ex}");
                return new List<UiModelNumberLinkData>();
            }

            return resultDatas;
        }

        /// <summary>
        /// Returns every range-group link row for all parameters, unfiltered and unsorted.
        /// </summary>
        public List<ModelNumberRangeGroupLink> LoadAllRangeLink()
        {
            List<ModelNumberRangeGroupLink> dbModelNumberItemGroups =
                _entities.Query.QueryAllRecords<ModelNumberRangeGroupLink>().ToList();

            return dbModelNumberItemGroups;
        }

        /// <summary>
        /// Passes the model number straight to ApplyParamChanges and returns its result.
        /// </summary>
        public List<DBParam> GetParamsByModelNumber(string modelNumber)
        {
            return ApplyParamChanges(modelNumber);
        }
    }
}
