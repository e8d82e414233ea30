/*
 * Decides whether UI categories, pages, groups and parameters are hidden, along two separate
 * paths. UiCategoryNeedHide, UiPageNeedHide and UiGroupNeedHide consult a list of HideItemBase
 * rules that the private constructor builds once, and report hidden as soon as one rule of the
 * right type and Id says so. UiCategoryIsNeedToHide and UiPageIsNeedToHide work differently. They
 * derive a cache key from the model number, load category, page and parameter records from
 * DataBaseAdapter lazily per version and key, and memoize each item's verdict. That verdict comes
 * from the item's Visible code and, recursively, from whether all its children are hidden. Those
 * two entry points must run before the ByModelNumber methods for a given version and key, because
 * the ByModelNumber methods index the caches directly; ClearCache discards all six caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.Data.Language;
using DBService.Common;
using DBService.DBData;

namespace WELRITO.Special
{
    /// <summary>
    /// Used to handle something about visibility or not.
    /// </summary>
    public class DisplayServer
    {
        /// <summary>
        /// return display ui or parameter
        /// </summary>
        public Dictionary<string, Dictionary<string, List<DBParam>>> DBParams = new Dictionary<string, Dictionary<string, List<DBParam>>>();

        /// <summary>
        /// save page
        /// </summary>
        public Dictionary<string, Dictionary<string, List<DbUiPage>>> Uipages = new Dictionary<string, Dictionary<string, List<DbUiPage>>>();

        /// <summary>
        /// save category
        /// </summary>
        public Dictionary<string, Dictionary<string, List<DbUiCategory>>> UiCategorys = new Dictionary<string, Dictionary<string, List<DbUiCategory>>>();

        // Key: version⇒ModelNumberkey⇒id
        public Dictionary<string, Dictionary<string, Dictionary<int, bool>>> ParamVisibilityDic = new Dictionary<string, Dictionary<string, Dictionary<int, bool>>>();

        /// <summary>
        /// Page verdicts in the same version, key and Id layout as ParamVisibilityDic, filled by
        /// UiPageNeedHidenByModelNumber; true means hidden.
        /// </summary>
        public Dictionary<string, Dictionary<string, Dictionary<int, bool>>> PageVisibilityDic = new Dictionary<string, Dictionary<string, Dictionary<int, bool>>>();

        /// <summary>
        /// Category verdicts in the same layout, filled by UiCategoryNeedHidenByModelNumber; child
        /// categories evaluated during a parent's check get their own entries here.
        /// </summary>
        public Dictionary<string, Dictionary<string, Dictionary<int, bool>>> CategoryVisibilityDic = new Dictionary<string, Dictionary<string, Dictionary<int, bool>>>();

        /// <summary>
        /// Guards creation of the single instance in Instance.
        /// </summary>
        private static object _thisLock = new object();

        private static DisplayServer _instance = null;

        /// <summary>
        /// Rules consulted by the three rule-based checks; filled in the constructor only.
        /// </summary>
        private List<HideItemBase> _hideUiItems = new List<HideItemBase>();

        /// <summary>
        /// Private, so instances come only from Instance. Each non-abstract type deriving from
        /// HideItemBase is created through its parameterless constructor. For HideItemByModelNumber
        /// and HideItemByTemplateType this yields rules with an empty ModelNumber or a null
        /// TempType, which never hide anything, while HideXptQuickGPS sets its own type and Id.
        /// </summary>
        private DisplayServer()
        {
            var allTypes = Assembly.GetCallingAssembly().GetTypes()
                .Where(x => x.IsSubclassOf(typeof(HideItemBase)));
            allTypes.ToList().ForEach(x =>
            {
                if (!x.IsAbstract)
                {
                    var hideItem = Activator.CreateInstance(x) as HideItemBase;
                    if (null != hideItem && !_hideUiItems.Contains(hideItem))
                    {
                        _hideUiItems.Add(hideItem);
                    }
                }
            });

            // Category 44 QEU
            _hideUiItems.Add(new HideItemByTemplateType
            {
                ItemType = HideItemType.Category,
                HideItemId = 44,
                TempType = TemplateType.QEU
            });
        }

        /// <summary>
        /// Check the category whether need hide.
        /// </summary>
        /// <param name="uiCategory"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public bool UiCategoryNeedHide(DbUiCategory uiCategory, TemplateBase template)
        {
            // Only category rules whose HideItemId equals the category's Id are asked, and the
            // first that answers true wins; with no matching rule the category stays visible.
            // Category 44, for example, is hidden by this check when the template's Type is
            // IXSANIX and its SubType is QEU.
            var allHideItems = _hideUiItems.Where(p => HideItemType.Category == p.ItemType);
            foreach (var tmpItem in allHideItems)
            {
                if (tmpItem.HideItemId == uiCategory.Id)
                {
                    if (tmpItem.UiItemNeedHide(uiCategory, template))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check the page whether need hide.
        /// </summary>
        /// <param name="uiPage"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public bool UiPageNeedHide(DbUiPage uiPage, TemplateBase template)
        {
            // Same first-match scan, over rules whose ItemType is Page.
            var allHideItems = _hideUiItems.Where(p => HideItemType.Page == p.ItemType);
            foreach (var tmpItem in allHideItems)
            {
                if (tmpItem.HideItemId == uiPage.Id)
                {
                    if (tmpItem.UiItemNeedHide(uiPage, template))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check the group whether need hide.
        /// </summary>
        /// <param name="uiGroup"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public bool UiGroupNeedHide(DbUiGroup uiGroup, TemplateBase template)
        {
            // Group counterpart; these three rule checks do not touch the model-number caches
            // below.
            var allHideItems = _hideUiItems.Where(p => HideItemType.Group == p.ItemType);
            foreach (var tmpItem in allHideItems)
            {
                if (tmpItem.HideItemId == uiGroup.Id)
                {
                    if (tmpItem.UiItemNeedHide(uiGroup, template))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static DisplayServer Instance
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the instance exists,
                // and the inner test stops a thread that waited on the lock from building a second
                // instance.
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DisplayServer();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gets or sets the model number.
        /// </summary>
        public string ModelNumber { get; set; }

        /// <summary>
        /// Clear all params cache
        /// </summary>
        public void ClearCache()
        {
            // Assigns fresh dictionaries rather than clearing the old ones, so a dictionary a
            // caller fetched earlier keeps its old contents. Afterwards the IsNeedToHide methods
            // must run again before any ByModelNumber call for a version and key.
            DBParams = new Dictionary<string, Dictionary<string, List<DBParam>>>();
            Uipages = new Dictionary<string, Dictionary<string, List<DbUiPage>>>();
            UiCategorys = new Dictionary<string, Dictionary<string, List<DbUiCategory>>>();
            ParamVisibilityDic = new Dictionary<string, Dictionary<string, Dictionary<int, bool>>>();
            PageVisibilityDic = new Dictionary<string, Dictionary<string, Dictionary<int, bool>>>();
            CategoryVisibilityDic = new Dictionary<string, Dictionary<string, Dictionary<int, bool>>>();
        }

        /// <summary>
        /// Returns whether the uicategory is hide for the model number
        /// </summary>
        /// <param name="uiCategory">The ui category.</param>
        /// <param name="modelNumber">The model number.</param>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public bool UiCategoryIsNeedToHide(DbUiCategory uiCategory, string modelNumber, string version, int productType)
        {
            string bodyModelNumber = string.Empty;
            // Builds the cache key by cutting characters out of the model number. For an
            // 83-character number it removes index 1, then three characters from index 11 of the
            // shortened string, leaving 79 characters. Model numbers that differ only in the
            // removed characters share one cache entry.
            if (modelNumber.Length == 83)
            {
                bodyModelNumber = modelNumber.Remove(1, 1).Remove(11, 3);
            }
            else
            {
                // Any other length removes index 12, then index 18 of the shortened string (index
                // 19 originally). The number must therefore be at least 20 characters, or Remove
                // throws ArgumentOutOfRangeException.
                bodyModelNumber = modelNumber.Remove(12, 1).Remove(18, 1);
            }

            #region init the datas
            // Every cache gets a slot for this version and key first, because the ByModelNumber
            // methods index them directly and would otherwise throw KeyNotFoundException. List
            // caches start as null, meaning not yet loaded; verdict caches start empty.
            if (!UiCategorys.ContainsKey(version))
            {
                UiCategorys.Add(version, new Dictionary<string, List<DbUiCategory>>());
            }
            if (!UiCategorys[version].ContainsKey(bodyModelNumber))
            {
                UiCategorys[version].Add(bodyModelNumber, null);
            }

            if (!CategoryVisibilityDic.ContainsKey(version))
            {
                CategoryVisibilityDic.Add(version, new Dictionary<string, Dictionary<int, bool>>());
            }
            if (!CategoryVisibilityDic[version].ContainsKey(bodyModelNumber))
            {
                CategoryVisibilityDic[version].Add(bodyModelNumber, new Dictionary<int, bool>());
            }

            //Init these save params.
            if (!Uipages.ContainsKey(version))
            {
                Uipages.Add(version, new Dictionary<string, List<DbUiPage>>());
            }
            if (!Uipages[version].ContainsKey(bodyModelNumber))
            {
                Uipages[version].Add(bodyModelNumber, null);
            }

            if (!PageVisibilityDic.ContainsKey(version))
            {
                PageVisibilityDic.Add(version, new Dictionary<string, Dictionary<int, bool>>());
            }
            if (!PageVisibilityDic[version].ContainsKey(bodyModelNumber))
            {
                PageVisibilityDic[version].Add(bodyModelNumber, new Dictionary<int, bool>());
            }

            // Parameter caches are prepared too, since a category's verdict can descend through
            // pages and groups down to parameters.
            if (!DBParams.ContainsKey(version))
            {
                DBParams.Add(version, new Dictionary<string, List<DBParam>>());
            }
            if (!DBParams[version].ContainsKey(bodyModelNumber))
            {
                DBParams[version].Add(bodyModelNumber, null);
            }

            if (!ParamVisibilityDic.ContainsKey(version))
            {
                ParamVisibilityDic.Add(version, new Dictionary<string, Dictionary<int, bool>>());
            }
            if (!ParamVisibilityDic[version].ContainsKey(bodyModelNumber))
            {
                ParamVisibilityDic[version].Add(bodyModelNumber, new Dictionary<int, bool>());
            }

            #endregion
            // The full model number goes to the database queries; only the shortened form serves
            // as cache key.
            return UiCategoryNeedHidenByModelNumber(uiCategory, modelNumber, version, productType, bodyModelNumber);
        }

        /// <summary>
        /// Returns whether the uipage is hide for the model number
        /// </summary>
        /// <param name="uiPage">The ui page.</param>
        /// <param name="modelNumber">The model number.</param>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public bool UiPageIsNeedToHide(DbUiPage uiPage, string modelNumber, string version, int productType)
        {
            // Always applies the 83-character cut whatever the length, so the number needs at
            // least 15 characters. Category caches are not prepared here because a page's verdict
            // never reaches categories.
            string bodyModelNumber = modelNumber.Remove(1, 1).Remove(11, 3);

            #region init the datas
            if (!Uipages.ContainsKey(version))
            {
                Uipages.Add(version, new Dictionary<string, List<DbUiPage>>());
            }
            if (!Uipages[version].ContainsKey(bodyModelNumber))
            {
                Uipages[version].Add(bodyModelNumber, null);
            }

            if (!PageVisibilityDic.ContainsKey(version))
            {
                PageVisibilityDic.Add(version, new Dictionary<string, Dictionary<int, bool>>());
            }
            if (!PageVisibilityDic[version].ContainsKey(bodyModelNumber))
            {
                PageVisibilityDic[version].Add(bodyModelNumber, new Dictionary<int, bool>());
            }

            if (!DBParams.ContainsKey(version))
            {
                DBParams.Add(version, new Dictionary<string, List<DBParam>>());
            }
            if (!DBParams[version].ContainsKey(bodyModelNumber))
            {
                DBParams[version].Add(bodyModelNumber, null);
            }

            if (!ParamVisibilityDic.ContainsKey(version))
            {
                ParamVisibilityDic.Add(version, new Dictionary<string, Dictionary<int, bool>>());
            }
            if (!ParamVisibilityDic[version].ContainsKey(bodyModelNumber))
            {
                ParamVisibilityDic[version].Add(bodyModelNumber, new Dictionary<int, bool>());
            }

            #endregion

            return UiPageNeedHidenByModelNumber(uiPage, modelNumber, version, productType, bodyModelNumber);
        }

        /// <summary>
        /// Returns whether the parameter is hide for the given model number.
        /// </summary>
        /// <param name="dBParam">The DB param.</param>
        /// <param name="modelNumber">The model number.</param>
        /// <returns> "true" -> hide,"false" -> display.</returns>
        public bool ParamNeedHidenByModelNumber(DBParam dBParam, string modelNumber, string version, string modelNumberKey)
        {
            // Requires entries for version and modelNumberKey in ParamVisibilityDic and DBParams,
            // as prepared by UiCategoryIsNeedToHide or UiPageIsNeedToHide. Each parameter Id is
            // judged once; later calls return the cached verdict until ClearCache.
            if (!ParamVisibilityDic[version][modelNumberKey].ContainsKey(dBParam.Id))
            {
                // Load all parameters from database when have not load.
                if (DBParams[version][modelNumberKey] == null)
                {
                    // A null list marks one not yet fetched; the query runs once per version and
                    // key, using the full model number only, so version acts purely as a cache
                    // key.
                    DBParams[version][modelNumberKey] = new List<DBParam>(DataBaseAdapter.Instance.GetParamsByModelNumber(modelNumber));
                }

                var dbParams = DBParams[version][modelNumberKey];

                // The record loaded for this model number wins over the object passed in, so its
                // DeleteFlag and Visible decide; when the loaded list has no entry with that Id,
                // the caller's object is judged instead.
                if (dbParams != null && dbParams.Any() && dbParams.FirstOrDefault(x => x.Id == dBParam.Id) != null)
                {
                    var tmpItem = dbParams.FirstOrDefault(x => x.Id == dBParam.Id);
                    ParamVisibilityDic[version][modelNumberKey].Add(dBParam.Id, ParamNeedHiden(tmpItem));
                }
                else
                {
                    ParamVisibilityDic[version][modelNumberKey].Add(dBParam.Id, ParamNeedHiden(dBParam));
                }
            }

            return ParamVisibilityDic[version][modelNumberKey][dBParam.Id];
        }

        /// <summary>
        /// Returns whether the page ui is hide for the given model number.
        /// </summary>
        /// <param name="uiPage">The ui page.</param>
        /// <param name="modelNumber">The model number.</param>
        /// <param name="version">The version.</param>
        /// <param name="modelNumberKey">The model number key.</param>
        /// <returns></returns>
        public bool UiPageNeedHidenByModelNumber(DbUiPage uiPage, string modelNumber, string version, int productType, string modelNumberKey)
        {
            // Same load-once, judge-once pattern for pages, keyed by page Id.
            if (!PageVisibilityDic[version][modelNumberKey].ContainsKey(uiPage.Id))
            {
                // Load all pages from database when have not load.
                if (Uipages[version][modelNumberKey] == null)
                {
                    // productType filters the page list here and is not passed further down.
                    Uipages[version][modelNumberKey] = new List<DbUiPage>(DataBaseAdapter.Instance.GetUiPagesByModelNumber(modelNumber, productType));
                }

                var uiPages = Uipages[version][modelNumberKey];

                if (uiPages != null && uiPages.Any() && uiPages.FirstOrDefault(x => x.Id == uiPage.Id) != null)
                {
                    var tmpItem = uiPages.FirstOrDefault(x => x.Id == uiPage.Id);
                    PageVisibilityDic[version][modelNumberKey].Add(uiPage.Id, UiPageNeedHiden(tmpItem, modelNumber, version, modelNumberKey));
                }
                else
                {
                    PageVisibilityDic[version][modelNumberKey].Add(uiPage.Id, UiPageNeedHiden(uiPage, modelNumber, version, modelNumberKey));
                }
            }

            return PageVisibilityDic[version][modelNumberKey][uiPage.Id];
        }

        /// <summary>
        /// Returns whether the uicategory is hide for the given model number.
        /// </summary>
        /// <param name="uiCategory">The ui category.</param>
        /// <param name="modelNumber">The model number.</param>
        /// <param name="version">The version.</param>
        /// <param name="modelNumberKey">The model number key.</param>
        /// <returns></returns>
        public bool UiCategoryNeedHidenByModelNumber(DbUiCategory uiCategory, string modelNumber, string version, int productType, string modelNumberKey)
        {
            // Because UiCategoryNeedHiden calls back into this method for child categories and
            // into UiPageNeedHidenByModelNumber for pages, one call evaluates and caches a whole
            // category tree.
            if (!CategoryVisibilityDic[version][modelNumberKey].ContainsKey(uiCategory.Id))
            {
                // Load all categorys from database when have not load.
                if (UiCategorys[version][modelNumberKey] == null)
                {
                    UiCategorys[version][modelNumberKey] = new List<DbUiCategory>(DataBaseAdapter.Instance.GetUiCategorysByModelNumber(modelNumber, productType));
                }

                var uiCategorys = UiCategorys[version][modelNumberKey];

                if (uiCategorys != null && uiCategorys.Any() && uiCategorys.FirstOrDefault(x => x.Id == uiCategory.Id) != null)
                {
                    var tmpItem = uiCategorys.FirstOrDefault(x => x.Id == uiCategory.Id);
                    CategoryVisibilityDic[version][modelNumberKey].Add(uiCategory.Id, UiCategoryNeedHiden(tmpItem, modelNumber, version, productType, modelNumberKey));
                }
                else
                {
                    CategoryVisibilityDic[version][modelNumberKey].Add(uiCategory.Id, UiCategoryNeedHiden(uiCategory, modelNumber, version, productType, modelNumberKey));
                }

            }

            return CategoryVisibilityDic[version][modelNumberKey][uiCategory.Id];
        }

        /// <summary>
        /// Judge whether need hide by visible，visible(1:hide;2:Only English version is displayed;3:distribution port
        /// pattern displayed;4:Only Chinese version is displayed;5:ASAM V850 Don't display ;6:XCP MC Don't display;7:Other)
        /// </summary>
        /// <param name="visible">The visible.</param>
        /// <returns></returns>
        public bool NeedHiden(int visible)
        {
            // Codes 1, 5 and 6 hide unconditionally. Code 2 hides only while
            // LanguageSetting.CurrentCpsVersion is 2, so Visible 2 with CurrentCpsVersion 1 stays
            // shown. Every other code, including 3, 4 and 7, counts as visible.
            if (visible == 1 || visible == 5 || visible == 6)
            {
                return true;
            }

            if (visible == 2 && LanguageSetting.CurrentCpsVersion == 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lands the param need hiden.
        /// </summary>
        /// <param name="dBParam">The DB param.</param>
        /// <returns></returns>
        private bool ParamNeedHiden(DBParam dBParam)
        {
            // A record with DeleteFlag 1 is hidden whatever its Visible code.
            if (dBParam.DeleteFlag == 1 || NeedHiden(dBParam.Visible))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Group verdicts are not cached, only the parameter verdicts beneath them. When the group
        /// has parameters, the parameter caches for version and modelNumberKey must already exist.
        /// </summary>
        public bool UiGroupNeedHiden(DbUiGroup uiGroup, string modelNumber, string version, string modelNumberKey)
        {
            if (NeedHiden(uiGroup.Visible))
            {
                return true;
            }

            // Child groups take precedence: when any exist, ChildParams are ignored and the group
            // is hidden only if every child group is. Count walks all children instead of stopping
            // at the first visible one, so every descendant parameter gets a cached verdict.
            if (uiGroup.ChildGroups != null && uiGroup.ChildGroups.Count > 0)
            {
                return (uiGroup.ChildGroups.Count(x => !UiGroupNeedHiden(x, modelNumber, version, modelNumberKey)) == 0);
            }

            if (uiGroup.ChildParams != null && uiGroup.ChildParams.Count > 0)
            {
                // With three parameters of which one is visible, Count returns 1 and the group is
                // shown.
                return (uiGroup.ChildParams.Count(x => !ParamNeedHidenByModelNumber(x, modelNumber, version, modelNumberKey)) == 0);
            }

            // A group with neither child groups nor parameters counts as hidden.
            return true;
        }

        /// <summary>
        /// Uis the page need hiden.
        /// </summary>
        /// <param name="uiPage">The ui page.</param>
        /// <param name="modelNumber">The model number.</param>
        /// <param name="version">The version.</param>
        /// <param name="modelNumberKey">The model number key.</param>
        /// <returns></returns>
        private bool UiPageNeedHiden(DbUiPage uiPage, string modelNumber, string version, string modelNumberKey)
        {
            // A page is hidden by its own Visible code or when all its groups are hidden; a page
            // without groups is hidden.
            if (NeedHiden(uiPage.Visible))
            {
                return true;
            }

            if (uiPage.Groups != null && uiPage.Groups.Count > 0)
            {
                return (uiPage.Groups.Count(x => !UiGroupNeedHiden(x, modelNumber, version, modelNumberKey)) == 0);
            }

            return true;
        }

        /// <summary>
        /// Uis the category need hiden.
        /// </summary>
        /// <param name="uiCategory">The ui category.</param>
        /// <param name="modelNumber">The model number.</param>
        /// <param name="version">The version.</param>
        /// <param name="modelNumberKey">The model number key.</param>
        /// <returns></returns>
        private bool UiCategoryNeedHiden(DbUiCategory uiCategory, string modelNumber, string version, int productType, string modelNumberKey)
        {
            if (NeedHiden(uiCategory.Visible))
            {
                return true;
            }

            // Child categories, when present, decide alone and pages are ignored.
            if (uiCategory.ChildCategories != null && uiCategory.ChildCategories.Count > 0)
            {
                // Children go through the memoized ByModelNumber method, so each gets its own
                // cached verdict and is judged by its database record when one exists.
                return uiCategory.ChildCategories.Count(x =>
                            !UiCategoryNeedHidenByModelNumber(x, modelNumber, version, productType, modelNumberKey)) == 0;
            }

            if (uiCategory.Pages != null && uiCategory.Pages.Count > 0)
            {
                return uiCategory.Pages.Count(x => !UiPageNeedHidenByModelNumber(x, modelNumber, version, productType, modelNumberKey)) == 0;
            }

            // A category with neither child categories nor pages is hidden.
            return true;
        }

    }

}
