/*
 * Three Lorbeno complex link rules. Two of them (link types 4247 and 4248) pass their work to one
 * shared helper, TMODMOFolderHierarchyRelationRule. The helper reads a folder table's ID and
 * father-ID columns, builds a parent tree under a synthetic "None" root, and gives each row only
 * the father choices that keep the tree at most two folder levels deep. The third rule (link type
 * 4245) runs on the first pass with null args. It makes sure the dynamic scan list table has an
 * entry and locks that table's editing flags.
 */
using System;
using System.Linq;
using WELRITO.Config;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using WELRITO.DataManager;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Controls;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// TMO父子文件夹结构关系表复杂关系规则
    /// </summary>
    public class DRANONOFolderHierarchyRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取Link2复杂规则对应的产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        /// <summary>
        /// 获取Link2复杂规则对应的Type
        /// </summary>
        /// <returns>Type</returns>
        public override int GetLinkType()
        {
            // 4247 is the only value that sets this rule apart from
            // DMOFolderHierarchyRelationRule, which returns 4248 and delegates the same way.
            return 4247;
        }

        /// <summary>
        /// DRANONO and DMO share this logic and differ only in link type.
        /// </summary>
        TMODMOFolderHierarchyRelationRule relationRule = new TMODMOFolderHierarchyRelationRule();

        /// <summary>
        /// 被动参数控制规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation">激活项关系配置</param>
        /// <param name="currentParam">当前激活参数</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // This rule only passes its arguments through, so it returns the helper's result,
            // which is null whenever the helper skips the call.
            return relationRule.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template);
        }
    }

    /// <summary>
    /// DMO父子文件夹结构关系表复杂关系规则
    /// </summary>
    public class DMOFolderHierarchyRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取Link2复杂规则对应的产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        /// <summary>
        /// 获取Link2复杂规则对应的Type
        /// </summary>
        /// <returns>Type</returns>
        public override int GetLinkType()
        {
            return 4248;
        }

        /// <summary>
        /// The helper has constants but no instance fields, so keeping a separate instance per rule
        /// changes nothing between calls.
        /// </summary>
        TMODMOFolderHierarchyRelationRule relationrule = new TMODMOFolderHierarchyRelationRule();

        /// <summary>
        /// 被动参数控制规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation">激活项关系配置</param>
        /// <param name="currentParam">当前激活参数</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            return relationrule.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template);
        }
    }

    /// <summary>
    /// Shared folder logic: it rebuilds the parent tree from table rows and narrows each row's
    /// father-ID choices.
    /// </summary>
    public class TMODMOFolderHierarchyRelationRule
    {
        /// <summary>
        /// One folder row in the tree, or the synthetic root that all parentless rows hang under.
        /// </summary>
        private class FolerNode
        {
            public FolerNode Father;
            /// <summary>
            /// Depth counted by following Father links up to the root: the root is 0, its direct
            /// children 1 and their children 2.
            /// </summary>
            public int GetFatherHierarchyNumber()
            {
                if (Father == null)
                {
                    return 0;
                }
                else
                {
                    return Father.GetFatherHierarchyNumber() + 1;
                }
            }

            /// <summary>
            /// Height of the subtree below this node: a leaf is 0, a node with only leaf children
            /// is 1, and so on along the longest path down.
            /// </summary>
            public int GetChildrenHierarchyNumber()
            {
                if (!Children.Any())
                {
                    return 0;
                }

                int maxValue = 0;
                foreach (FolerNode node in Children)
                {
                    int number = node.GetChildrenHierarchyNumber();
                    if (number > maxValue)
                    {
                        maxValue = number;
                    }
                }

                return maxValue + 1;
            }

            /// <summary>
            /// Pre-order list of all descendants, excluding the node itself: for root→A→A1 plus
            /// root→B it gives A, A1, B.
            /// </summary>
            public List<FolerNode> GetAllPosteritv()
            {
                List<FolerNode> list = new List<FolerNode>();
                foreach (FolerNode node in Children)
                {
                    list.Add(node);
                    list.AddRange(node.GetAllPosteritv());
                }

                return list;
            }



            /// <summary>
            /// The value parsed from the folder-ID cell; the synthetic root keeps -1.
            /// </summary>
            public int ID = -1;
            public int FatherID = -1;
            public List<FolerNode> Children = new List<FolerNode>();
            public string Name = string.Empty;
            /// <summary>
            /// The row's position in TableParams, used later to find and write that row's father-ID
            /// cell.
            /// </summary>
            public int Index = -1;
        }

        /// <summary>
        /// Key of the "None" choice, meaning the folder has no father.
        /// </summary>
        private const int NoneValue = -1;
        /// <summary>
        /// A row may move under a candidate only if the candidate's depth plus the row's subtree
        /// height stays below 2, which limits folders to two levels.
        /// </summary>
        private const int MaxChildrenHierarchyNumber = 2;
        public ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any() ||
               passivityParamBases == null || !passivityParamBases.Any() || relation == null
               || template == null)
            {
                return null;
            }

            // The Index 0 configuration names the father-ID parameter and Index 1 the folder-ID
            // parameter; both columns are taken from the block of the folder-ID parameter.
            InitiativeParam fatherFolderIdConfig = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0);
            InitiativeParam folderIdConfig = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1);

            BlockData block = BlockDataFactory.Instance.FindBlockData(folderIdConfig.BlockId, template, false);
            if (block == null || block.Table2D == null)
            {
                return null;
            }

            // Column positions inside each row's AttachedData, matched by parameter id against the
            // table's attach-data template.
            int folderIdParamIndex = block.Table2D.AttachDataTemplate.FindIndex(x => x.Id == folderIdConfig.ParamId);
            int fatherFolderIdParamIndex = block.Table2D.AttachDataTemplate.FindIndex(x => x.Id == fatherFolderIdConfig.ParamId);

            // The tree is rebuilt only on the first pass (null args), on row add or delete and on
            // value change; any other args type returns null.
            if (args == null || args is AddTableArgs || args is DeleteTableArgs || args is ValueChangedArgs)
            {
                // The tree must exist before the update, because the update reads each node's
                // depth and height from it.
                FolerNode root = GetFolerNodes(block.Table2D, folderIdParamIndex, fatherFolderIdParamIndex);
                UpdateFatherFolerParam(block.Table2D, fatherFolderIdParamIndex, root);
                return passivityParamBases;
            }

            return null;
        }

        private void UpdateFatherFolerParam(Table2dParam table2d, int fatherFolderIdParamIndex, FolerNode root)
        {
            // The list excludes the synthetic root, so depths in it start at 1.
            List<FolerNode> folerNodeList = root.GetAllPosteritv();
            // Groups nodes by depth, so candidates can be picked per level.
            Dictionary<int, List<FolerNode>> fatherHierarchyNumberList = new Dictionary<int, List<FolerNode>>();
            foreach (FolerNode folerNode in folerNodeList)
            {
                int number = folerNode.GetFatherHierarchyNumber();
                if (!fatherHierarchyNumberList.ContainsKey(number))
                {
                    fatherHierarchyNumberList.Add(number, new List<FolerNode>());
                }

                fatherHierarchyNumberList[number].Add(folerNode);
            }

            foreach (FolerNode folerNode in folerNodeList)
            {
                SortedDictionary<string, string> dict1 = new SortedDictionary<string, string>();
                // "-1" is seeded first, so "None" (the root's name) is always a choice.
                dict1.Add(NoneValue.ToString(), root.Name);

                ParamBase ParentIDParam=table2d.TableParams[folerNode.Index].AttachedData[fatherFolderIdParamIndex];

                // Example: a leaf (height 0) accepts depth-1 folders, since 1+0<2, but not depth-2
                // ones. A folder with children (height 1) needs a depth below 1, and no listed
                // node has depth 0, so it only gets "None".
                int hierarchyNumber = folerNode.GetChildrenHierarchyNumber();

                //等于-1是父文件夹的父节点
                var ItemNodes = fatherHierarchyNumberList.Where(p => (p.Key+hierarchyNumber)<MaxChildrenHierarchyNumber).SelectMany(p => p.Value).ToList();

                // Removing the row itself stops a top-level leaf from choosing itself as father.
                ItemNodes.Remove(folerNode);

                foreach (FolerNode node in ItemNodes)
                {
                    // Add throws if two candidates share an ID, or if an ID is -1, because the key
                    // already exists.
                    dict1.Add(node.ID.ToString(), node.Name);
                }

                // SortedDictionary orders the keys as text, which would put "10" before "2";
                // re-sorting with int.Parse gives -1, 2, 10.
                IOrderedEnumerable<KeyValuePair<string, string>> orderedPairs = dict1.OrderBy(entry => int.Parse(entry.Key));
               Dictionary<string, string> filterRepeatDictionary = orderedPairs.ToDictionary(pair => pair.Key, pair => pair.Value);


               // The candidate map goes to the row's father-ID cell through SetRange.
               ParentIDParam.SetRange(filterRepeatDictionary, true);

                // If the current father is no longer a candidate, for example because it now has
                // children or its row is gone, the cell falls back to "-1".
                if (!dict1.ContainsKey(ParentIDParam.Value))
                {
                    ParentIDParam.SetRamValue(NoneValue.ToString(), false);
                }
            }
        }

        /// <summary>
        /// Builds one node per table row, links the nodes by FatherID and returns the synthetic
        /// root.
        /// </summary>
        private FolerNode GetFolerNodes(Table2dParam table2d, int folderIdParamIndex, int fatherFolderIdParamIndex)
        {
            List<FolerNode> list = new List<FolerNode>();
            for (int i = 0; i < table2d.TableParams.Count; i++)
            {
                TableParam param = table2d.TableParams[i];
                // Both the ID and father-ID cells must hold integer text; int.Parse throws
                // otherwise.
                int ID = int.Parse(param.AttachedData[folderIdParamIndex].Value);

                FolerNode hierarchy = new FolerNode();
                hierarchy.ID = ID;
                hierarchy.Name = param.Name;
                hierarchy.Index = i;


                int fatherID = int.Parse(param.AttachedData[fatherFolderIdParamIndex].Value);
                hierarchy.FatherID = fatherID;
                list.Add(hierarchy);
            }


            // Each node is compared with every other node, so the linking step grows with the
            // square of the row count.
            foreach (var element in list)
            {
                List<FolerNode> hierarchyNodeList = list.Where(p => p.FatherID == element.ID).ToList();
                foreach (FolerNode child in hierarchyNodeList)
                {
                    child.Father = element;
                    element.Children.Add(child);
                }
            }
            // The root keeps ID -1, matching the "None" key used in the update.
            FolerNode tatolRoot = new FolerNode();
            tatolRoot.Name=LanguagePackage.FindKey("None");
            // Rows whose father was not found become top-level folders. Rows whose father chain
            // loops back on itself never get here, so they are left out of the update.
            foreach (FolerNode folerNode in list)
            {
                if (folerNode.Father == null)
                {
                    if (folerNode.FatherID != NoneValue)
                    {
                        // Only the node is changed here; the table cell is reset later, when its
                        // stale father ID is missing from the candidates.
                        folerNode.FatherID = NoneValue;
                    }
                    tatolRoot.Children.Add(folerNode);
                }
            }

            return tatolRoot;
        }
    }

    /// <summary>
    /// TMO动态扫描列表和TMO静态扫描列表的复杂关系
    /// </summary>
    public class DRANONODynFolderDynScanListStaticFolderRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取Link2复杂规则对应的产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        /// <summary>
        /// 获取Link2复杂规则对应的Type
        /// </summary>
        /// <returns>Type</returns>
        public override int GetLinkType()
        {
            // The link type 4245 binds this rule to its static and dynamic scan list relation.
            return 4245;
        }

        /// <summary>
        /// Returns true if any table entry already has the given name; a block without a Table2D
        /// gives false.
        /// </summary>
        private bool HasExistName(BlockData blockdata, string name)
        {
            if (blockdata.Table2D == null)
                return false;
            foreach (TableParam param in blockdata.Table2D.TableParams)
            {
                if (param.Name == name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Restores the first entry named aftername to its PrevName. A null block, an empty table
        /// or no match leaves everything unchanged.
        /// </summary>
        private void ResetTableName(BlockData bd, string aftername)
        {
            if (bd != null)
            {
                if (bd.Table2D.TableParams.Any())
                {
                    TableParam param = bd.Table2D.TableParams.FirstOrDefault(tb => tb.Name == aftername);
                    if (param != null)
                    {
                        param.Name = param.PrevName;
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// 被动参数控制规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation">激活项关系配置</param>
        /// <param name="currentParam">当前激活参数</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Same guard as the folder helper: missing collections, relation or template return
            // null.
            if (initiativeParamBases == null || !initiativeParamBases.Any() ||
               passivityParamBases == null || !passivityParamBases.Any() || relation == null
               || template == null)
            {
                return null;
            }

            // Null args marks the first pass, when the dynamic scan list table is set up.
            if (args == null)
            {
                // The Index 2 initiative parameter points to the dynamic scan list block.
                BlockData DynScanlistBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template, false);

                // An empty table gets one entry named "Dynamic Scan List", so the loop below
                // always has at least one entry to lock.
                if (!DynScanlistBlock.Table2D.TableParams.Any())
                {
                    DynScanlistBlock.Table2D.AddPage(true).Name = "Dynamic Scan List";
                }

                Table2dParam DynScanListTable2d = DynScanlistBlock.Table2D;
                // The table stays editable, but its entries cannot be moved, added or deleted.
                DynScanListTable2d.IsAllowEdit = true;
                DynScanListTable2d.CanMove = false;
                DynScanListTable2d.CanAddPage = false;
                DynScanListTable2d.CanDeletePage = false;
                foreach (TableParam param in DynScanListTable2d.TableParams)
                {
                    param.CanUpdateRow = false;
                    param.CanMove = false;
                    param.CanAdd = false;
                    param.CanBatchAdd = false;
                    param.CanCustomAdd = false;
                    // Within each entry, rows can only be deleted: update, move and all add modes
                    // are off.
                    param.CanDelete = true;
                }
            }
            else if (args is ValueChangedArgs)
            {
                /*Clock 头改变区域内,没有该信息来源静态扫描列表输入块和动态扫描列表输入块的联动关系*/
                BlockData StaticScanlistoutBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);

                BlockData DynamicScanListBlockinData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).BlockId, template, false);

                BlockData PassivityBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template, false);
            }
            // Every call that passes the guard returns the passive collection it was given,
            // whatever the args type.
            return passivityParamBases;
        }
    }


}
