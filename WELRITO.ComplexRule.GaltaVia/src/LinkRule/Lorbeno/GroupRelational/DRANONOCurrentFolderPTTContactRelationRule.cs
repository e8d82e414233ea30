/*
 * Keeps two passive parameters in step with the folder, group, favourite and DGNA tables of a
 * template: a current folder, and a PTT contact chosen inside that folder. It also enables or
 * locks the initiative fields that mirror them. AppliedPassivityParamRule is the entry point. With
 * no event it rebuilds everything; otherwise it checks the event type and block, then resets
 * selections directly or flags a full rebuild. Every rebuild runs UpdateCurrentFloderParam,
 * UpdateTMOPTTContactParam and RefreshFolderAndGroup in that order, sometimes followed by
 * ChangeSelectedFolderIndexDefaultGroupIndex. UpdateCurrentFloderParam sets
 * isStaticFolderDgnaFloder and UpdateTMOPTTContactParam may refill APPOCContactDic; both persist
 * on the instance for the later steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// 特有规则：当前文件夹-PTT联系人关联规则
    /// </summary>
    public class DRANONOCurrentFolderPTTContactRelationRule:ComlpexRuleBase
    {
        /// <summary>
        /// Sentinel for "no selection". Its string form "-1" is the first key of every option list
        /// built here, mapped to the localized "None" text. Selections are reset to it whenever
        /// their key disappears from a rebuilt range or no longer parses as a number.
        /// </summary>
        private readonly int _noneValue = -1;

        /// <summary>
        /// Folder是否可见域
        /// </summary>
        private readonly int FolderVisiblity = 154;

        /// <summary>
        /// 小组是否可见域
        /// </summary>
        private readonly int FolderGroupVisiblity = 233;

        /// <summary>
        /// Set by UpdateCurrentFloderParam when the selected current-folder key matches a visible
        /// static folder or a DGNA folder. The value stays on the instance, so
        /// UpdateTMOPTTContactParam and ChangeSelectedFolderIndexDefaultGroupIndex read whatever
        /// the most recent folder rebuild left. Calling them before that rebuild makes them act on
        /// the previous selection's flag.
        /// </summary>
        private bool isStaticFolderDgnaFloder;

        private readonly int _staticValue;

        /// <summary>
        /// Maps contact indexes to their alias text, for rows of the last favourite folder read by
        /// GetFavouriteAPList whose index-114 field was "4" or "5".
        /// ChangeSelectedFolderIndexDefaultGroupIndex treats a contact found here like no contact
        /// and leaves the initiative fields editable. The dictionary is cleared only when
        /// GetFavouriteAPList finds a matching favourite folder; otherwise it keeps its earlier
        /// entries.
        /// </summary>
        private Dictionary<int, string> APPOCContactDic = new Dictionary<int, string>();

        /// <summary>
        /// 获取关联的产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TFT;
        }

        /// <summary>
        /// 获取规则关联的类型
        /// </summary>
        public override int GetLinkType()
        {
            return 0x109B;
        }

        /// <summary>
        /// 将收藏列表成员更换为默认的文件夹和小组选中
        /// </summary>
        /// <param name="initiativeParamBases">主动参数列表</param>
        /// <param name="passivityParamBases">被动参数列表</param>
        /// <param name="relation">当前的关联规则</param>
        /// <param name="PTTContactParam">PTT联系人参数</param>
        private void ChangeSelectedFolderIndexDefaultGroupIndex(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, ParamBase PTTContactParam)
        {
            // Resolves the index-120 switch and the initiative fields at indexes 123, 125 and 124.
            // Each relation index is mapped to a ParamId, then the parameter with that Id is
            // found. Every one of these indexes has to exist in the relation and in the parameter
            // list, since the results are used without checks.
            var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            var favouriteParam = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            var favouriteFolderIndexParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
            var FavouriteGroupIndexParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 125 == x.Index).ParamId);
            var favouriteGroupIDParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 124 == x.Index).ParamId);


            // Takes the unlock branch in three cases: the contact is an APPOCContactDic entry, no
            // contact is selected, or the switch reads "0". The dictionary test runs first, so the
            // contact value must parse as an int. Example: contact "7" absent from the dictionary,
            // with the switch at "1", skips this branch and locks the fields below.
            if (APPOCContactDic.ContainsKey(int.Parse(PTTContactParam.Value)) || PTTContactParam.Value==_noneValue.ToString() || favouriteParam.Value == "0")
            {
                // When the current folder is a static or DGNA folder, only field 124 is re-enabled
                // here. Field 123 keeps the state UpdateCurrentFloderParam gave it; with the
                // switch at "1" that is locked, showing the folder's text.
                if (isStaticFolderDgnaFloder)
                {
                    favouriteGroupIDParam.Enable = true;
                }
                else
                {
                    favouriteFolderIndexParam.Enable = true;
                    favouriteGroupIDParam.Enable = true;
                }
                return;
            }
            else
            {
                // Lock branch. The current folder's display text is copied into fields 125 and
                // 123, and the contact's display text into 124. Fields 123 and 124 are then
                // disabled so they cannot drift from the passive selection. Field 125 only
                // receives the text and keeps its enabled state.
                var currentFolderParam =
                    passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                FavouriteGroupIndexParam.UiValue = currentFolderParam.UiValue;
                favouriteFolderIndexParam.UiValue = currentFolderParam.UiValue;
                favouriteFolderIndexParam.Enable = false;
                favouriteGroupIDParam.UiValue = PTTContactParam.UiValue;
                favouriteGroupIDParam.Enable = false;
            }
        }

        /// <summary>
        /// 以指定的参数配置来执行被动规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数列表</param>
        /// <param name="passivityParamBases">被动参数列表</param>
        /// <param name="relation">当前的关联规则</param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null, meaning nothing to report, when either parameter list is null or
            // empty, or when the relation or the template is missing. The template is needed
            // because every rebuild step looks its blocks up in it.
            if (initiativeParamBases == null || initiativeParamBases.Any() == false || passivityParamBases == null
                || passivityParamBases.Any() == false
                || relation == null || template == null)
            {
                return null;
            }

            // When the index-121 selector holds "32" or "34", the rule does no folder or contact
            // work at all. It re-enables initiative fields 123 and 124 and returns null before any
            // passive lookup or event handling.
            var switchParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 121 == x.Index).ParamId);
            if (switchParam.Value == "32" || switchParam.Value == "34")
            {
                ParamBase CurrentGroupIndexParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
                ParamBase CurrentGroupIDParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 124 == x.Index).ParamId);
                CurrentGroupIndexParam.Enable = true;
                CurrentGroupIDParam.Enable = true;
                return null;
            }


            // Passive index 1 is the contact list and passive index 0 the folder list.
            var PTTContactParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            var CurrentFolderParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            #region 创建界面
            // No event means the screen is being built. The full rebuild runs in its required
            // order, then the lock state of fields 123 to 125 is settled. The result is null, so
            // nothing is reported as updated on this path.
            if (args == null)
            {
                UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                ChangeSelectedFolderIndexDefaultGroupIndex(initiativeParamBases, passivityParamBases, relation, PTTContactParam);
                return null;
            }
            #endregion

            #region 默认编辑
            // edit records whether the event needs the full rebuild at the end.
            // initiativeParamBasesUpdated is the return value and stays empty when an event is
            // ignored. Despite its name, it only ever receives the two passive parameters, folder
            // first and contact second.
            bool edit = false;
            List<ParamBase> initiativeParamBasesUpdated = new List<ParamBase>();

            if (args is ValueChangedArgs)
            {
                var valueChanged = args as ValueChangedArgs;

                // A value change to any of the eleven listed initiative parameters schedules the
                // full rebuild. Changes to any other parameter leave edit false, and the method
                // ends by returning an empty list; the resets below still depend only on their own
                // index checks.
                if (valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId)
                        || valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).ParamId)
                        || valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId)
                        || valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).ParamId)
                        || valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 120 == x.Index).ParamId) //变更主动参数是否只收藏或者常用selectkey       
                      || valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 121 == x.Index).ParamId) //变更主动参数关联当前文件夹切换类型selectkey       
                      || valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 113 == x.Index).ParamId) //变更主动参数是否关联选择临时群组selectkey       
                      || valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 122 == x.Index).ParamId) //变更主动参数文件夹Index编辑状态selectkey       
                      || valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 116 == x.Index).ParamId) //变更主动参数用于selectkey关联小组的序号selectkey       
                      || valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 67 == x.Index).ParamId) //变更主动参数Parent是否为显示状态
                      || valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 151 == x.Index).ParamId)
                      )
                {
                    edit = true;
                }

                //需要将数值变更和选中项变更分开，当变更选中项的之后需要调整文件夹和小组选中项
                if (valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 122 == x.Index).ParamId))
                {
                    // The current contact param is passed as the contact argument. Its value is
                    // what gets parsed and, on the locked path, what is copied into field 124.
                    ChangeSelectedFolderIndexDefaultGroupIndex(
                        initiativeParamBases, passivityParamBases, relation, PTTContactParam);
                }
                // A change at index 5 clears the contact before the rebuild.
                // UpdateTMOPTTContactParam then finds "-1" and keeps it instead of restoring the
                // earlier contact key.
                if (valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).ParamId))
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString());
                }
                // A change at index 121 clears both the folder and the contact, so the rebuild
                // starts from no selection. With the folder at "-1", the contact range holds only
                // the None entry, and the final ChangeSelectedFolderIndexDefaultGroupIndex call is
                // skipped.
                if (valueChanged.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 121 == x.Index).ParamId))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString());
                    PTTContactParam.SetRamValue(_noneValue.ToString());
                }

            }
            else if (args is RowValueChangedArgs)
            {
                var rowValueChanged = args as RowValueChangedArgs;

                // Row value edits matter only in the tables of indexes 2, 3 and 110. Edits in any
                // other table return the empty list at once, without a rebuild.
                if (!rowValueChanged.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId)
                    && !rowValueChanged.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId)
                    && !rowValueChanged.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).ParamId))
                {
                    return initiativeParamBasesUpdated;
                }

                edit = true;
            }
            else if (args is RowChangedArgs)
            {
                var rowChanged = args as RowChangedArgs;

                // Row selection changes matter only in the blocks of indexes 0, 2 and 110. Other
                // blocks are ignored and the empty list is returned.
                if (!rowChanged.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
                    && !rowChanged.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId)
                      && !rowChanged.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    return initiativeParamBasesUpdated;
                }

                edit = true;
            }
            else if (args is AddRowArgs)
            {
                var rowAdded = args as AddRowArgs;

                // Rows added outside the blocks of indexes 2, 110 and 173 end inside this branch
                // with a return. Of those, only an addition to the index-4 block triggers a
                // rebuild. Additions to the three listed blocks fall through to the general
                // rebuild below.
                if (!rowAdded.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId)
                    && !rowAdded.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId)
                    && !rowAdded.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 173 == x.Index).BlockId))
                //区域文件夹不需要响应指定选中项变化
                {
                    if (rowAdded.CurrentTable.BlockID.Equals(
                            relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).
                                BlockId))
                    {
                        // The contact's display text is captured before the rebuild, because the
                        // rebuild replaces the contact's range and the same group may come back
                        // under another key. Afterwards, the key now carrying that text is
                        // selected. Example: key "5" showed "Alpha"; if the new range lists
                        // "Alpha" under "7", the contact becomes "7". If "Alpha" is gone, it
                        // becomes "-1".
                        var ccUiValue = PTTContactParam.UiValue;
                        UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation,
                            template);
                        UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation,
                            template);
                        RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                        if (PTTContactParam.CollectionRange != null &&
                            PTTContactParam.CollectionRange.ContainsUiValue(ccUiValue))
                        {
                            PTTContactParam.SetRamValue(
                                PTTContactParam.CollectionRange.Values.FirstOrDefault(
                                    p => p.Value == ccUiValue).Key.ToString());
                        }
                        else
                        {
                            PTTContactParam.SetRamValue(_noneValue.ToString());
                        }
                        initiativeParamBasesUpdated.Add(CurrentFolderParam);
                        initiativeParamBasesUpdated.Add(PTTContactParam);
                    }
                    // Returns the two passive parameters only when the index-4 rebuild ran, and an
                    // empty list otherwise. ChangeSelectedFolderIndexDefaultGroupIndex is not
                    // called on this path.
                    return initiativeParamBasesUpdated;
                }

                edit = true;
            }
            else if (args is BatchAddRowArgs)
            {
                // Batch additions follow the same block rules and the same contact restoration by
                // display text as the single-row case above.
                var rowAdded = args as BatchAddRowArgs;

                if (!rowAdded.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId)
                    && !rowAdded.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId)
                    && !rowAdded.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 173 == x.Index).BlockId))
                //区域文件夹不需要响应指定选中项变化
                {
                    if (rowAdded.CurrentTable.BlockID.Equals(
                            relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).
                                BlockId))
                    {
                        var ccUiValue = PTTContactParam.UiValue;
                        UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation,
                            template);
                        UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation,
                            template);
                        RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                        if (PTTContactParam.CollectionRange != null &&
                            PTTContactParam.CollectionRange.ContainsUiValue(ccUiValue))
                        {
                            PTTContactParam.SetRamValue(
                                PTTContactParam.CollectionRange.Values.FirstOrDefault(
                                    p => p.Value == ccUiValue).Key.ToString());
                        }
                        else
                        {
                            PTTContactParam.SetRamValue(_noneValue.ToString());
                        }
                        initiativeParamBasesUpdated.Add(CurrentFolderParam);
                        initiativeParamBasesUpdated.Add(PTTContactParam);
                    }
                    return initiativeParamBasesUpdated;
                }

                edit = true;
            }
            else if (args is DeleteRowArgs)
            {
                var rowAdded = args as DeleteRowArgs;

                // Deleting rows from the index-0 block rebuilds everything and restores the
                // contact by its display text, as additions to the index-4 block do. It then
                // returns without the final lock step.
                if (rowAdded.CurrentTable.BlockID.Equals(
                       relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).
                           BlockId))
                {
                    var ccUiValue = PTTContactParam.UiValue;
                    UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation,
                        template);
                    UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation,
                        template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                    if (PTTContactParam.CollectionRange != null && PTTContactParam.CollectionRange.ContainsUiValue(ccUiValue))
                    {
                        PTTContactParam.SetRamValue(PTTContactParam.CollectionRange.Values.FirstOrDefault(p => p.Value == ccUiValue).Key.ToString());
                    }
                    else
                    {
                        PTTContactParam.SetRamValue(_noneValue.ToString());
                    }
                    initiativeParamBasesUpdated.Add(CurrentFolderParam);
                    initiativeParamBasesUpdated.Add(PTTContactParam);
                    return initiativeParamBasesUpdated;
                }
                // Deleting from the index-2 block first clears the contact if its row was removed
                // (see DeleteDRANONOHomeFloderRow). A DeleteRowArgs event not handled above always
                // ends in the full rebuild, whatever its block, because edit is set
                // unconditionally after this check.
                if (rowAdded.CurrentTable.BlockID.Equals(
                       relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).
                           BlockId))//文件夹活动
                {
                    DeleteDRANONOHomeFloderRow(CurrentFolderParam, PTTContactParam, args, relation, template);
                    edit = true;
                }

                edit = true;
            }
            else if (args is BatchDeleteRowArgs)
            {
                // Batch row deletions follow the single-row rules, including the unconditional
                // rebuild at the end.
                var rowAdded = args as BatchDeleteRowArgs;

                if (rowAdded.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).
                            BlockId))
                {
                    var ccUiValue = PTTContactParam.UiValue;
                    UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation,
                        template);
                    UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation,
                        template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                    if (PTTContactParam.CollectionRange != null && PTTContactParam.CollectionRange.ContainsUiValue(ccUiValue))
                    {
                        PTTContactParam.SetRamValue(PTTContactParam.CollectionRange.Values.FirstOrDefault(p => p.Value == ccUiValue).Key.ToString());
                    }
                    else
                    {
                        PTTContactParam.SetRamValue(_noneValue.ToString());
                    }
                    initiativeParamBasesUpdated.Add(CurrentFolderParam);
                    initiativeParamBasesUpdated.Add(PTTContactParam);
                    return initiativeParamBasesUpdated;
                }
                if (rowAdded.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).
                            BlockId))//文件夹活动
                {
                    DeleteDRANONOHomeFloderRow(CurrentFolderParam, PTTContactParam, args, relation, template);
                    edit = true;
                }

                edit = true;
            }
            else if (args is AddTableArgs)
            {
                var rowAdded = args as AddTableArgs;

                // Adding a folder table or a favourite-folder table only schedules the rebuild.
                // Additions to other blocks leave edit false, and the method returns an empty
                // list.
                if (rowAdded.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).
                            BlockId))
                {
                    //添加文件夹
                    edit = true;
                }
                else if (rowAdded.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).
                            BlockId))
                {
                    edit = true;
                }
            }
            else if (args is DeleteTableArgs)
            {
                var rowAdded = args as DeleteTableArgs;

                // Deleting a folder table first clears the current folder if it was the deleted
                // table (see DeleteDRANONOHomeFloderTable). Deleting a favourite-folder table only
                // rebuilds.
                if (rowAdded.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).
                            BlockId))
                {
                    DeleteDRANONOHomeFloderTable(CurrentFolderParam, PTTContactParam, args, relation);
                    edit = true;
                }
                else if (rowAdded.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).
                            BlockId))
                {
                    edit = true;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                var rowAdded = args as BatchDeleteTableArgs;

                if (rowAdded.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).
                            BlockId))
                {
                    DeleteDRANONOHomeFloderTable(CurrentFolderParam, PTTContactParam, args, relation);
                    edit = true;
                }
                else if (rowAdded.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).
                            BlockId))
                {
                    edit = true;
                }
            }
            else if (args is Table2DMoveArgs)
            {
                var tableMoved = args as Table2DMoveArgs;
                // Moving a folder table resets the current folder only when its value does not
                // parse as an int, then rebuilds. Moving a favourite-folder table only rebuilds.
                if (tableMoved.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).
                            BlockId))
                {
                    MoveDRANONOHomeFloderTable(CurrentFolderParam, PTTContactParam, args);
                    edit = true;
                }
                else if (tableMoved.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).
                            BlockId))
                {
                    edit = true;
                }
            }

            // The general rebuild regenerates the folder range, then the contact range for the
            // resulting folder, then applies the favourite rules. The lock step runs only if a
            // folder is still selected after the rebuild. When the folder ends as "-1", fields 123
            // to 125 stay as the rebuild left them.
            if (edit)
            {
                UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation,
                    template);
                UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation,
                    template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                if (CurrentFolderParam.Value != _noneValue.ToString())
                {
                    ChangeSelectedFolderIndexDefaultGroupIndex(
                        initiativeParamBases, passivityParamBases, relation, PTTContactParam);
                }
                initiativeParamBasesUpdated.Add(CurrentFolderParam);
                initiativeParamBasesUpdated.Add(PTTContactParam);
            }
            #endregion

            return initiativeParamBasesUpdated;
        }
    
        /// <summary>
        ///处理移动文件夹活动
        /// </summary>
        /// <param name="CurrentFolderParam">当前文件夹的索引</param>
        /// <param name="PTTContactParam">PTT联系人</param>
        /// <param name="args">参数</param>
        private void MoveDRANONOHomeFloderTable(ParamBase CurrentFolderParam, ParamBase PTTContactParam, BaseSourceArgs args)
        {
            // Only Table2DMoveArgs are handled. The sole effect is to reset the current folder to
            // "-1" when its value does not parse as an int; a numeric folder key is kept
            // unchanged.
            if (args == null)
            { return; }

            if (!(args is Table2DMoveArgs))
            { return; }

            var table2dArgs = args as Table2DMoveArgs;
            table2dArgs.CurrentTable2dParam.TableParams.IndexOf(table2dArgs.CurrentTable);
            var currentFloderIndex = 0;
            if (!int.TryParse(CurrentFolderParam.Value, out currentFloderIndex))
            {
                CurrentFolderParam.SetRamValue(_noneValue.ToString());
            }
        }

        /// <summary>
        ///处理添加文件夹活动
        /// </summary>
        /// <param name="args">参数</param>
        /// <param name="relation">关联关系</param>
        /// <param name="template">模板</param>
        private void AddDRANONOHomeFloderTable(BaseSourceArgs args, ComplexLink relation, TemplateBase template)
        {
            // Gives the first row of a newly added folder table a free static group key. bgTable,
            // from the index-0 block, lists all static groups. usedIds holds the keys already
            // taken by rows of the index-4 block, as collected by GetBgGroupIndexs.
            if (args == null)
            { return; }

            if (!(args is AddTableArgs))
            { return; }

            TableParam bgTable =
            BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false).Table;
            var bgGroupTableBlock = BlockDataFactory.Instance.FindBlockData(
                 relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 4).BlockId, template, false);
            var usedIds = GetBgGroupIndexs(bgGroupTableBlock.Table, relation);
            var tableAdded = args as AddTableArgs;
            // No group is free when the taken keys are at least as many as the static groups, so
            // the new table's rows are cleared rather than given a key. The next check also clears
            // them when the index-4 table already has one row per static group, even if some of
            // its keys repeat.
            if (bgTable.RowParams.Count <= usedIds.Count)
            {
                //已经超过可用小组数
                tableAdded.AddTable.RowParams.Clear();
                return;
            }

            if (bgGroupTableBlock.Table.RowParams.Count == bgTable.RowParams.Count)
            {
                tableAdded.AddTable.RowParams.Clear();
                return;
            }
            // The first static group, in table order, whose index-8 value is not yet taken becomes
            // the key of the new row's index-2 parameter. Example: aliases "1", "2" and "3" with
            // "1" taken gives "2". If every alias is taken or empty, the row keeps its current
            // value.
            if (tableAdded.AddTable.RowParams.Any())
            {
                var addedIndexParam = tableAdded.AddTable.RowParams.FirstOrDefault().GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).ParamId);
                var aliasParamId = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 8).ParamId;
                for (int i = 0; i < bgTable.RowParams.Count; i++)
                {
                    var aliasParam = bgTable.RowParams[i].GetParamByParamId(aliasParamId);
                    if ((aliasParam !=  null) && (aliasParam.Value !=  null) && !usedIds.Contains(aliasParam.Value))
                    {
                        addedIndexParam.SetRamValue(aliasParam.Value);
                        return;
                    }
                }
            }
        }

        /// <summary>
        ///处理删除文件夹
        /// </summary>
        /// <param name="CurrentFolderParam">当前文件夹的索引</param>
        /// <param name="PTTContactParam">PTT联系人</param>
        /// <param name="args">参数</param>
        /// <param name="relation">关联关系</param>
        private void DeleteDRANONOHomeFloderTable(ParamBase CurrentFolderParam, ParamBase PTTContactParam, BaseSourceArgs args, ComplexLink relation)
        {
            if (args == null)
            { return; }

            if (!(args is DeleteTableArgs) && !(args is BatchDeleteTableArgs))
            { return; }
            // folderId is the relation's index-7 parameter, which holds each folder table's key in
            // its attached data. It is compared with the current folder value to tell whether the
            // selected folder was the one deleted.
            var folderId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7).ParamId;
            if (args is DeleteTableArgs)
            {

                var table2dArgs = args as DeleteTableArgs;
                var currentFloderIndex = 0;
                var addedIndexParam = table2dArgs.DeletedTable.AttachedData.FirstOrDefault(x => x.Id == folderId);
                // A non-numeric folder is reset outright. Otherwise the deleted table's key is
                // compared with the parsed number turned back into a string, and a match resets
                // the folder to "-1". Example: current "4" with deleted key "4" gives "-1", while
                // deleted key "6" leaves "4". The deleted table needs the index-7 field.
                if (!int.TryParse(CurrentFolderParam.Value, out currentFloderIndex))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString());
                    return;
                }
                if (addedIndexParam.Value == currentFloderIndex.ToString())
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString());
                    return;
                }

            }
            else if (args is BatchDeleteTableArgs)
            {
                var table2dArgs = args as BatchDeleteTableArgs;
                var currentFloderIndex = 0;
                if (!int.TryParse(CurrentFolderParam.Value, out currentFloderIndex))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString());
                    return;
                }
                // For a batch, the folder is reset when any deleted table's index-7 value equals
                // the raw folder value. Every deleted table needs to carry that field.
                if (table2dArgs.DeletedTables.ToList().Exists(x => x.AttachedData.FirstOrDefault(u => u.Id == folderId).Value.Equals(CurrentFolderParam.Value)))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString());
                }
            }
        }

        /// <summary>
        ///处理删除文件夹活动
        /// </summary>
        /// <param name="CurrentFolderParam">当前文件夹的索引</param>
        /// <param name="PTTContactParam">PTT联系人</param>
        /// <param name="args">参数</param>
        /// <param name="relation">关联关系</param>
        /// <param name="template">模板</param>
        private void DeleteDRANONOHomeFloderRow(ParamBase CurrentFolderParam, ParamBase PTTContactParam, BaseSourceArgs args, ComplexLink relation, TemplateBase template)
        {
            if (args == null)
            { return; }

            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            { return; }

            var folderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template, false).Table2D;
            if (args is DeleteRowArgs)
            {
                var rowAdded = args as DeleteRowArgs;

                // The deleted row's table is identified by its index-7 attached value. If that
                // table is not the selected folder, or has no key, the deletion cannot affect the
                // contact and nothing is done.
                var currentGroupIndex = rowAdded.CurrentTable.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 7).ParamId);
                if (currentGroupIndex == null || currentGroupIndex.Value == null || !CurrentFolderParam.Value.Equals(currentGroupIndex.Value))
                {
                    return;
                }

                // The removed row's index-2 value is the contact key it supplied;
                // UpdateTMOPTTContactParam keys static groups by that same value. If it equals the
                // contact, the contact is reset to "-1". Otherwise a contact that does not parse
                // as an int is reset too. Example: contact "12" with removed row "12" gives "-1";
                // removed row "9" keeps "12".
                if (rowAdded.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId))
                {
                    var removedIndexParam = rowAdded.DeletedRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                    if (removedIndexParam == null || removedIndexParam.Value == null)
                    {
                        return;
                    }
                    if (PTTContactParam.Value.Equals(removedIndexParam.Value))
                    {
                        PTTContactParam.SetRamValue(_noneValue.ToString());
                        return;
                    }
                    int index = 0;
                    if (!int.TryParse(PTTContactParam.Value, out index))
                    {
                        PTTContactParam.SetRamValue(_noneValue.ToString());
                        return;
                    }
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                var rowAdded = args as BatchDeleteRowArgs;

                var currentGroupIndex = rowAdded.CurrentTable.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 7).ParamId);
                if (currentGroupIndex == null || currentGroupIndex.Value == null || !CurrentFolderParam.Value.Equals(currentGroupIndex.Value))
                {
                    return;
                }

                if (rowAdded.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId))
                {

                    var folderGroupId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
                    // Batch form: the contact is reset when any deleted row's index-2 value equals
                    // it. Each deleted row needs to carry that parameter.
                    if (rowAdded.DeletedRows.ToList().Exists(p => p.GetParamByParamId(folderGroupId).Value.Equals(PTTContactParam.Value)))
                    {
                        PTTContactParam.SetRamValue(_noneValue.ToString());
                        return;
                    }
                    int index = 0;
                    if (!int.TryParse(PTTContactParam.Value, out index))
                    {
                        PTTContactParam.SetRamValue(_noneValue.ToString());
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Scans every table of the index-110 block and reports whether one has an index-111
        /// attached value equal to folderindex, compared as strings. A table lacking that field
        /// counts as "-1", so asking for "-1" returns true when such a table exists.
        /// </summary>
        private bool FavouriteFolderContains(ComplexLink relation, TemplateBase template, string folderindex)
        {
            var favouriteFolder =
            BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);
            for (int i = 0; i < favouriteFolder.Table2D.TableParams.Count; i++)
            {
                var folderIndexparam = favouriteFolder.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                if ((folderIndexparam == null ? _noneValue.ToString() : folderIndexparam.Value) == folderindex)
                {
                    return true;
                }
            }
            return false;
        }

        private void DeleteAllFavouriteGroup(ComplexLink relation, TemplateBase template, int folderindex, ParamBase PTTContactParam)
        {
            // Works on every favourite table whose index-111 value equals folderindex. From the
            // given parameter's range it removes each key other than "-1" that matches the
            // index-112 value of a table row whose index-114 value is "1". It then resets the
            // parameter to "-1". A present index-111 value must parse as an int, and each row must
            // carry both fields.
            var favouriteFolder =
            BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);

            for (int i = 0; i < favouriteFolder.Table2D.TableParams.Count; i++)
            {
                var favouriteGroup = favouriteFolder.Table2D.TableParams[i];
                var folderIndexparam = favouriteGroup.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                if ((folderIndexparam == null ? _noneValue : int.Parse(folderIndexparam.Value)) == folderindex)
                {
                    if (PTTContactParam.CollectionRange != null)
                    {
                        Dictionary<string, string> currentCollection = new Dictionary<string, string>(PTTContactParam.CollectionRange.Values);
                        // The range is copied so it can be edited and passed back through
                        // SetRange. The copy is walked by position with ElementAt, and j advances
                        // only when an entry stays, because a removal moves the next entry into
                        // the same position. Example: keys "-1", "3" and "5" with "3" removed: j=1
                        // checks "3", removes it, then j=1 checks "5".
                        for (int j = 0; j < currentCollection.Count; )
                        {
                            KeyValuePair<string, string> pair = currentCollection.ElementAt(j);
                            if (pair.Key == _noneValue.ToString())
                            {
                                j++;
                                continue;
                            }
                            if (favouriteGroup.RowParams.Any(
                                r => r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 112).ParamId).Value.Equals(pair.Key)
                                    && r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 114).ParamId).Value.Equals("1")))
                            {
                                currentCollection.Remove(pair.Key);
                            }
                            else
                            {
                                j++;
                            }
                        }
                        PTTContactParam.SetRange(currentCollection);
                    }
                    PTTContactParam.SetRamValue(_noneValue.ToString());
                }
            }
        }

        private void RefreshFolderAndGroup(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            // Applies the favourite rules to the passive pair. With the index-120 switch at "1",
            // everything stays as the earlier steps left it. The same switch is read again into
            // the variable named PTTContactParam, so the "0" test below is on the switch. Any
            // other switch value takes the else branch, which re-enables both passive parameters.
            var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            var favouriteParam = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            
            if (favouriteParam.Value == "1")
                return;
            var PTTContactParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 120 == x.Index).ParamId);

            var PassivityGroupParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var PassivityGroupIndex = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            
            var CurrentGroupIndexParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
            var CurrentGroupIDParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 124 == x.Index).ParamId);

            // With the switch at "0", fields 123 and 124 are enabled. If the selected folder key
            // is also a favourite folder index, favourite folders leave the folder range and the
            // folder is reset and disabled. That folder's favourite groups also leave the contact
            // range, and the contact is disabled. index is parsed before the reset, so
            // DeleteAllFavouriteGroup still receives the old key.
            if (PTTContactParam.Value == "0")
            {
                CurrentGroupIndexParam.Enable = true;
                CurrentGroupIDParam.Enable = true;
                int index = _noneValue;
                if (!int.TryParse(PassivityGroupParam.Value, out index))
                {
                    index = _noneValue;
                }
                if (index != _noneValue && FavouriteFolderContains(relation, template, index.ToString()))
                {
                    if (PassivityGroupParam.CollectionRange != null)
                    {
                        Dictionary<string, string> currentCollection = new Dictionary<string, string>(PassivityGroupParam.CollectionRange.Values);
                        // Positional walk over the copied folder range: i advances only when an
                        // entry is kept, so a removal does not skip the entry after it. The "-1"
                        // None key is tested like any other, and FavouriteFolderContains reports
                        // it present when some favourite table has no index-111 field.
                        for (int i = 0; i < currentCollection.Count; )
                        {
                            KeyValuePair<string, string> pair = currentCollection.ElementAt(i);
                            if (FavouriteFolderContains(relation, template, pair.Key))
                            {
                                currentCollection.Remove(pair.Key);
                            }
                            else
                            {
                                i++;
                            }
                        }
                        PassivityGroupParam.SetRange(currentCollection);
                    }
                    PassivityGroupParam.SetRamValue(_noneValue.ToString());
                    PassivityGroupParam.Enable = false;
                    DeleteAllFavouriteGroup(relation, template, index, PassivityGroupIndex);
                    PassivityGroupIndex.Enable = false;
                    return;
                }
            }
            else
            {
                PassivityGroupParam.Enable = true;
                PassivityGroupIndex.Enable = true;
            }
        }

        private bool CheckParentVisibility(ComplexLink relation, BlockData folderBlock, ParamBase FatherID)
        {
            // Walks up the folder hierarchy. A parent id of "-1" means the top was reached, so the
            // folder is visible. Otherwise the folder whose index-152 value equals the parent id
            // is found. If its index-67 value is "0" the chain is hidden; if not, the check
            // repeats on that folder's index-151 parent. A parent id matching no folder also
            // counts as visible.
            if (FatherID.Value == "-1")
                return true;
            var visibility = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 67);            
            var parentfolderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 151);
            var folderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 152);

            foreach (var folder in folderBlock.Table2D.TableParams)
            {
                if (folder.AttachedData.FirstOrDefault(x => x.Id == folderid.ParamId).Value == FatherID.Value)
                {
                    if (folder.AttachedData.FirstOrDefault(x => x.Id == visibility.ParamId).Value == "0")
                        return false;
                    else
                        return this.CheckParentVisibility(relation, folderBlock, folder.AttachedData.FirstOrDefault(x => x.Id == parentfolderid.ParamId));
                }
            }
            return true;
        }
      
        /// <summary>
        /// 刷新TMO文件夹及其小组的引用
        /// </summary>
        /// <param name="initiativeParamBases">主动参数列表</param>
        /// <param name="passivityParamBases">被动参数列表</param>
        /// <param name="relation">当前的关联规则</param>
        /// <param name="template">当前的关联规则</param>
        private void UpdateCurrentFloderParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            // Rebuilds the option list of the passive current-folder parameter (passive index 0)
            // and decides isStaticFolderDgnaFloder. The current value is parsed first so it can be
            // kept if its key survives; a non-numeric value becomes "-1". The flag is cleared
            // before the scans, so only this rebuild can set it.
            var bg_block= BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template, false);
            var bg_table2d = bg_block.Table2D;
            var StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 7).ParamId;
            var PTTContactTarget =
            passivityParamBases.FirstOrDefault(
                u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            int index = _noneValue;
            if (!int.TryParse(PTTContactTarget.Value, out index))
            {
                index = _noneValue;
            }

            isStaticFolderDgnaFloder = false;
             
            var values = new Dictionary<string, string>();
            values.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            // Static folders come first. Each index-2 table not hidden by its own visibility field
            // or by an ancestor adds its index-7 key ("-1" if absent), labelled with the table
            // name. The first table wins a duplicate key. Example: value "3" and a visible table
            // keyed "3" named "A" give option 3→A and set the flag; a table keyed "5" with
            // visibility "0" adds nothing.
            for (var i = 0; i < bg_table2d.TableParams.Count; i++)
            {
                if (!bg_table2d.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == FolderVisiblity).Value.Equals("0"))
                {
                    ParamBase parentfolder =
                    bg_block.Table2D.TableParams[i].AttachedData.FirstOrDefault(
                        x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 151).ParamId);

                    if (!CheckParentVisibility(relation, bg_block, parentfolder))
                    continue;                       

                    var staticFolderIndexParam =
                    bg_table2d.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == StaticFolderID);
                    var staticFolderIndex = staticFolderIndexParam != null ? staticFolderIndexParam.Value : _noneValue.ToString();
                    if (staticFolderIndex != _noneValue.ToString() && staticFolderIndex == index.ToString())
                    {
                        isStaticFolderDgnaFloder = true;
                    }
                    if (!values.ContainsKey(staticFolderIndex))
                    {
                        values.Add(staticFolderIndex, bg_table2d.TableParams[i].Name);
                    }
                }
            }       

            //增加收藏的文件夹列表
            var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            var favouriteParam = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            // With the switch at "1", visible favourite folders are appended as well, keyed by
            // their index-111 value. A table counts when it has a name and its attached index-110
            // field exists and is not "0". Favourite folders never set the flag.
            if (favouriteParam.Value == "1")
            {
                var favouriteFolder =
                BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);
                for (int i = 0; i < favouriteFolder.Table2D.TableParams.Count; i++)
                {
                    var folderName = favouriteFolder.Table2D.TableParams[i].Name;
                    if (string.IsNullOrEmpty(folderName))
                        continue;

                    var favouriteParamvis = favouriteFolder.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 110).ParamId);
                    if (favouriteParamvis != null && favouriteParamvis.Value.Equals("0") == false)
                    {
                        var folderIndexparam = favouriteFolder.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                        var folderindex = (folderIndexparam == null ? _noneValue.ToString() : folderIndexparam.Value);
                        if (!values.ContainsKey(folderindex))
                        {
                            values.Add(folderindex, folderName);
                        }
                    }
                }
            }

            // DGNA folder names from DgnaFloderHelper are appended last, without a duplicate
            // check, so their keys must differ from those already in the list. A key other than
            // "-1" that equals the current folder sets the flag.
            foreach (var pair in DgnaFloderHelper.Instance.GetDgnaFloderTableNameDic(template))
            {
                if (pair.Key != _noneValue.ToString())
                {
                    if (pair.Key == index.ToString())
                    {
                        isStaticFolderDgnaFloder = true;
                    }
                }
                values.Add(pair.Key, pair.Value);
            }

            // A folder key that is no longer offered falls back to "-1" before the range and value
            // are written, so the parameter never holds a key outside its range. Example: value
            // "5" whose folder became hidden ends as "-1".
            if (!values.ContainsKey(index.ToString()))
            {
                index = _noneValue;
            }
            PTTContactTarget.SetRange(values);
            PTTContactTarget.SetRamValue(index.ToString());

            var favouriteFolderIndex = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
            var favouriteGroupId = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 125 == x.Index).ParamId);
            // With the switch at "1" and a static or DGNA folder selected, the folder's display
            // text is mirrored into fields 123 and 125, and 123 is locked. In every other case 123
            // is re-enabled. ChangeSelectedFolderIndexDefaultGroupIndex may change these fields
            // again afterwards.
            if (favouriteParam.Value == "1" && isStaticFolderDgnaFloder)
            {
                favouriteFolderIndex.UiValue = PTTContactTarget.UiValue;
                favouriteGroupId.UiValue = PTTContactTarget.UiValue;
                favouriteFolderIndex.Enable = false;
            }
            else
            {
                favouriteFolderIndex.Enable = true; 
            }

        }

        /// <summary>
        /// 获取小组名的显示字符串格式
        /// </summary>
        /// <param name="_groupBlock"></param>
        /// <param name="index"></param>
        /// <param name="aliasParamId"></param>
        /// <param name="StaticGroupIDParamId"></param>
        /// <returns></returns>
        private string GetGroupAlias(BlockData _groupBlock, int index, int aliasParamId, int StaticGroupIDParamId)
        {
            // Finds the first row of the group table whose StaticGroupIDParamId value parses to
            // index, and returns that row's alias display text. A missing block, table, row
            // collection, matching row or alias parameter gives an empty string. An id value that
            // is present but not numeric throws from int.Parse.
            string result = string.Empty;
            if (_groupBlock == null || _groupBlock.Table == null || _groupBlock.Table.RowParams == null)
            {
                return result;
            }
            RowItemParam rowparams = _groupBlock.Table.RowParams.FirstOrDefault(
                    row =>
                    {
                        ParamBase param = row.GetParamByParamId(StaticGroupIDParamId);
                        if (param != null)
                        {
                            return int.Parse(param.Value).Equals(index);
                        }
                        return false;
                    });

            if (rowparams == null)
            {
                return result;
            }
            ParamBase aliasparam = rowparams.GetParamByParamId(aliasParamId);
            if (aliasparam != null)
            {
                result = aliasparam.UiValue;
            }
            return result;
        }

        private Dictionary<int, string> GetFavouriteAPList(ComplexLink relation, TemplateBase template, string foldername)
        {
            // Builds the contact options for a favourite folder chosen by display name: the
            // index-110 table whose Name equals foldername. With no such table the result is empty
            // and APPOCContactDic is left untouched. Otherwise the dictionary is cleared before
            // the rows are read.
            Dictionary<int, string> result = new Dictionary<int, string>();
            var table2d =
                BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);

            var folderTable = table2d.Table2D.TableParams.FirstOrDefault(x => x.Name == foldername);

            if (folderTable == null)
                return result;

            var bgTable =
               BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false).Table;
            var indexParamId = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId;
            var aliasParamId = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 8).ParamId;
            APPOCContactDic.Clear();
            // A row adds its index-112 value as key and its index-115 display text as label when
            // all of these hold: the key is numeric, the index-113 field is not "2", the index-114
            // field is not "1", and the key is new. Rows whose index-114 field is "4" or "5" also
            // go into APPOCContactDic. Example: rows (3,"1"), (4,"4") and (4,"0") give {4}, and
            // APPOCContactDic {4}.
            foreach (var row in folderTable.RowParams)
            {
                var apIndex = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 112).ParamId);
                int index = 0;
                if (apIndex != null && int.TryParse(apIndex.Value, out index))
                {
                    if (!row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 113).ParamId).Value.Equals("2"))//去掉组和
                    {
                        var favouriteParamvis = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 114).ParamId);
                        if (favouriteParamvis.Value == "1" || result.ContainsKey(index))
                        { continue; }
                        var apAlias = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 115).ParamId);
                        if (favouriteParamvis.Value == "4" || favouriteParamvis.Value == "5")
                        {
                            APPOCContactDic.Add(index, apAlias.UiValue);
                        }
                        result.Add(index, apAlias.UiValue);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 更新TMO PTT联系人参数
        /// </summary>
        /// <param name="initiativeParamBases">主动参数列表</param>
        /// <param name="passivityParamBases">被动参数列表</param>
        /// <param name="relation">当前的关联规则</param>
        /// <param name="template">模板</param>
        private void UpdateTMOPTTContactParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            // Rebuilds the option list of the passive contact parameter for the folder selected in
            // passive index 0. A non-numeric folder value is reset to "-1" here as well. A
            // negative folder index leaves only the None entry.
            var CurrentFolderParam = passivityParamBases.FirstOrDefault(
                    u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            var PTTContactParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            int currentFloderIndex = 0;
            if (!int.TryParse(CurrentFolderParam.Value, out currentFloderIndex))
            {
                currentFloderIndex = _noneValue;
                CurrentFolderParam.SetRamValue(_noneValue.ToString());
            }

            var folderblock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template, false);
            Table2dParam folder_table = folderblock.Table2D;
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            if (currentFloderIndex >= 0)
            {
                var floderIndex = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 7).ParamId;
                // The selected folder is the index-2 table whose index-7 value parses to the
                // folder index; any table carrying that field must hold a number there. usedIds
                // holds the keys taken in the index-4 block, and those keys are kept out of the
                // contact options.
                var rowparams = folder_table.TableParams.FirstOrDefault(r =>
                {
                    var indexParam = r.AttachedData.FirstOrDefault(p => p.Id == floderIndex);
                    return indexParam != null && int.Parse(indexParam.Value) == currentFloderIndex;
                });

                var bgTable = BlockDataFactory.Instance.FindBlockData(
                    relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false).Table;
                var bgGroupTableBlock = BlockDataFactory.Instance.FindBlockData(
                    relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 4).BlockId, template, false).Table;
                var usedIds = GetBgGroupIndexs(bgGroupTableBlock, relation);

                var staticgroupparamid = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId;
                // When no static folder matches, the options come from the favourite and DGNA
                // folders instead, looked up by the folder's display text rather than its key.
                // With the switch at "1", favourite entries are merged first, skipping keys
                // already present.
                if (rowparams == null)
                {
                    var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
                    if (initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId).Value == "1")
                    {
                        GetFavouriteAPList(relation, template, CurrentFolderParam.UiValue).ToList().ForEach(pair =>
                        {
                            if (!values.ContainsKey(pair.Key.ToString()))
                            {
                                values.Add(pair.Key.ToString(), pair.Value);
                            }
                        });
                    }
                    var dgnaGroupTable = TemplateHelper.Instance.GetTable(template, DgnaFloderHelper.DgnaGroupBlockId);
                    var dgnaGroups = (DgnaFloderHelper.Instance.GetDGNAGroupNames(dgnaGroupTable));
                    var dgnaFolderTable = BlockDataFactory.Instance.FindBlockData(DgnaFloderHelper.DgnaFloderBlockId, template, false).Table2D.TableParams.FirstOrDefault(x => x.Name == CurrentFolderParam.UiValue);
                    if (dgnaFolderTable != null)
                    {
                        foreach (var row in dgnaFolderTable.RowParams)
                        {
                            var index = row.GetParamByParamId(DgnaFloderHelper.DgnaGroupIndexParamId);
                            if (index != null)
                            {
                                // Each group of the named DGNA folder is added under its index
                                // value, labelled with its name from the DGNA group table. Any
                                // exception from that add, such as a key already present, skips
                                // just that entry instead of stopping the rebuild.
                                try
                                {
                                    values.Add(index.Value, dgnaGroups[index.Value]);
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < rowparams.RowParams.Count; i++)
                    {
                        var indexParam = rowparams.RowParams[i].GetParamByParamId(
                            relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);

                        // For a static folder, each row's index-2 value is a candidate key. A row
                        // is skipped when its visibility field reads "2", when it lacks that
                        // field, or when its key is already used in the index-4 block.
                        if (indexParam != null && indexParam.Value != null)
                        {
                            var visiblity = rowparams.RowParams[i].GetParamByParamId(this.FolderGroupVisiblity);
                            if ((visiblity != null)
                            && (!visiblity.Value.Equals("2"))
                            && (!usedIds.Contains(indexParam.Value)))
                            {
                                //查找当前索引在GroupInfo中的小组信息
                                var staticgrouprow = bgTable.RowParams.FirstOrDefault(row => {
                                    var param = row.GetParamByParamId(staticgroupparamid);
                                    return (param != null && param.Value == indexParam.Value);
                                });

                                // A key with no static group in the index-0 table is looked up
                                // among the DGNA groups by TMODGNAGroupID and labelled with its
                                // DGNA name. A key found in neither place is dropped.
                                if (staticgrouprow == null)
                                {
                                    //默认的GroupInfo中删除小组后，文件夹配置的索引值无法找到
                                    //DGNA的先过来相关的小组信息的冗余处理
                                    var tabledgna = TemplateHelper.Instance.GetTable(template, DgnaFloderHelper.DgnaGroupBlockId);
                                    var dgna_groupname = (DgnaFloderHelper.Instance.GetDGNAGroupNames(tabledgna));
                                    staticgrouprow = tabledgna.RowParams.FirstOrDefault(row =>
                                    {
                                        var param = row.GetParamByParamId(DgnaFloderHelper.TMODGNAGroupID);
                                        return (param != null && param.Value == indexParam.Value);
                                    });

                                    if ((staticgrouprow != null) && (!values.ContainsKey(indexParam.Value)))
                                    {
                                        values.Add(indexParam.Value, dgna_groupname[indexParam.Value]);
                                    }
                                }
                                else
                                {
                                    // A static group is offered under its index-8 value, the same
                                    // value it was matched on, labelled with the display text of
                                    // its index-0 parameter. Example: row key "12" matching a
                                    // static group whose index-0 text is "Ops" gives option
                                    // 12→Ops.
                                    var groupid = staticgrouprow.GetParamByParamId(
                                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                                    if (groupid != null)
                                    {
                                        var groupalias = staticgrouprow.GetParamByParamId(
                                            relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);
                                        var key = (groupalias == null ? _noneValue.ToString() : groupalias.Value);
                                        if (!values.ContainsKey(key))
                                        {
                                            values.Add(key, groupid.UiValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            PTTContactParam.SetRange(values);
            // With no folder, the contact is forced to "-1". Otherwise the current contact key is
            // kept if the new range still offers it, and becomes "-1" if not; a null value counts
            // as "-1". Example: contact "12" becomes "-1" after a folder change whose options lack
            // 12.
            if (CurrentFolderParam.Value.Equals(_noneValue.ToString()))
            {
                PTTContactParam.SetRamValue(_noneValue.ToString());
            }
            else
            {
                string value = PTTContactParam.Value ?? _noneValue.ToString();
                if (!values.ContainsKey(value))
                    value = _noneValue.ToString();
                PTTContactParam.SetRamValue(value.ToString());
            }

            // When no contact is selected and isStaticFolderDgnaFloder is false, fields 123 and
            // 124 are re-enabled. The flag comes from UpdateCurrentFloderParam, which has to run
            // just before this method for the flag to describe the current folder.
            if ((PTTContactParam.Value == _noneValue.ToString())
                && (!isStaticFolderDgnaFloder))
            {
                ParamBase StaticFolderIndexParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
                ParamBase StaticFolderIDParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 124 == x.Index).ParamId);
                StaticFolderIndexParam.Enable = true;
                StaticFolderIDParam.Enable = true;
            }
        }

        /// <summary>
        /// 更新TMO PTT联系人的Folder参数
        /// </summary>
        /// <param name="folder_table"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void UpdateFloderPreDefaultGroupParam(TableParam folder_table, ComplexLink relation, TemplateBase template)
        {
            // Builds, for one folder table, the list of its groups as shown in the folder
            // configuration. The list becomes the range of the folder's own attached field with
            // the passive index-1 ParamId. A row counts when its index-2 value is numeric, the
            // index-0 block has a static group with that number in its index-8 field, and the
            // row's visibility field is present and not "2".
            var bgGroupTableBlock = BlockDataFactory.Instance.FindBlockData(
                    relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false).Table;
            var staticgroupparamid = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId;
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            for (int i = 0; i < folder_table.RowParams.Count; i++)
            {
                var indexParam = folder_table.RowParams[i].GetParamByParamId(
                    relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);

                if (indexParam != null)
                {
                    int index = 0;
                    if (int.TryParse(indexParam.Value, out index))
                    {
                        var rowparams = bgGroupTableBlock.RowParams.FirstOrDefault(
                            row =>
                            {
                                var param = row.GetParamByParamId(staticgroupparamid);
                                if (param != null)
                                {
                                    // Values are compared as numbers, so "07" and "7" match. Every
                                    // index-8 value present in the index-0 table has to be
                                    // numeric, since int.Parse runs on each one until a match is
                                    // found.
                                    return int.Parse(param.Value).Equals(index);
                                }
                                return false;
                            });

                        if (rowparams != null)
                        {

                            var visiblity = folder_table.RowParams[i].GetParamByParamId(this.FolderGroupVisiblity);
                            if ((visiblity != null) && (!visiblity.Value.Equals("2")))
                            {
                                // The option key is the static group's index-8 value and the label
                                // is its index-0 display text; the first row wins a repeated key.
                                // Example: row index "7" matching a group whose index-0 text is
                                // "Team A" adds 7→Team A.
                                var staticGroupIdParam = rowparams.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                                if (staticGroupIdParam != null)
                                { //这个只是配置窗口里面的文件夹和小组的关系显示，所以里面存储的应该是UI显示的文本，而不是RAW Value的数值.
                                    var staticGroupIndexParam = rowparams.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);
                                    var value = (staticGroupIndexParam == null ? _noneValue.ToString() : staticGroupIndexParam.Value);
                                    if (!values.ContainsKey(value))
                                    {
                                        values.Add(value, staticGroupIdParam.UiValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The folder table needs to carry this attached field, because its range is set
            // without a null check.
            var collectionField = folder_table.AttachedData.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            collectionField.SetRange(values, true);
        }

        /// <summary>
        /// 获取静态小组序号表中已经使用的序号
        /// </summary>
        /// <param name="bgGroupTable">静态小组序号表</param>
        /// <param name="relation">关联定义</param>
        /// <returns>已经被文件夹使用的小组序号列表</returns>
        private List<string> GetBgGroupIndexs(TableParam bgGroupTable, ComplexLink relation)
        {
            // Returns every non-null index-4 value in the table's rows as strings, in row order
            // and with repeats. A null table or relation gives an empty list. Callers compare
            // these strings directly with folder row keys, so "07" and "7" count as different
            // entries.
            List<string> result = new List<string>();
            if (bgGroupTable == null || relation == null) return result;
            foreach (RowItemParam row in bgGroupTable.RowParams)
            {
                ParamBase indexId = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId);
                if ((indexId != null) && (indexId.Value != null))
                    result.Add(indexId.Value);
            }

            return result;
        }
    }
}
