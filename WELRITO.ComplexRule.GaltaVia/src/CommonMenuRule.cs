/*
 * Links menu parameters into two fixed on/off trees. Switching a group off disables and zeroes its
 * descendants, and switching a group fully on re-enables its children and sets them to "1". When
 * every child group of a parent holds only off params, that parent is switched off too. Both rule
 * overrides rebuild the same trees from fixed relation indexes and fill each node with the visible
 * initiative params mapped to those indexes. They then hand the nodes to LinkRelationHandle, which
 * walks up through ParentNode and down through ChildNodes. The changes are written straight into
 * the Enable and Value of the initiative params, not built into the returned collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 一般菜单关联特殊规则
    /// </summary>
    public class CommonMenuRule : ComlpexRuleBase
    {
        /// <summary>
        /// Fixed link type code reported for this rule.
        /// </summary>
        public override int GetLinkType()
        {
            return 0x00004ea0;
        }

        /// <summary>
        /// Reports this rule as belonging to the FlameCtrl product type.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.FlameCtrl;
        }

        /// <summary>
        /// Applies the tree cascade after one param's value changes. Returns null when any
        /// collection or the relation is null or empty, when args is null, or when args is not a
        /// ValueChangedArgs. Otherwise it returns passivityParamBases as passed, because all
        /// changes go to the initiative params.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation,BaseSourceArgs args,TemplateBase template=null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() || args==null)
            {
                return null;
            }
            // The changed param is read from CurrentParamBase, so any other args type cannot drive
            // the cascade.
            ValueChangedArgs valueChangedArgs=args as ValueChangedArgs;
            if (valueChangedArgs==null)
            {
                return null;
            }
            #region 逻辑处理
            // Alert tone tree: relation index 1 is the parent switch, and indexes 5 to 16 form its
            // single child group. This tree has no link to the program tree, so a cascade never
            // crosses between them.
            MenuRelationNode alertToneFirstNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 1 }
            };
            MenuRelationNode alertToneTwoNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 5,6,7,8,9,10,11,12,13,14,15,16 }
            };
            alertToneFirstNode.ChildNodes = new List<MenuRelationNode> { alertToneTwoNode };
            alertToneTwoNode.ParentNode = alertToneFirstNode;


            // Program tree: index 0 is the root of three branches. Index 2 sits over 17..24, index
            // 3 over 25 over 26..34, and index 4 over 35 over 36..39. ParentNode and ChildNodes
            // must both be set, since LinkRelationHandle climbs through one and descends through
            // the other.
            MenuRelationNode programFristNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 0 }
            };
            MenuRelationNode programCurrentCHFirstNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 2 }
            };
            MenuRelationNode programCurrentCHTwoNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 17, 18, 19, 20, 21, 22,23,24 }
            };
            programCurrentCHFirstNode.ParentNode = programFristNode;
            programCurrentCHFirstNode.ChildNodes = new List<MenuRelationNode> { programCurrentCHTwoNode };
            programCurrentCHTwoNode.ParentNode = programCurrentCHFirstNode;


            // This branch is three levels deep, so switching index 3 off zeroes index 25, and that
            // recursion then zeroes 26 to 34.
            MenuRelationNode programAnalogCHFirstNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 3 }
            };
            MenuRelationNode programAnalogCHTwoNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 25 }
            };
            MenuRelationNode programAnalogCHThreeNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 26, 27, 28, 29, 30, 31, 32, 33,34 }
            };
            programAnalogCHFirstNode.ParentNode = programFristNode;
            programAnalogCHFirstNode.ChildNodes = new List<MenuRelationNode> { programAnalogCHTwoNode };
            programAnalogCHTwoNode.ParentNode = programAnalogCHFirstNode;
            programAnalogCHTwoNode.ChildNodes = new List<MenuRelationNode> { programAnalogCHThreeNode };
            programAnalogCHThreeNode.ParentNode = programAnalogCHTwoNode;


            MenuRelationNode programZoneFirstNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 4 }
            };
            MenuRelationNode programZoneSecondNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 35 }
            };
            MenuRelationNode programZoneThreeNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 36, 37, 38, 39 }
            };
            programZoneFirstNode.ParentNode = programFristNode;
            programZoneFirstNode.ChildNodes = new List<MenuRelationNode> { programZoneSecondNode };
            programZoneSecondNode.ParentNode = programZoneFirstNode;
            programZoneSecondNode.ChildNodes = new List<MenuRelationNode> { programZoneThreeNode };
            programZoneThreeNode.ParentNode = programZoneSecondNode;

            // The root's ChildNodes are assigned last, and its ParentNode is never set, so upward
            // cascades stop at index 0.
            programFristNode.ChildNodes = new List<MenuRelationNode>
            {
                programCurrentCHFirstNode,programAnalogCHFirstNode,programZoneFirstNode
            };

            // Each node gets the visible initiative params whose Id equals the ParamId of a
            // relation entry whose Index is in the node's Indexs. Example: if the entry with Index
            // 1 has ParamId 7 and param 7 is visible, alertToneFirstNode holds that one param.
            // Hidden params are left out, so the cascade never reads or changes them.
            alertToneFirstNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => alertToneFirstNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            alertToneTwoNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => alertToneTwoNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();

            // The id list is rebuilt inside the lambda for each candidate param. A param mapped to
            // indexes of two nodes lands in both nodes.
            programFristNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programFristNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programCurrentCHFirstNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programCurrentCHFirstNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programCurrentCHTwoNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programCurrentCHTwoNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programAnalogCHFirstNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programAnalogCHFirstNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programAnalogCHTwoNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programAnalogCHTwoNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programAnalogCHThreeNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programAnalogCHThreeNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programZoneFirstNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programZoneFirstNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programZoneSecondNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programZoneSecondNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programZoneThreeNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programZoneThreeNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();

            // Each node containing the changed param is handled in turn. These are separate ifs,
            // so a param present in several nodes triggers several passes. Later passes see values
            // already rewritten by earlier ones.
            if (alertToneFirstNode.paramBases.Contains(valueChangedArgs.CurrentParamBase))
            {
                LinkRelationHandle(alertToneFirstNode);
            }
            if (alertToneTwoNode.paramBases.Contains(valueChangedArgs.CurrentParamBase))
            {
                LinkRelationHandle(alertToneTwoNode);
            }
            // A change at the root (index 0) can cascade through all three program branches before
            // the branch checks below run.
            if (programFristNode.paramBases.Contains(valueChangedArgs.CurrentParamBase))
            {
                LinkRelationHandle(programFristNode);
            }
            if (programCurrentCHFirstNode.paramBases.Contains(valueChangedArgs.CurrentParamBase))
            {
                LinkRelationHandle(programCurrentCHFirstNode);
            }
            if (programCurrentCHTwoNode.paramBases.Contains(valueChangedArgs.CurrentParamBase))
            {
                LinkRelationHandle(programCurrentCHTwoNode);
            }
            if (programAnalogCHFirstNode.paramBases.Contains(valueChangedArgs.CurrentParamBase))
            {
                LinkRelationHandle(programAnalogCHFirstNode);
            }
            if (programAnalogCHTwoNode.paramBases.Contains(valueChangedArgs.CurrentParamBase))
            {
                LinkRelationHandle(programAnalogCHTwoNode);
            }
            if (programAnalogCHThreeNode.paramBases.Contains(valueChangedArgs.CurrentParamBase))
            {
                LinkRelationHandle(programAnalogCHThreeNode);
            }
            if (programZoneFirstNode.paramBases.Contains(valueChangedArgs.CurrentParamBase))
            {
                LinkRelationHandle(programZoneFirstNode);
            }
            if (programZoneSecondNode.paramBases.Contains(valueChangedArgs.CurrentParamBase))
            {
                LinkRelationHandle(programZoneSecondNode);
            }
            if (programZoneThreeNode.paramBases.Contains(valueChangedArgs.CurrentParamBase))
            {
                LinkRelationHandle(programZoneThreeNode);
            }
            #endregion

            // Returned unchanged; the cascade only touched initiative params.
            return  passivityParamBases;
        }


        /// <summary>
        /// Initial pass over the whole menu. Returns null when a collection or the relation is null
        /// or empty, and also whenever args is not null, so it only acts on a call without args. On
        /// that call it returns an empty list rather than passivityBlockDatas.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || !initiativeParamBases.Any() || !passivityBlockDatas.Any()
                )
            {
                return null;
            }
            // Inverted check: a non-null args ends the method, so only a null args reaches the
            // logic.
            if (!(args == null))
            {
                return null;
            }
            #region 逻辑处理
            // Same trees and index mapping as in AppliedPassivityParamRule. Both copies must be
            // edited together, or the initial pass and the change pass will disagree.
            MenuRelationNode alertToneFirstNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 1 }
            };
            MenuRelationNode alertToneTwoNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 }
            };
            alertToneFirstNode.ChildNodes = new List<MenuRelationNode> { alertToneTwoNode };
            alertToneTwoNode.ParentNode = alertToneFirstNode;


            MenuRelationNode programFristNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 0 }
            };
            MenuRelationNode programCurrentCHFirstNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 2 }
            };
            MenuRelationNode programCurrentCHTwoNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 17, 18, 19, 20, 21, 22, 23, 24 }
            };
            programCurrentCHFirstNode.ParentNode = programFristNode;
            programCurrentCHFirstNode.ChildNodes = new List<MenuRelationNode> { programCurrentCHTwoNode };
            programCurrentCHTwoNode.ParentNode = programCurrentCHFirstNode;


            MenuRelationNode programAnalogCHFirstNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 3 }
            };
            MenuRelationNode programAnalogCHTwoNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 25 }
            };
            MenuRelationNode programAnalogCHThreeNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 26, 27, 28, 29, 30, 31, 32, 33, 34 }
            };
            programAnalogCHFirstNode.ParentNode = programFristNode;
            programAnalogCHFirstNode.ChildNodes = new List<MenuRelationNode> { programAnalogCHTwoNode };
            programAnalogCHTwoNode.ParentNode = programAnalogCHFirstNode;
            programAnalogCHTwoNode.ChildNodes = new List<MenuRelationNode> { programAnalogCHThreeNode };
            programAnalogCHThreeNode.ParentNode = programAnalogCHTwoNode;


            MenuRelationNode programZoneFirstNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 4 }
            };
            MenuRelationNode programZoneSecondNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 35 }
            };
            MenuRelationNode programZoneThreeNode = new MenuRelationNode()
            {
                Indexs = new List<int> { 36, 37, 38, 39 }
            };
            programZoneFirstNode.ParentNode = programFristNode;
            programZoneFirstNode.ChildNodes = new List<MenuRelationNode> { programZoneSecondNode };
            programZoneSecondNode.ParentNode = programZoneFirstNode;
            programZoneSecondNode.ChildNodes = new List<MenuRelationNode> { programZoneThreeNode };
            programZoneThreeNode.ParentNode = programZoneSecondNode;

            programFristNode.ChildNodes = new List<MenuRelationNode>
            {
                programCurrentCHFirstNode,programAnalogCHFirstNode,programZoneFirstNode
            };

            // Nodes are filled only after all links exist, as in the param rule.
            alertToneFirstNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => alertToneFirstNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            alertToneTwoNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => alertToneTwoNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();

            programFristNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programFristNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programCurrentCHFirstNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programCurrentCHFirstNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programCurrentCHTwoNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programCurrentCHTwoNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programAnalogCHFirstNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programAnalogCHFirstNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programAnalogCHTwoNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programAnalogCHTwoNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programAnalogCHThreeNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programAnalogCHThreeNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programZoneFirstNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programZoneFirstNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programZoneSecondNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programZoneSecondNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();
            programZoneThreeNode.paramBases = initiativeParamBases.Where(x => relation.InitiativeParamCollection.Where(m => programZoneThreeNode.Indexs.Contains(m.Index)).Select(m => m.ParamId).ToList().Contains(x.Id) && x.Visiable).ToList();

            // Every node is handled with isInit true, so only the off cascade runs. Off nodes
            // disable and zero their descendants and may switch off their parent, while nodes that
            // are on keep their children as stored. Order matters: if the root is off, the call at
            // 277 zeroes its branches before 278 visits them.
            LinkRelationHandle(alertToneFirstNode, null, null, true);
            LinkRelationHandle(alertToneTwoNode, null, null, true);
            LinkRelationHandle(programFristNode, null, null, true);
            LinkRelationHandle(programCurrentCHFirstNode, null, null, true);
            LinkRelationHandle(programCurrentCHTwoNode, null, null, true);
            LinkRelationHandle(programAnalogCHFirstNode, null, null, true);
            LinkRelationHandle(programAnalogCHTwoNode, null, null, true);
            LinkRelationHandle(programAnalogCHThreeNode, null, null, true);
            LinkRelationHandle(programZoneFirstNode, null, null, true);
            LinkRelationHandle(programZoneSecondNode, null, null, true);
            LinkRelationHandle(programZoneThreeNode, null, null, true);
            #endregion
            // The empty list holds none of the block data; the effect shows only in the initiative
            // params.
            return new List<BlockData>();
        }
        /// <summary>
        /// Recursively propagates on/off state. tempParentNode marks a call climbing up from a
        /// child, so the node does not push back down. tempChildNode marks a call coming down from
        /// a parent, so the node does not climb back up. isInit applies only to this call and is
        /// not passed on in recursion.
        /// </summary>
        private void LinkRelationHandle(MenuRelationNode node, MenuRelationNode tempParentNode = null, MenuRelationNode tempChildNode = null, bool isInit = false)
        {
            // A node with an empty paramBases list counts as off here. This happens when none of
            // its indexes map to a visible param. Its parent is still only switched off when the
            // parent's children hold at least one visible param, all of them off.
            if (!node.paramBases.Exists(x => x.Value == "1"))
            {
                // Upward step, skipped when this call came down from the parent.
                if (tempChildNode == null || node != tempChildNode)
                {
                    if (node.ParentNode != null)
                    {
                        // All params of this node and its siblings, which means every child group
                        // of the parent.
                        var result = node.ParentNode.ChildNodes.SelectMany(x => x.paramBases).ToList();
                        // The parent is switched off only if the siblings together hold params and
                        // none of them is "1". Example: if index 2 is off but an index 4 param is
                        // still "1", index 0 is left as it is.
                        if (result.Any() && !result.Exists(x => x.Value == "1"))
                        {
                            // Disables the whole sibling set, including this node's own params.
                            // Their values stay as they are, since none is "1".
                            result.ForEach(x => x.Enable = false);
                            // Zeroes the parent so that the recursive call below sees it as off.
                            node.ParentNode.paramBases.ForEach(m => m.Value = "0");
                            // Passing the parent as tempParentNode lets it keep climbing to its
                            // own parent. It also skips the downward step, which would otherwise
                            // revisit this node.
                            LinkRelationHandle(node.ParentNode, node.ParentNode);

                        }
                    }

                }
                // Downward step, skipped when this call came up from a child.
                if (tempParentNode == null || node != tempParentNode)
                {
                    node.ChildNodes?.ForEach(x =>
                    {
                        // Children are disabled and zeroed before recursing, so the recursive call
                        // sees them as off. Example: index 3 off zeroes the index 25 params, and
                        // that call then zeroes 26 to 34.
                        x.paramBases.ForEach(m => { m.Enable = false; m.Value = "0"; });
                        // Passing the child as tempChildNode stops it from climbing back to this
                        // node.
                        LinkRelationHandle(x, null, x);
                    });
                }
            }
            else
            {
                // A node counts as fully on when it has a "1" and no "0"; a node with mixed values
                // changes nothing. During the initial pass this branch is skipped, so stored child
                // states are kept.
                if (!node.paramBases.Exists(x => x.Value == "0") && !isInit)
                {
                    node.ChildNodes?.ForEach(x =>
                    {
                        // Re-enables every child param and sets it to "1". No step here climbs to
                        // the parent, so turning a child on never turns its parent on.
                        x.paramBases.ForEach(m => { m.Enable = true; m.Value = "1"; });
                        // Called with default arguments, so a fully-on child also takes this
                        // branch and its own children follow.
                        LinkRelationHandle(x);
                    });
                }

            }
        }
    }
}
