/*
 * Builds the navigation tree of UIPageNodeEntity nodes for a template from its product type's UI
 * configuration, and broadcasts messenger notifications when table rows that act as tree nodes are
 * added, deleted, edited, renamed or moved. CreateUIPageNodeEntities is the entry point: it
 * rewrites category, page, group and subgroup names in place from spreadsheet lookups, builds
 * nodes from the first returned category, and then prunes them by operate permission. Row-node
 * table groups expand into one child node per table row, named either from the parameter that
 * RowItemAliesId maps for the block or by row number. RowItemAliesId is static, mutable state
 * shared by tree building, GetRowGroup and ChangeRowItemAliesId. Each kind of notification is sent
 * with its own integer token.
 */
namespace WELRITO.ParamControls
{
    using DBService.DBData;

    using DotNet.Language;

    using GalaSoft.MvvmLight.Messaging;

    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.Language;
    using WELRITO.DataManager;
    using WELRITO.LanguageLib;
    using WELRITO.MessageManager;
    using WELRITO.Special;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public static class UIPageNodeEntityFactory
    {
        /// <summary>
        /// Joins a parent path and a child name, so "Picture" and "Mode" give "Picture &gt; Mode";
        /// every path built here uses it.
        /// </summary>
        public const string searchUrlFilter = "{0} > {1}";

        /// <summary>
        /// Maps a table block id to the parameter id whose row value names each row node; for
        /// example, rows of block 4 are named from parameter 77. It is public and static, so an
        /// entry changed through ChangeRowItemAliesId applies to every later tree build and
        /// GetRowGroup call.
        /// </summary>
        public static Dictionary<int, int> RowItemAliesId;

        /// <summary>
        /// Seeds the four default block-to-parameter entries before any member of the class is
        /// used.
        /// </summary>
        static UIPageNodeEntityFactory()
        {
            RowItemAliesId = new Dictionary<int, int>() {
                { 1,  1},
                { 4, 77},
                { 3, 72},
                { 927, 6824 }
            };
        }

        /// <summary>
        /// Overwrites the display names of each given category in place, then those of its pages,
        /// groups and child groups. Each item is looked up by its current NameCn and node type. A
        /// level is visited only when its parent matched, so a group under an unmatched page keeps
        /// its names. The child categories of the given categories are not visited here.
        /// </summary>
        public static void GetCategoryTranslation(IEnumerable<DbUiCategory> catalogs, ProductType type)
        {
            foreach (var catalog in catalogs)
            {
                // A category is tried first as a UINodeType.列表 entry and, failing that, as a
                // Category entry.
                var item = ExcelReader.Instance.FindUINodeData(type.ToString(), catalog.NameCn, UINodeType.列表);
                if (item == null)
                {
                    item = ExcelReader.Instance.FindUINodeData(type.ToString(), catalog.NameCn, UINodeType.Category);
                }
                if (item != null)
                {
                    // A non-empty Lorbeno name wins over the common name. NameCn is overwritten, so
                    // a later lookup by NameCn uses the translated text.
                    catalog.NameEn = string.IsNullOrEmpty(item.NameEnLorbeno) ? item.NameEnCom : item.NameEnLorbeno;
                    catalog.NameCn = string.IsNullOrEmpty(item.NameCnLorbeno) ? item.NameCnCom : item.NameCnLorbeno;

                    // Pages are looked up only after their category matched and was renamed.
                    foreach (var page in catalog.Pages)
                    {
                        // The item variable is reused for each level, and a miss at a page skips
                        // all of that page's groups.
                        item = ExcelReader.Instance.FindUINodeData(type.ToString(), page.NameCn, UINodeType.Page);
                        if (item != null)
                        {
                            page.NameEn = string.IsNullOrEmpty(item.NameEnLorbeno) ? item.NameEnCom : item.NameEnLorbeno;
                            page.NameCn = string.IsNullOrEmpty(item.NameCnLorbeno) ? item.NameCnCom : item.NameCnLorbeno;

                            foreach (var gr in page.Groups)
                            {
                                item = ExcelReader.Instance.FindUINodeData(type.ToString(), gr.NameCn, UINodeType.Group);
                                if (item != null)
                                {
                                    gr.NameEn = string.IsNullOrEmpty(item.NameEnLorbeno) ? item.NameEnCom : item.NameEnLorbeno;
                                    gr.NameCn = string.IsNullOrEmpty(item.NameCnLorbeno) ? item.NameCnCom : item.NameCnLorbeno;

                                    // Child groups are matched as SubGroup entries and only
                                    // translated when their own lookup succeeds.
                                    foreach (var cgr in gr.ChildGroups)
                                    {
                                        item = ExcelReader.Instance.FindUINodeData(type.ToString(), cgr.NameCn, UINodeType.SubGroup);
                                        if (item != null)
                                        {
                                            cgr.NameEn = string.IsNullOrEmpty(item.NameEnLorbeno) ? item.NameEnCom : item.NameEnLorbeno;
                                            cgr.NameCn = string.IsNullOrEmpty(item.NameCnLorbeno) ? item.NameCnCom : item.NameCnLorbeno;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Applies the same page, group and child-group renaming as GetCategoryTranslation,
        /// starting from pages that sit directly under a category rather than under a child
        /// category.
        /// </summary>
        public static void GetPageTranslation(IEnumerable<DbUiPage> pages, ProductType type)
        {
            foreach (var page in pages)
            {
                // The Lorbeno-over-common rule and the overwriting of NameCn work as they do for
                // categories.
                UINodeData item = ExcelReader.Instance.FindUINodeData(type.ToString(), page.NameCn, UINodeType.Page);
                if (item != null)
                {
                    page.NameEn = string.IsNullOrEmpty(item.NameEnLorbeno) ? item.NameEnCom : item.NameEnLorbeno;
                    page.NameCn = string.IsNullOrEmpty(item.NameCnLorbeno) ? item.NameCnCom : item.NameCnLorbeno;

                    foreach (var gr in page.Groups)
                    {
                        item = ExcelReader.Instance.FindUINodeData(type.ToString(), gr.NameCn, UINodeType.Group);
                        if (item != null)
                        {
                            gr.NameEn = string.IsNullOrEmpty(item.NameEnLorbeno) ? item.NameEnCom : item.NameEnLorbeno;
                            gr.NameCn = string.IsNullOrEmpty(item.NameCnLorbeno) ? item.NameCnCom : item.NameCnLorbeno;

                            foreach (var cgr in gr.ChildGroups)
                            {
                                item = ExcelReader.Instance.FindUINodeData(type.ToString(), cgr.NameCn, UINodeType.SubGroup);
                                if (item != null)
                                {
                                    cgr.NameEn = string.IsNullOrEmpty(item.NameEnLorbeno) ? item.NameEnCom : item.NameEnLorbeno;
                                    cgr.NameCn = string.IsNullOrEmpty(item.NameCnLorbeno) ? item.NameCnCom : item.NameCnLorbeno;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty collection when the template has no parameter stores or when the
        /// configuration for its product type is empty. Otherwise it translates names, builds the
        /// tree from the first category and filters it by the template's operate permission.
        /// Translation must run before the build because node names and paths are read from the
        /// rewritten NameCn or NameEn.
        /// </summary>
        public static ICollection<UIPageNodeEntity> CreateUIPageNodeEntities(TemplateBase template)
        {
            var nodes = new List<UIPageNodeEntity>() as ICollection<UIPageNodeEntity>;
            // The query is deferred, so Any() below converts only as many keys as it needs to see.
            var indexColl = (from x in template.ParamStores select Convert.ToInt32(x.Key));
            if (indexColl == null || indexColl.Any() == false)
            {
                return nodes;
            }

            ProductType type = ProductType.TV;
            // The upper-cased template type selects both the UI configuration and the spreadsheet
            // section used for translation.
            Enum.TryParse<ProductType>(template.Type.ToUpper(), out type);
            var nodesContent = UIConfigManager.Instance.GetCategory((int)type);
            // Without child categories or pages on the first category there is nothing to show, so
            // the empty collection is returned.
            if (nodesContent == null || !nodesContent.Any() || (nodesContent.First().ChildCategories == null && nodesContent.First().Pages == null))
            {
                return nodes;
            }

            // Only this first category becomes the tree's root; the others are used only for
            // translation below.
            var firstItem = nodesContent.First();

            // 翻译目录名称
            if (firstItem.ChildCategories != null)
            {
                GetCategoryTranslation(firstItem.ChildCategories, type);
            }
            // Covers the child categories of every returned category, the first one included.
            foreach (var catalog in nodesContent)
            {
                if (catalog.ChildCategories != null)
                {
                    GetCategoryTranslation(catalog.ChildCategories, type);
                }
            }

            // 翻译界面名称
            if (firstItem.Pages != null)
            {
                // Only the root's direct pages are translated; pages under child categories are
                // handled inside GetCategoryTranslation.
                GetPageTranslation(firstItem.Pages, type);
            }

            // 生成整个树节点界面
            nodes = CreateCategoryNodeEntities(template, firstItem);

            // 筛选权限
            OperatePermissionFilter(nodes, template.OperatePermission);

            return nodes;
        }

        /// <summary>
        /// 筛选权限
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="permission"></param>
        private static void OperatePermissionFilter(ICollection<UIPageNodeEntity> nodes, TemplateOperatePermission permission)
        {
            // ALL keeps the whole tree, so no node is visited.
            if (permission == TemplateOperatePermission.ALL)
            {
                return;
            }

            // idx moves forward only when a node is kept. After a Remove the next node slides into
            // the same index, and a fresh ToList() snapshot is taken on each pass. For example,
            // with [A, B, C], removing B at index 1 leaves C to be checked at index 1.
            for (int idx = 0; idx < nodes.ToList().Count;)
            {
                var node = nodes.ToList()[idx];

                // Children are filtered first, depth-first. A parent whose children were all
                // removed is dropped as well, while a node that started with no children is judged
                // only by its Tag.
                if (node.Nodes != null && node.Nodes.Any())
                {
                    OperatePermissionFilter(node.Nodes, permission);

                    if (!node.Nodes.Any())
                    {
                        nodes.Remove(node);
                        continue;
                    }
                }

                if (node.Tag != null)
                {
                    // A page node survives only if at least one of its groups fits the permission:
                    // PermissionType 0 for CUSTOMER_PERMISSION, 1 for TECHNICAL_PERMISSION. Any
                    // other permission value besides ALL matches no group, so every tagged node is
                    // removed.
                    if (!node.Tag.Groups.Any(
                        group =>
                        (TemplateOperatePermission.CUSTOMER_PERMISSION == permission && group.PermissionType == 0)
                        || (TemplateOperatePermission.TECHNICAL_PERMISSION == permission && 1 == group.PermissionType)))
                    {
                        nodes.Remove(node);
                        continue;
                    }
                }

                idx++;
            }
        }

        /// <summary>
        /// 创建目录树节点集合
        /// </summary>
        /// <param name="categorys"></param>
        /// <param name="fatherPath">父级路径</param>
        /// <returns></returns>
        public static ICollection<UIPageNodeEntity> CreateCategoryNodeEntities(TemplateBase template, IEnumerable<DbUiCategory> categorys, string fatherPath = "")
        {
            var nodes = new List<UIPageNodeEntity>() as ICollection<UIPageNodeEntity>;
            // Categories are visited in ascending Index order, and each one that is not hidden
            // adds one node to the returned collection.
            categorys.OrderBy(x => x.Index).ToList().ForEach(
                    x =>
                    {
                        SetSubNodeEntities(template, fatherPath, nodes, x);
                    });

            return nodes;
        }

        /// <summary>
        /// Adds a node for the category, fills it with nested child categories and then with its
        /// pages. A category that DisplayServer hides for this model, RCDB version and product type
        /// gets no node, and neither do its children.
        /// </summary>
        private static void SetSubNodeEntities(TemplateBase template, string fatherPath, ICollection<UIPageNodeEntity> nodes, DbUiCategory x)
        {
            ProductType productType = ProductType.TV;
            Enum.TryParse<ProductType>(template.Type.ToUpper(), out productType);
            if (DisplayServer.Instance.UiCategoryIsNeedToHide(x, template.ModelNumber, template.RcdbVersion, (int)productType))
            {
                return;
            }

            //父 
            var catalog = new UIPageNodeEntity();
            // The shown name follows the current UI language, and the page matching below compares
            // names in the same language.
            catalog.Name = LanguageSetting.CurrentLanguage == Language.CN ? x.NameCn : x.NameEn;
            if (string.IsNullOrWhiteSpace(fatherPath))
            {
                catalog.Path = catalog.Name;
            }
            else
            {
                catalog.Path = string.Format(searchUrlFilter, fatherPath, catalog.Name);
            }
            nodes.Add(catalog);
            //子目录
            if (x.ChildCategories != null && x.ChildCategories.Any())
            {
                // The child categories receive this category's Name as their parent prefix.
                foreach (UIPageNodeEntity childNode in CreateCategoryNodeEntities(
                                                        template,
                                                        x.ChildCategories,
                                                        catalog.Name))
                {
                    catalog.Nodes.Add(childNode);
                }
            }

            //子界面
            List<DbUiPage> childPages = new List<DbUiPage>();
            // Pages come from UIConfigManager rather than x.Pages and are added after the child
            // categories.
            childPages.AddRange(UIConfigManager.Instance.GetCategoryUiPages(x));
            childPages.ForEach(t =>
            {

                if (DisplayServer.Instance.UiPageIsNeedToHide(t, template.ModelNumber, template.RcdbVersion, (int)productType))
                {
                    return;
                }

                var node = new UIPageNodeEntity();
                var parent = t.Parent as DbUiCategory;
                string parentNameCn = (LanguageSetting.CurrentLanguage == Language.CN) ? parent.NameCn : parent.NameEn;

                // A page is attached only when its parent category's display name equals this
                // node's name, so pages whose parent name differs are skipped.
                if (parentNameCn == catalog.Name)
                {
                    node.Name = (LanguageSetting.CurrentLanguage == Language.CN) ? t.NameCn : t.NameEn;
                    node.Tag = t;
                    node.Path = string.Format(searchUrlFilter, catalog.Path, node.Name);

                    if (t.Groups != null && t.Groups.Count != 0)
                    {
                        // Only the page's first group can add row child nodes.
                        SetChildUiPageNodes(template, node, t.Groups[0]);
                    }
                    catalog.Nodes.Add(node);
                }
            });
        }

        /// <summary>
        /// The root itself gets no node. Its pages, in Index order, become top-level nodes first,
        /// and its child categories, in Index order, follow them in the same collection.
        /// </summary>
        public static ICollection<UIPageNodeEntity> CreateCategoryNodeEntities(TemplateBase template, DbUiCategory root)
        {
            var nodes = new List<UIPageNodeEntity>() as ICollection<UIPageNodeEntity>;

            if (root.Pages != null)
            {
                root.Pages.OrderBy(x => x.Index).ToList().ForEach(
                        p =>
                        {
                            SetPageNodeEntities(template, nodes, p);
                        });
            }
            if (root.ChildCategories != null)
            {
                root.ChildCategories.OrderBy(x => x.Index).ToList().ForEach(
                        x =>
                        {
                            SetCategoryNodeEntities(template, nodes, x);
                        });
            }

            return nodes;
        }

        /// <summary>
        /// Builds a category node and its full subtree. Nested categories get their parent's full
        /// Path as prefix, so three levels give "A &gt; B &gt; C". Nested children are added in
        /// their stored order, without sorting by Index. For model S35U1B7, a category whose name
        /// contains "DMR" is shown under the localized DigitalSetting text.
        /// </summary>
        private static void SetCategoryNodeEntities(TemplateBase template, ICollection<UIPageNodeEntity> nodes, DbUiCategory x, string fatherPath = "")
        {
            ProductType productType = ProductType.TV;
            Enum.TryParse<ProductType>(template.Type.ToUpper(), out productType);
            if (DisplayServer.Instance.UiCategoryIsNeedToHide(x, template.ModelNumber, template.RcdbVersion, (int)productType))
            {
                return;
            }

            //父 
            var catalog = new UIPageNodeEntity();
            catalog.Name = (LanguageSetting.CurrentLanguage == Language.CN) ? x.NameCn : x.NameEn;

            if (string.IsNullOrWhiteSpace(fatherPath))
            {
                catalog.Path = catalog.Name;
            }
            else
            {
                catalog.Path = string.Format(searchUrlFilter, fatherPath, catalog.Name);
            }

            // The rename replaces both Name and Path with the same text after the path was built,
            // so this node's path loses any parent prefix. Its children then use that text as
            // their prefix.
            if (ModelNumberHelper.IsS35U1B7(template.ModelNumber) && catalog.Name.Contains("DMR"))
            {
                catalog.Name = LanguagePackage.FindKey("DigitalSetting");
                catalog.Path = LanguagePackage.FindKey("DigitalSetting");
            }
            nodes.Add(catalog);

            //子目录
            if (x.ChildCategories != null && x.ChildCategories.Any())
            {
                foreach (DbUiCategory child in x.ChildCategories)
                {
                    // Children are added to this node's Nodes and not to the caller's collection.
                    SetCategoryNodeEntities(template, catalog.Nodes, child, catalog.Path);
                }
            }

            //子界面
            List<DbUiPage> childPages = new List<DbUiPage>();
            childPages.AddRange(UIConfigManager.Instance.GetCategoryUiPages(x));
            childPages.ForEach(t =>
            {

                if (DisplayServer.Instance.UiPageIsNeedToHide(t, template.ModelNumber, template.RcdbVersion, (int)productType))
                {
                    return;
                }

                var node = new UIPageNodeEntity();
                var parent = t.Parent as DbUiCategory;
                string parentNameCn = (LanguageSetting.CurrentLanguage == Language.CN) ? parent.NameCn : parent.NameEn;

                // The same DMR rename is applied to the page's parent name so that it still equals
                // the renamed catalog.Name and the page is not dropped by the comparison below.
                if (ModelNumberHelper.IsS35U1B7(template.ModelNumber) && parentNameCn.Contains("DMR"))
                {
                    parentNameCn = LanguagePackage.FindKey("DigitalSetting");
                }
                // The match is by display name in the current language, as in SetSubNodeEntities.
                if (parentNameCn == catalog.Name)
                {
                    node.Name = (LanguageSetting.CurrentLanguage == Language.CN) ? t.NameCn : t.NameEn;
                    node.Tag = t;
                    node.Path = string.Format(searchUrlFilter, catalog.Path, node.Name);

                    if (t.Groups != null && t.Groups.Count != 0)
                    {
                        SetChildUiPageNodes(template, node, t.Groups[0]);
                    }
                    catalog.Nodes.Add(node);
                }
            });
        }

        /// <summary>
        /// Creates one page node unless DisplayServer hides the page. When fatherPath is empty,
        /// Path is just the page name, which is the case for every call from the root overload.
        /// </summary>
        private static void SetPageNodeEntities(TemplateBase template, ICollection<UIPageNodeEntity> nodes, DbUiPage t, string fatherPath = "")
        {
            ProductType productType = ProductType.TV;
            Enum.TryParse<ProductType>(template.Type.ToUpper(), out productType);
            if (DisplayServer.Instance.UiPageIsNeedToHide(t, template.ModelNumber, template.RcdbVersion, (int)productType))
            {
                return;
            }

            var node = new UIPageNodeEntity();
            node.Name = (LanguageSetting.CurrentLanguage == Language.CN) ? t.NameCn : t.NameEn;
            node.Tag = t;
            if (fatherPath == "")
            {
                node.Path = node.Name;
            }
            else
            {
                node.Path = string.Format(searchUrlFilter, fatherPath, node.Name);
            }

            // Pages containing "DMR" on model S35U1B7 get the DigitalSetting name and path, the
            // same rename categories receive.
            if (ModelNumberHelper.IsS35U1B7(template.ModelNumber) && node.Name.Contains("DMR"))
            {
                node.Name = LanguagePackage.FindKey("DigitalSetting");
                node.Path = LanguagePackage.FindKey("DigitalSetting");
            }

            // Row child nodes are built from the page's first group only, after Name and Path are
            // final, because the children's paths start from this node's Path.
            if (t.Groups != null && t.Groups.Count != 0)
            {
                SetChildUiPageNodes(template, node, t.Groups[0]);
            }

            nodes.Add(node);
        }

        /// <summary>
        /// 设置界面树子节点
        /// </summary>
        /// <param name="parentDbUiPageNode"></param>
        /// <param name="UiGroupTemplate"></param>
        public static void SetChildUiPageNodes(TemplateBase template, UIPageNodeEntity parentDbUiPageNode, DbUiGroup UiGroupTemplate)
        {
            #region 添加和删除对象相关代码
            if (UiGroupTemplate != null
                && UiGroupTemplate.Type == GroupType.表格区 &&
                SpecialParamCenter.IsRowNodeTableBlock(UiGroupTemplate.BlockId))
            {
                int blockId = UiGroupTemplate.BlockId;
                //找到对应的表格块
                TableParam templatParam = BlockDataFactory.Instance.FindBlockData(blockId, template, false).Table;
                templatParam.Name = UiGroupTemplate.GetName();
                ObservableCollection<RowItemParam> rowItems = templatParam.RowParams;

                if (rowItems != null && rowItems.Count != 0)
                {
                    for (int rowNum = 0; rowNum < rowItems.Count; rowNum++)
                    {
                        // 创建子界面树节点
                        UIPageNodeEntity childUiPageNode = CreatUIpageNode(UiGroupTemplate, rowItems[rowNum], templatParam);
                        // For an aliased block, the row is named by the mapped parameter's value.
                        // For other blocks, the 1-based row number is appended to the name from
                        // CreatUIpageNode, so a group named "Input" gives "Input1", "Input2".
                        if (RowItemAliesId.ContainsKey(blockId))
                        {
                            int curParamId = RowItemAliesId[blockId];
                            ParamBase param = rowItems[rowNum].GetParamByParamId(curParamId);
                            // An empty alias value falls back to the 1-based row number, so an
                            // unnamed third row shows "3".
                            childUiPageNode.Name = param.Value == "" ? (rowNum + 1).ToString() : param.Value;

                        }
                        else
                        {
                            childUiPageNode.Name += (rowNum + 1).ToString();
                        }
                        // The path is set here because CreatUIpageNode leaves it empty.
                        childUiPageNode.Path = string.Format(searchUrlFilter, parentDbUiPageNode.Path, childUiPageNode.Name);

                        // 加入父节点对象
                        childUiPageNode.ParentNode = parentDbUiPageNode;

                        // 界面树增加子界面树节点
                        parentDbUiPageNode.Nodes.Add(childUiPageNode);
                    }
                }
                #endregion
            }
        }


        /// <summary>
        /// 建立子界面树节点
        /// </summary>
        /// <param name="group"></param>
        /// <param name="rowItemParam"></param>
        /// <param name="curTable"></param>
        /// <returns></returns>
        public static UIPageNodeEntity CreatUIpageNode(DbUiGroup group, RowItemParam rowItemParam, TableParam curTable)
        {
            var pageEntity = new UIPageNodeEntity();
            var pageNode = new DbUiPage();

            #region 给界面添加分组信息
            if (group.ChildGroups != null && group.ChildGroups.Count != 0)//获取显示数据列表
            {
                // Only child groups of the same type as the first child group are copied, as
                // returned by GetChildGroups.
                foreach (DbUiGroup groupTenplate in group.GetChildGroups(group.ChildGroups[0].Type))
                {
                    var item = new DbUiGroup();
                    item.GetData(groupTenplate);
                    // Each copy is retyped to GroupType.一般区 so that the row's page lists the
                    // fields as a plain group rather than another table.
                    item.Type = GroupType.一般区;
                    pageNode.Groups.Add(item);
                }
            }
            #endregion

            pageEntity.Name = group.GetName();
            //如果为空
            if (pageEntity.Name == "")
            {
                if (curTable != null && curTable.RowParams != null)
                {
                    var index = curTable.RowParams.IndexOf(rowItemParam);
                    if (index >= 0)
                    {
                        pageEntity.Name = (index + 1).ToString();
                    }
                }
            }
            pageEntity.Path = string.Empty;
            pageEntity.Tag = pageNode;
            pageEntity.NodeRowItem = rowItemParam;

            return pageEntity;
        }

        /// <summary>
        /// 添加节点
        /// </summary>
        public static void SendAddNodeMsg(TableParam curTable, RowItemParam curRowItem, DbUiGroup CurrentUiGroup, int CurTableCount)
        {
            //表格组才会生成相信对话框
            if (!SpecialParamCenter.IsRowNodeTableBlock(CurrentUiGroup.BlockId))
            {
                return;
            }
            // The current group is passed as both the source of block id and names and the source
            // of child groups.
            var firstGroup = GetRowGroup(CurrentUiGroup, curRowItem, CurrentUiGroup, CurTableCount);

            Messenger.Default.Send(new Tuple<DbUiGroup, string, RowItemParam, TableParam>(
                                                                        firstGroup,
                                                                        CurrentUiGroup.GetName(),
                                                                        curRowItem,
                                                                        curTable),
                                    1048600);
        }

        public static void SendAddNodesMsg(List<RowItemParam> curRowItems, TableParam curTable, DbUiGroup CurrentUiGroup, int CurTableCount)
        {
            //表格组才会生成相信对话框
            if (!SpecialParamCenter.IsRowNodeTableBlock(CurrentUiGroup.BlockId))
            {
                return;
            }
            // Each row is sent as a separate add message, and all of them use the same
            // CurTableCount.
            curRowItems.ForEach(
                row =>
                {
                    SendAddNodeMsg(curTable, row, CurrentUiGroup, CurTableCount);
                });
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        public static void SendDeleteNodesMsg(List<int> deleteIndexs, DbUiGroup CurrentUiGroup)
        {
            //表格组才会生成相信对话框
            if (!SpecialParamCenter.IsRowNodeTableBlock(CurrentUiGroup.BlockId))
            {
                return;
            }

            // All deletions go in one message of (group name, row index) pairs under token
            // 1048601. An empty index list still sends an empty list.
            var deleteNodeMsgs = new List<Tuple<string, int>>();
            deleteIndexs.ForEach(
                x =>
                {
                    var nodeMsg = new Tuple<string, int>(CurrentUiGroup.GetName(), x);
                    deleteNodeMsgs.Add(nodeMsg);
                });

            Messenger.Default.Send<List<Tuple<string, int>>>(deleteNodeMsgs, 1048601);
        }

        /// <summary>
        /// 编辑节点
        /// </summary>
        public static void SendEditeNodeMsg(int editeIdx, DbUiGroup CurrentUiGroup)
        {
            //表格组才会生成相信对话框
            if (!SpecialParamCenter.IsRowNodeTableBlock(CurrentUiGroup.BlockId))
            {
                return;
            }
            // The edit request carries the group name and row index under token 1048602.
            var eedit = new Tuple<string, int>(CurrentUiGroup.GetName(), editeIdx);
            Messenger.Default.Send<Tuple<string, int>>(eedit, 1048602);
        }

        /// <summary>
        /// 节点重命名
        /// </summary>
        /// <param name="editeIdx"></param>
        /// <param name="newName"></param>
        public static void SendNodeReNameMsg(int editeIdx, string newName, DbUiGroup CurrentUiGroup)
        {
            //表格组才会生成相信对话框
            if (!SpecialParamCenter.IsRowNodeTableBlock(CurrentUiGroup.BlockId))
            {
                return;
            }
            var idx = new Tuple<string, int>(CurrentUiGroup.GetName(), editeIdx);
            // An empty new name falls back to the 1-based position, so index 2 is renamed "3".
            if (newName == "")
            {
                newName = (editeIdx + 1).ToString();
            }
            var edit = new Tuple<Tuple<string, int>, string>(idx, newName);
            // Both rename overloads send the same (group name, index) and name shape under token
            // 1048604.
            Messenger.Default.Send<Tuple<Tuple<string, int>, string>>(edit, 1048604);
        }
        /// <summary>
        /// Takes the parent name and block id directly for callers that have no DbUiGroup, and
        /// otherwise behaves like the overload above.
        /// </summary>
        public static void SendNodeReNameMsg(int editeIdx, string newName, string parentName, int blockId)
        {
            //表格组才会生成相信对话框
            if (!SpecialParamCenter.IsRowNodeTableBlock(blockId))
            {
                return;
            }
            var idx = new Tuple<string, int>(parentName, editeIdx);
            if (newName == "")
            {
                newName = (editeIdx + 1).ToString();
            }
            var edit = new Tuple<Tuple<string, int>, string>(idx, newName);
            Messenger.Default.Send<Tuple<Tuple<string, int>, string>>(edit, 1048604);
        }

        /// <summary>
        /// 节点移动
        /// </summary>
        /// <param name="curidx"></param>
        /// <param name="moveMode"></param>
        public static void MoveNodeMsg(string parentName, int curidx, int moveMode,int blockId)
        {
            //表格组才会生成相信对话框
            if (!SpecialParamCenter.IsRowNodeTableBlock(blockId))
            {
                return;
            }
            // The parent name, the current index and moveMode are sent under token 1048603;
            // moveMode is passed through unchanged here.
            var edit = new Tuple<string, Tuple<int, int>>(parentName, new Tuple<int, int>(curidx, moveMode));
            Messenger.Default.Send(edit, 1048603);
        }

        /// <summary>
        /// Builds the group shown for a newly added row from copies of CurrentUiGroup's child
        /// groups. An aliased block takes both NameCn and NameEn from the mapped parameter, even
        /// when it is empty, and leaves NamePt unset. Otherwise each non-empty language name gets
        /// CurTableCount + 1 appended, so "Source" with 2 existing rows becomes "Source3".
        /// </summary>
        public static DbUiGroup GetRowGroup(DbUiGroup group, RowItemParam rowItemParam, DbUiGroup CurrentUiGroup, int CurTableCount)
        {
            // The row count before adding plus one is the new row's 1-based number.
            int countBeforeAdd = CurTableCount + 1;
            DbUiGroup firstGroup = new DbUiGroup();
            firstGroup.CopyGroups(CurrentUiGroup.ChildGroups);
            int blockID = group.BlockId;
            if (RowItemAliesId.ContainsKey(blockID))
            {
                int curParamId = RowItemAliesId[blockID];
                ParamBase param = rowItemParam.GetParamByParamId(curParamId);
                firstGroup.NameCn = param.Value;
                firstGroup.NameEn = param.Value;
            }
            else
            {
                if (group.NameCn != null && group.NameCn != string.Empty)
                {
                    firstGroup.NameCn = string.Format("{0}{1}", group.NameCn, countBeforeAdd);
                }
                if (group.NameEn != null && group.NameEn != string.Empty)
                {
                    firstGroup.NameEn = string.Format("{0}{1}", group.NameEn, countBeforeAdd);
                }
                if (group.NamePt != null && group.NamePt != string.Empty)
                {
                    firstGroup.NamePt = string.Format("{0}{1}", group.NamePt, countBeforeAdd);
                }
            }

            return firstGroup;
        }

        /// <summary>
        /// Adds or replaces the parameter id used to name rows of a block. An existing entry with
        /// the same value is left as it is, so the result equals setting RowItemAliesId[blockID] to
        /// nodeNameID. The change affects later tree builds and GetRowGroup calls, not nodes that
        /// already exist.
        /// </summary>
        public static void ChangeRowItemAliesId(int blockID, int nodeNameID)
        {
            if (RowItemAliesId.ContainsKey(blockID) && RowItemAliesId[blockID] != nodeNameID)
            {
                RowItemAliesId[blockID] = nodeNameID;
            }
            else if (!RowItemAliesId.ContainsKey(blockID))
            {
                RowItemAliesId.Add(blockID, nodeNameID);
            }
        }
    }
}
