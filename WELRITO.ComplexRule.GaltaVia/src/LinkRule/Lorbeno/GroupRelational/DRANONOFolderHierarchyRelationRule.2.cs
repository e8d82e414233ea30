/*
 * Keeps a folder table consistent: each page of the table is a folder with its own id and its
 * parent folder's id. The two exported folder rules differ only in their link type number, and
 * both pass the work to one helper. The helper builds a tree from the pages, attaches pages
 * without a found parent to a synthetic root, and groups the nodes by depth. It then writes each
 * page's allowed parent choices into that page's parent-id parameter and resets any value that is
 * no longer offered. The third exported rule sets the edit flags of a scan-list table when it is
 * called with null args.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.ComplexRule;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// MEF exports the class under this handle as a ComlpexRuleBase, and the framework finds the
    /// rule through that export.
    /// </summary>
    [Export(ComplexRuleHandle.DRANONO_DYN_FOLDER_HIERARCHY_RELATION_RULE, typeof(ComlpexRuleBase))]
    public class DRANONOFolderHierarchyRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// The helper has no fields, so it carries no state from one call to the next.
        /// </summary>
        private readonly TMODMOFolderHierarchyRelationRule relationRule = new TMODMOFolderHierarchyRelationRule();

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LORBENO;
        }

        public override int GetLinkType()
        {
            return 4247;
        }

        protected override ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            return relationRule.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template);
        }
    }

    [Export(ComplexRuleHandle.DMO_DYN_FOLDER_HIERARCHY_RELATION_RULE, typeof(ComlpexRuleBase))]
    public class DMOFolderHierarchyRelationRule : ComlpexRuleBase
    {

        private readonly TMODMOFolderHierarchyRelationRule relationrule = new TMODMOFolderHierarchyRelationRule();
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LORBENO;
        }

        public override int GetLinkType()
        {
            // This number is the only difference from the rule above, which returns 4247.
            return 4248;
        }
        protected override ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            return relationrule.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template);
        }
    }


    public class TMODMOFolderHierarchyRelationRule
    {
        /// <summary>
        /// Marks an unset id or "no parent", and is also the key of the root's "None" entry in
        /// every choice list.
        /// </summary>
        private const int NoneValue = -1;
        /// <summary>
        /// A node may appear as a parent choice only when its depth plus the edited node's subtree
        /// height is below this value.
        /// </summary>
        private const int MaxChildrenHierarchyNumber = 2; 

        /// <summary>
        /// Holds one table page in memory; Index is the page's position in TableParams and is used
        /// to write results back to that page.
        /// </summary>
        private class FolerNode
        {
            #region 成员
            public int ID = NoneValue;

            public int FatherID = NoneValue;

            public FolerNode Father;

            public List<FolerNode> Children = new List<FolerNode>();

            public string Name = string.Empty;

            public int Index = NoneValue;
            #endregion

            #region 方法
            /// <summary>
            /// Counts the steps up to the topmost ancestor, so the synthetic root gives 0 and the
            /// pages directly under it give 1.
            /// </summary>
            public int GetFatherHierarchyNumber()
            {
                if (Father == null)
                {
                    return 0;
                }
                return Father.GetFatherHierarchyNumber() + 1;
            }

            /// <summary>
            /// Returns the height of the subtree: 0 for a leaf, and 1 for a node whose children are
            /// all leaves.
            /// </summary>
            public int GetChildrenHierarchyNumber()
            {
                if (!Children.Any())
                {
                    return 0;
                }

                int maxChildNumber = 0;
                foreach (FolerNode node in Children)
                {
                    var nodenum = node.GetChildrenHierarchyNumber();
                    if (nodenum > maxChildNumber)
                    {
                        maxChildNumber = nodenum;
                    }
                }
                return maxChildNumber + 1;
            }

            /// <summary>
            /// Collects the descendants depth-first in pre-order, leaving out the node itself.
            /// </summary>
            public List<FolerNode> GetAllPosteritv()
            {
                List<FolerNode> result = new List<FolerNode>();
                foreach (FolerNode node in Children)
                {
                    result.Add(node);
                    result.AddRange(node.GetAllPosteritv());
                }
                return result;
            }
            #endregion
        }
        #region 文件夹层级关系规则
        /// <summary>
        /// Returns null when an input is missing or the event is not handled; otherwise it returns
        /// passivityParamBases after changing the table in place.
        /// </summary>
        public ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template)
        {
            if (initiativeParamBases == null
                || !initiativeParamBases.Any()
                || passivityParamBases == null
                || !passivityParamBases.Any()
                || relation == null
                || template == null)
            {
                return null;
            }
            #region 获取库对应属性
            // Config Index 0 gives the parent-id parameter and Index 1 the folder-id parameter;
            // both are looked up in the folder-id block's attached template.
            InitiativeParam fatherFolderIdConfig = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0);
            InitiativeParam folderIdConfig = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1);
            WELRITO.Data.BlockData folderiddata = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(folderIdConfig.BlockId, template, false);
            if (folderiddata == null
                || folderiddata.Table2D == null)
            {
                return null;
            }
            int folderIdParamIndex = folderiddata.Table2D.AttachDataTemplate.FindIndex(x => x.Id == folderIdConfig.ParamId);
            int fatherFolderIdParamIndex = folderiddata.Table2D.AttachDataTemplate.FindIndex(x => x.Id == fatherFolderIdConfig.ParamId);
            #endregion

            // The tree is rebuilt on the first pass (null args), after a page is added or deleted,
            // and after any value change.
            if (args == null
                || args is AddTableArgs
                || args is DeleteTableArgs
                || args is ValueChangedArgs  
                )
            {
                // The tree must exist before ranges are written, because the choices come from its
                // depths and heights.
                FolerNode root = GetFolerNodes(folderiddata.Table2D, folderIdParamIndex, fatherFolderIdParamIndex);
                UpdateFatherFolerParam(folderiddata.Table2D, fatherFolderIdParamIndex, root);
                return passivityParamBases;
            }
            return null;
        }

        private void UpdateFatherFolerParam(WELRITO.Data.BusinessData.Table2dParam table2d, int fatherFolderIdParamIndex, FolerNode root)
        {
            // Groups every non-root node by depth; the keys start at 1, because the root is not in
            // the list.
            List<FolerNode> allnode = root.GetAllPosteritv();
            Dictionary<int, List<FolerNode>> hierarchyMap = new Dictionary<int, List<FolerNode>>();
            foreach (FolerNode node in allnode)
            {
                int hierarchynumber = node.GetFatherHierarchyNumber();
                if (!hierarchyMap.ContainsKey(hierarchynumber))
                {
                    hierarchyMap.Add(hierarchynumber, new List<FolerNode>());
                }
                hierarchyMap[hierarchynumber].Add(node);
            }

            foreach (FolerNode node in allnode)
            {
                // Each list starts with the root entry ("-1" mapped to the localized None), so it
                // is never empty.
                SortedDictionary<string, string> dic = new SortedDictionary<string, string>();
                dic.Add(NoneValue.ToString(), root.Name);
                WELRITO.Data.BusinessData.ParamBase folderParam = table2d.TableParams[node.Index].AttachedData[fatherFolderIdParamIndex];
                int num = node.GetChildrenHierarchyNumber();
                // For a leaf (height 0), only depth-1 nodes pass, because 1+0<2. For a node with
                // children (height ≥1), nothing passes, so it can only choose None; this keeps
                // folders to two levels.
                List<FolerNode> samenodes = hierarchyMap.Where(p => p.Key + num < MaxChildrenHierarchyNumber).SelectMany(p => p.Value).ToList();
                // Removes the node itself, so a top-level leaf cannot choose itself as parent.
                samenodes.Remove(node);
                foreach (FolerNode sn in samenodes)
                {
                    // Two pages with the same folder id would give a duplicate key here, and Add
                    // would throw.
                    dic.Add(sn.ID.ToString(), sn.Name);
                }
                // SortedDictionary orders keys as strings, which puts "10" before "2"; sorting
                // them again as integers gives -1, 2, 10.
                Dictionary<string, string> sortDic = dic.OrderBy((entry) => { return int.Parse(entry.Key); }).ToDictionary(pair => pair.Key, pair => pair.Value);
                folderParam.SetRange(sortDic, true);
                // If the stored parent id is not among the new choices, it falls back to -1
                // (None).
                if (!dic.ContainsKey(folderParam.Value))
                {
                    folderParam.SetRamValue(NoneValue.ToString(), false);
                }
            }
        }

        /// <summary>
        /// Builds the tree in three passes: one node per page, then parent links matched by id,
        /// then the orphans hung under a new root.
        /// </summary>
        private FolerNode GetFolerNodes(WELRITO.Data.BusinessData.Table2dParam table2d, int folderIdParamIndex, int fatherFolderIdParamIndex)
        {
            List<FolerNode> fnodes = new List<FolerNode>();
            for (int j = 0; j < table2d.TableParams.Count; j++)
            {
                WELRITO.Data.BusinessData.TableParam tablea = table2d.TableParams[j];
                WELRITO.Data.BusinessData.ParamBase folderparam = tablea.AttachedData[folderIdParamIndex];
                // int.Parse throws a FormatException if a folder id or parent id is not numeric.
                int folderid = int.Parse(folderparam.Value);
                FolerNode theFolerNode = new FolerNode();
                theFolerNode.ID = folderid;
                theFolerNode.Name = tablea.Name;
                theFolerNode.Index = j;

                WELRITO.Data.BusinessData.ParamBase fatherparam = tablea.AttachedData[fatherFolderIdParamIndex];
                int fatherid = int.Parse(fatherparam.Value);
                theFolerNode.FatherID = fatherid;

                fnodes.Add(theFolerNode);
            }

            // Each node collects every node whose FatherID equals its ID. This takes n²
            // comparisons over the pages.
            foreach (FolerNode node in fnodes.ToList())
            {
                List<FolerNode> children = fnodes.Where(p => p.FatherID == node.ID).ToList();
                foreach (FolerNode child in children)
                {
                    child.Father = node;
                    node.Children.Add(child);
                }
            }

            // The root has ID -1 and no page index; it is never written back to the table.
            FolerNode root = new FolerNode();
            root.Name = LanguagePackage.FindKey("None");
            foreach (FolerNode node in fnodes)
            {
                if (node.Father == null)
                {
                    // A parent id pointing at a missing folder is cleared only on the node. The
                    // table value is reset later, because that id is not among the choices.
                    if (node.FatherID != NoneValue)
                    {
                        node.FatherID = NoneValue;
                    }
                    root.Children.Add(node);
                }
            }
            return root;
        }
        #endregion
    }

    /// <summary>
    /// Sets up the scan-list table on the first pass; any other args type returns without changes.
    /// </summary>
    [Export(ComplexRuleHandle.DRANONO_DYN_FOLDER_DYN_SCANLIST_STATIC_FOLDER_RELATION_RULE, typeof(ComlpexRuleBase))]
    public class DRANONODynFolderDynScanListStaticFolderRelationRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LORBENO;
        }
        public override int GetLinkType()
        {
            return 4245;
        }

        /// <summary>
        /// Returns false when the block has no table, and otherwise compares names exactly against
        /// each page.
        /// </summary>
        private bool HasExistName(WELRITO.Data.BlockData blockdata, string name)
        {
            if (blockdata.Table2D == null)
            {
                return false;
            }

            foreach (WELRITO.Data.BusinessData.TableParam tb in blockdata.Table2D.TableParams)
            {
                if (tb.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Puts back PrevName on the first page whose name equals aftername; nothing happens if no
        /// page matches.
        /// </summary>
        private void ResetTableName(WELRITO.Data.BlockData bd, string aftername)
        {
            if (bd != null && bd.Table2D.TableParams.Any())
            {
                WELRITO.Data.BusinessData.TableParam tp = bd.Table2D.TableParams.FirstOrDefault(tb => tb.Name == aftername);
                if (tp != null)
                {
                    tp.Name = tp.PrevName;
                }
            }
        }

        protected override ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            if (initiativeParamBases == null
               || !initiativeParamBases.Any()
               || passivityParamBases == null
               || !passivityParamBases.Any()
               || relation == null
               || template == null)
            {
                return null;
            }
            // Null args mean the first pass, where the table layout is fixed.
            if (args == null)
            {
                // Config Index 2 names the scan-list block.
                WELRITO.Data.BlockData dynscanlistTable = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template, false);
                // Makes sure the table has at least one page, named with fixed text.
                if (!dynscanlistTable.Table2D.TableParams.Any())
                {
                    WELRITO.Data.BusinessData.TableParam newTableParam = dynscanlistTable.Table2D.AddPage(true);
                    newTableParam.Name = "Dynamic Scan List";
                }

                WELRITO.Data.BusinessData.Table2dParam dynscantable = dynscanlistTable.Table2D;

                // The table stays editable, but pages cannot be added, deleted or moved.
                dynscantable.IsAllowEdit = true;
                dynscantable.CanMove = false;
                dynscantable.CanAddPage = false;
                dynscantable.CanDeletePage = false;

                foreach (WELRITO.Data.BusinessData.TableParam tp in dynscantable.TableParams)
                {
                    // Each page allows row deletion only; rows cannot be changed, moved or added
                    // in any way.
                    tp.CanUpdateRow = false;
                    tp.CanMove = false;
                    tp.CanAdd = false;
                    tp.CanBatchAdd = false;
                    tp.CanCustomAdd = false;
                    tp.CanDelete = true;
                }
            }
            else if (args is ValueChangedArgs)
            {
                ValueChangedArgs vargs = args as ValueChangedArgs;
                // The three blocks are found by config Index 0, 1 and 2.
                WELRITO.Data.BlockData dynamicFolderTable = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);
                WELRITO.Data.BlockData staticFolderTable = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).BlockId, template, false);
                WELRITO.Data.BlockData dynscanlistTable = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template, false);

                int curPid = vargs.CurrentParamBase.Id;
                if (curPid.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId))
                { }
            }

            // Returns the passive parameters unchanged for every args value once the input checks
            // pass.
            return passivityParamBases;
        }
    }
}
