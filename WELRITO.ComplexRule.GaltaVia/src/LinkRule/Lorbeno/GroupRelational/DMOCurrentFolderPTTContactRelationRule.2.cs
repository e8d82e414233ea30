/*
 * Keeps two passive parameters, a DMO current folder and a PTT contact, consistent with a
 * template's folder tables, group name list and favourites folder block, and sets which favourites
 * and passive parameters are enabled. AppliedPassivityParamRule is the entry point. It looks at
 * the kind of change event and the block it came from, may first clear or remap the stored values,
 * and then rebuilds through UpdateDMOCurrentFloderParam, UpdateDMOPTTContactParam,
 * RefreshFolderAndGroup and ChangeSelectedFolderIndexDefaultGroupIndex, in that order. The order
 * matters because the contact list is built from the folder value the first step has just
 * validated. The isStaticFolderDgnaFloder flag and APPOCContactDic are instance state written by
 * earlier steps and read by later ones. Throughout, -1 (_noneValue) means nothing is selected.
 */
using WELRITO.ComplexRule.LinkRuleBase;
using CommonBase.BaseDefine;
using System.Collections.Generic;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Linq;
using DotNet.Language;
using DotNet.Utility;
using WELRITO.Special;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// Link rule that changes no values through its return value (AppliedPassivityParamRule always
    /// returns null). It works by mutating the ParamBase objects it is given and the table data it
    /// finds through BlockDataFactory, so each call depends on the instance fields at the bottom of
    /// the class.
    /// </summary>
    public class DMOCurrentFolderPTTContactRelationRule : ComlpexRuleBase
    {
        #region Override Functions

        /// <summary>
        /// Reports the product family this rule is registered under.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.CLR_LORBENO;
        }

        //联动类型：DMO当前目录和PTT联系人的关系
        public override int GetLinkType()
        {
            return 4252;
        }
        
        /// <summary>
        /// Locks or unlocks the favourites folder and favourites contact parameters according to
        /// the current passive selection. If a contact is selected (not -1), that contact is not in
        /// APPOCContactDic, and the favourites switch is not "0", the displayed texts of the DMO
        /// folder and the contact are copied into the favourites parameters, and both are disabled
        /// so they mirror the selection. Otherwise, when the current folder is a visible static
        /// folder, only the contact is re-enabled. In every other case both are re-enabled.
        /// </summary>
        private void ChangeSelectedFolderIndexDefaultGroupIndex(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, ParamBase PTTContactParam)
        {
            // Each lookup has two steps: find the relation entry whose Index is the given enum
            // member, then find the parameter whose Id equals that entry's ParamId.
            ParamBase favouriteswitch = initiativeParamBases.FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)GenericInitiativeParam.LORBENO_DMOFavouritesSwitch).ParamId);
            ParamBase APOC_FavouriteParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFolder == (GenericInitiativeParam)x.Index).ParamId);
            ParamBase APOC_FavouriteContactParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteContact == (GenericInitiativeParam)x.Index).ParamId);
            // The contact value is expected to be an integer key such as -1 or a group index, as
            // written by UpdateDMOPTTContactParam.
            int contactparam = int.Parse(PTTContactParam.Value);
            // APPOCContactDic holds the favourites contacts whose group index is "4" or "5", as of
            // the last GetFavouriteAPList call, and such contacts never lock the favourites
            // parameters. Example: contact "7" with 7 absent from the dictionary and the switch at
            // "1" takes this branch.
            if (!APPOCContactDic.ContainsKey(contactparam) &&
                PTTContactParam.Value != _noneValue.ToString() &&
                favouriteswitch.Value != "0")
            {                
                ParamBase DMO_FloderParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault( x => PassivityLinkBehavior.LORBENO_DMO_FloderParam == (PassivityLinkBehavior)x.Index).ParamId );
                // UiValue, the displayed text, is copied rather than Value, so the favourites
                // parameters show the same labels as the passive ones.
                APOC_FavouriteParam.UiValue = DMO_FloderParam.UiValue;
                APOC_FavouriteParam.Enable = false;
                APOC_FavouriteContactParam.UiValue = PTTContactParam.UiValue;
                APOC_FavouriteContactParam.Enable = false;
            }
            else if (isStaticFolderDgnaFloder)
            {
                // Depends on isStaticFolderDgnaFloder from the latest UpdateDMOCurrentFloderParam
                // run. The favourites folder parameter's enabled state is left as that method set
                // it.
                APOC_FavouriteContactParam.Enable = true;
            }
            else  
            {
                APOC_FavouriteParam.Enable = true;
                APOC_FavouriteContactParam.Enable = true;
            }
        }

        //被动参数选择下发规则
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing input ends the rule without changes. The template is required because
            // every table lookup below goes through BlockDataFactory with it.
            if (initiativeParamBases == null ||
                !initiativeParamBases.Any() ||
                passivityParamBases == null ||
                !passivityParamBases.Any() ||
                relation == null ||
                template == null)
            { return null; }
            ParamBase initiativeProductTypeParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCChangeProductType == (GenericInitiativeParam)x.Index).ParamId);
            // When the product type value is "33", both favourites parameters are just re-enabled.
            // The passive folder and contact keep their values and no rebuild runs.
            if (initiativeProductTypeParam.Value == "33")
            {
                ParamBase APOC_FavouriteParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFolder == (GenericInitiativeParam)x.Index).ParamId);
                ParamBase APOC_FavouriteContactParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteContact == (GenericInitiativeParam)x.Index).ParamId);
                APOC_FavouriteParam.Enable = true;
                APOC_FavouriteContactParam.Enable = true;
                return null;
            }

            // These are resolved once and are the same objects the helper methods look up again,
            // so values the helpers set are visible here afterwards.
            ParamBase DMO_FloderParam = passivityParamBases.FirstOrDefault( u=>u.Id == relation.PassivityParamCollection.FirstOrDefault( x=>PassivityLinkBehavior.LORBENO_DMO_FloderParam == (PassivityLinkBehavior)x.Index).ParamId );
            ParamBase PTT_ContactParam = passivityParamBases.FirstOrDefault(u=>u.Id ==relation.PassivityParamCollection.FirstOrDefault( x => PassivityLinkBehavior.LORBENO_PTT_ContactParam == (PassivityLinkBehavior)x.Index).ParamId );

            // With no event, the full rebuild runs unconditionally. The lock step also runs here
            // even when the folder ends at -1, which the needChange path below skips.
            if (null == args)
            {
                UpdateDMOCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateDMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                ChangeSelectedFolderIndexDefaultGroupIndex(initiativeParamBases, passivityParamBases,relation, PTT_ContactParam);
                return null;
            }

            //判断是否需要更改
            bool needChange = false;
            // Each event type sets needChange only when it touches a block or parameter this rule
            // reads. Events from other blocks fall through with needChange still false and do
            // nothing.
            if (args is ValueChangedArgs)
            {
                ValueChangedArgs val = args as ValueChangedArgs;
                // Value changes to any of these initiative parameters affect the folder list, the
                // contact list or the enable states, so they trigger the rebuild at the end.
                if (val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteActiveFolder == (GenericInitiativeParam)x.Index).ParamId) ||
                   val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_ROWTABLE == (GenericInitiativeParam)x.Index).ParamId) ||
                   val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_ISGROUPSVISIVLE == (GenericInitiativeParam)x.Index).ParamId) ||
                   val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER == (GenericInitiativeParam)x.Index).ParamId) ||
                   val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_DMOFavouritesSwitch == (GenericInitiativeParam)x.Index).ParamId) ||
                   val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCChangeProductType == (GenericInitiativeParam)x.Index).ParamId) ||
                   val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteGroupType == (GenericInitiativeParam)x.Index).ParamId) ||
                   val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteActiveGroups == (GenericInitiativeParam)x.Index).ParamId) ||
                   val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_VOC == (GenericInitiativeParam)x.Index).ParamId) ||
                   val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_VIS == (GenericInitiativeParam)x.Index).ParamId) ||
                   val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_PARENTID == (GenericInitiativeParam)x.Index).ParamId))
                {
                    needChange = true;
                }
                //修改的是储存联系人的下拉框中，所选择的编组选项
                if (val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteActiveGroups == (GenericInitiativeParam)x.Index).ParamId))
                {
                    // This lock step runs before the rebuild at the end, so it still sees the
                    // previous APPOCContactDic and flag. Because ActiveGroups also sets
                    // needChange, the step runs again after the rebuild if a folder is selected.
                    ChangeSelectedFolderIndexDefaultGroupIndex(initiativeParamBases, passivityParamBases, relation, PTT_ContactParam);
                }

                //清0操作
                if (val.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCChangeProductType == (GenericInitiativeParam)x.Index).ParamId))
                {
                    // Product type values other than "33" reach this point, because "33" returned
                    // earlier. Both passive values go to -1 before the rebuild, so the folder
                    // stays -1 and the final lock step is skipped.
                    DMO_FloderParam.SetRamValue(_noneValue.ToString());
                    PTT_ContactParam.SetRamValue(_noneValue.ToString());
                }
            }
            else if (args is RowChangedArgs)
            {
                RowChangedArgs row = args as RowChangedArgs;
                // The empty then-branch leaves needChange false for rows outside the group name
                // list, the folder table and the favourites folder block.
                if (!row.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_NAMEList == (GenericInitiativeParam)x.Index).BlockId) &&
                    !row.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)x.Index).BlockId) &&
                    !row.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER == (GenericInitiativeParam)x.Index).BlockId))
                { }
                else
                {
                    needChange = true;
                }
            }
            else if (args is AddRowArgs)
            {
                AddRowArgs row = args as AddRowArgs;                
                // The folder table is matched by the table's block while the favourites block is
                // matched by the row's block. Any match rebuilds.
                if (!row.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)x.Index).BlockId) &&
                    !row.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER == (GenericInitiativeParam)x.Index).BlockId))
                { }
                else
                {
                    needChange = true;
                }
            }
            else if (args is BatchAddRowArgs)
            {
                BatchAddRowArgs row = args as BatchAddRowArgs;                
                // Same rule as a single added row, but both blocks are matched through
                // CurrentTable.
                if (!row.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)x.Index).BlockId) &&
                    !row.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER == (GenericInitiativeParam)x.Index).BlockId))
                { }
                else
                {
                    needChange = true;
                }
            }
            else if (args is DeleteRowArgs)
            {
                DeleteRowArgs row = args as DeleteRowArgs;
                // Deleting from the group name list rebuilds immediately. The contact is then
                // reselected by its displayed text, so it follows the same label even if its key
                // is different after the rebuild. needChange stays false, so the rebuild does not
                // run twice and the final lock step is not run.
                if (row.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_NAMEList == (GenericInitiativeParam)x.Index).BlockId))
                {
                    //修改的是编组，并且删除的编组刚好是已储存的编组中，所选中的编组
                    string delTmp = PTT_ContactParam.UiValue;
                    UpdateDMOCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);                    
                    // ContainsUiValue matches on displayed text. The key is then taken from the
                    // first range entry with that text. Example: contact shown as "Alpha", rebuilt
                    // range {-1:"None", 4:"Alpha"}, gives value "4". If "Alpha" is gone, the
                    // contact becomes -1.
                    if (null != PTT_ContactParam.CollectionRange && PTT_ContactParam.CollectionRange.ContainsUiValue(delTmp))
                    {
                        PTT_ContactParam.SetRamValue(PTT_ContactParam.CollectionRange.Values.FirstOrDefault(p => p.Value == delTmp).Key.ToString());
                    }
                    else
                    {
                        PTT_ContactParam.SetRamValue(_noneValue.ToString());
                    }
                }
                else
                {
                    //修改的是家目录，并且删除的目录刚好是已储存的目录中，所选中的目录
                    if (row.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)x.Index).BlockId))
                    {
                        // A row deleted from a folder table may name the selected contact's group.
                        // The helper resets the contact when it does, and the rebuild then
                        // refreshes both lists.
                        DeleteDRANONOHomeFloderRow(DMO_FloderParam, PTT_ContactParam, args, relation, template);
                        needChange = true;
                    }
                    else
                    {
                        // Deletions in any other block still rebuild, because the favourites
                        // tables also feed the lists.
                        needChange = true;
                    }
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                BatchDeleteRowArgs rows = args as BatchDeleteRowArgs;
                // Batch row deletion follows the same two paths as a single deletion: reselect by
                // text for the group name list, helper plus rebuild otherwise.
                if (rows.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_NAMEList == (GenericInitiativeParam)x.Index).BlockId))
                {
                    // The text is captured before the rebuild, because the rebuild replaces the
                    // range and may change the contact value.
                    string delTmp = PTT_ContactParam.UiValue;
                    UpdateDMOCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);                    
                    if (null != PTT_ContactParam.CollectionRange && PTT_ContactParam.CollectionRange.ContainsUiValue(delTmp))
                    {
                        PTT_ContactParam.SetRamValue(PTT_ContactParam.CollectionRange.Values.FirstOrDefault(p => p.Value == delTmp).Key.ToString());                        
                    }
                    else
                    {
                        PTT_ContactParam.SetRamValue(_noneValue.ToString());                        
                    }
                }
                else
                {
                    if (rows.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)x.Index).BlockId))
                    {
                        DeleteDRANONOHomeFloderRow(DMO_FloderParam, PTT_ContactParam, args, relation, template);
                        needChange = true;
                    }
                    else
                    {
                        needChange = true;
                    }
                }
            }
            else if (args is AddTableArgs)
            {
                AddTableArgs table = args as AddTableArgs;
                // A new table in either the folder block or the favourites block can add an entry
                // to the folder list, so both rebuild. Other blocks are ignored.
                if (table.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)x.Index).BlockId))
                {
                    needChange = true;
                }
                else if (table.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER == (GenericInitiativeParam)x.Index).BlockId))
                {
                    needChange = true;
                }
            }
            else if (args is DeleteTableArgs)
            {
                DeleteTableArgs table = args as DeleteTableArgs;
                if (table.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)x.Index).BlockId))
                {
                    // This is a whole folder deleted. The current folder is cleared if it was the
                    // deleted table, and the rebuild below then drops the stale contact.
                    DeleteDRANONOHomeFloderTable(DMO_FloderParam, PTT_ContactParam, args, relation);
                    needChange = true;
                }
                else if (table.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER == (GenericInitiativeParam)x.Index).BlockId))
                {
                    needChange = true;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                BatchDeleteTableArgs table = args as BatchDeleteTableArgs;
                // Batch table deletion mirrors the single case. The helper clears the folder if
                // any deleted table carried it.
                if (table.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)x.Index).BlockId))
                {
                    DeleteDRANONOHomeFloderTable(DMO_FloderParam, PTT_ContactParam, args, relation);
                    needChange = true;
                }
                else if (table.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER == (GenericInitiativeParam)x.Index).BlockId))
                {
                    needChange = true;
                }
            }
            else if (args is Table2DMoveArgs)
            {
                Table2DMoveArgs table = args as Table2DMoveArgs;
                if (table.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)x.Index).BlockId))
                {
                    // Moving tables does not change static folder ids. The helper only normalises
                    // a non-integer folder value before the rebuild.
                    MoveDRANONOHomeFloderTable(DMO_FloderParam, PTT_ContactParam, args);
                    needChange = true;
                }
                else if (table.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER == (GenericInitiativeParam)x.Index).BlockId))
                {
                    needChange = true;
                }
            }

            // Rebuild order: folder list first, then contact list for that folder, then favourites
            // pruning, then locking.
            if (needChange)
            {
                UpdateDMOCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateDMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                // After the rebuild, locking is applied only when a folder is still selected. With
                // folder -1, the enable states stay as the rebuild steps left them.
                if (!DMO_FloderParam.Value.Equals(_noneValue.ToString()))
                {
                    ChangeSelectedFolderIndexDefaultGroupIndex(initiativeParamBases, passivityParamBases, relation, PTT_ContactParam);
                }
            }

            // Results are carried by the mutated parameters, not by a returned collection.
            return null;
        }

        /// <param name="CurrentFolderParam">DMO当前目录【DRANONO Home Folders.mo6_index】</param>
        /// <param name="PTTContactParam">DMO当前目录下的联系人</param>
        /// <param name="args"></param>
        private void MoveDRANONOHomeFloderTable(ParamBase CurrentFolderParam, ParamBase PTTContactParam, BaseSourceArgs args)
        {
            if (null == args)//没有操作项目不需要监控
            {
                return;
            }
            //限定修改的是folder表
            if (!(args is Table2DMoveArgs))
            {
                return;
            }
            // The folder value is a static folder id, which a move does not change, so the value
            // is kept as it is.
            int folderindex = 0;
            // TryParse also writes 0 on failure, but the value is discarded because the method
            // returns.
            if (!int.TryParse(CurrentFolderParam.Value,out folderindex))
            {
                CurrentFolderParam.SetRamValue(_noneValue.ToString());
                return ;
            }
        }  
       
        /// <param name="CurrentFolderParam">DMO当前目录【DRANONO Home Folders.mo6_index】</param>
        /// <param name="PTTContactParam">DMO当前目录下的联系人</param>
        /// <param name="args"></param>
        private void DeleteDRANONOHomeFloderTable(ParamBase CurrentFolderParam, ParamBase PTTContactParam, BaseSourceArgs args, ComplexLink relation)
        {

            if (null == args)//没有操作项目不需要监控
            {
                return;
            }
            //限定修改的是folder表
            if (!(args is DeleteTableArgs) && !(args is BatchDeleteTableArgs))
            {
                return;
            }
            if (args is DeleteTableArgs)
            {
                DeleteTableArgs deleteArgs = args as DeleteTableArgs;
                int folderIndex = 0;
                // A folder value that is not an integer is reset to -1 before any table is
                // examined.
                if (!int.TryParse(CurrentFolderParam.Value, out folderIndex))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString());
                    return;
                }                
                // Only a deleted table whose static folder id equals the folder clears it. Other
                // values are left for the rebuild to validate against the new list.
                if (deleteArgs.DeletedTable.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GenericInitiativeParam.LORBENO_GROUP_THEFOLDERID).ParamId && int.Parse(p.Value) == folderIndex))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString());
                    return;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                BatchDeleteTableArgs deleteArgs = args as BatchDeleteTableArgs;
                int folderindex = 0;
                // A non-integer folder value is reset to -1 here as well, before the deleted
                // tables are checked.
                if (!int.TryParse(CurrentFolderParam.Value, out folderindex))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString());
                    return;
                }
                // With a batch delete, the folder is cleared if it is the static folder id of any
                // one of the deleted tables.
                if (deleteArgs.DeletedTables.Any(t => t.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GenericInitiativeParam.LORBENO_GROUP_THEFOLDERID).ParamId && int.Parse(p.Value) == folderindex)))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString());
                }
            }
        }

        /// <summary>
        /// Handles rows deleted from a table inside the folder block. It acts only when that table
        /// carries the current folder's static folder id, compared as text with the folder Value,
        /// so "5" and "05" do not match. It then resets the contact to -1 when the contact equals
        /// the deleted row's group value, or when the contact is not an integer. All other cases
        /// leave the values for the rebuild that follows.
        /// </summary>
        private void DeleteDRANONOHomeFloderRow(ParamBase CurrentFolderParam, ParamBase PTTContactParam, BaseSourceArgs args, ComplexLink relation , TemplateBase template)
        {
            if (null == args)
            {
                return;
            }
            
            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }

            // The folder block is looked up through the template, so the template must contain the
            // folder-table block.
            BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault( e=>GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE ==(GenericInitiativeParam)e.Index ).BlockId, template);
            Table2dParam folderTable = folderBlock.Table2D;
            if (args is DeleteRowArgs)
            {
                DeleteRowArgs deleteArgs = args as DeleteRowArgs;
                // IndexOf returns -1 when the edited table is not one of the folder block's
                // tables, which ends the method early.
                int curPos = folderTable.TableParams.IndexOf(deleteArgs.CurrentTable);
                // curPos is the table's position in the folder block. The method acts only when
                // the table's static folder id equals the stored current folder value.
                if (curPos<0 ||  !deleteArgs.CurrentTable.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GenericInitiativeParam.LORBENO_GROUP_THEFOLDERID).ParamId && CurrentFolderParam.Value.Equals(p.Value)))
                {
                    return;
                }

                // This also requires the edited table's own block to be the folder-table block.
                if (!deleteArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)e.Index).BlockId))
                {
                    return;
                }
                // The contact value is compared as text with the group the deleted row named. For
                // example, contact "3" with a deleted row naming group 3 resets to -1.
                if (PTTContactParam.Value.Equals( deleteArgs.DeletedRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)e.Index).ParamId)?.Value) )
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString());
                    return;
                }

                // A contact that did not match the deleted row but is not an integer is normalised
                // to -1. Integer contacts are kept and checked later against the rebuilt list.
                int contactindex = 0;
                if (!int.TryParse(PTTContactParam.Value, out contactindex))
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString());
                    return;
                }                                
            }
            else if (args is BatchDeleteRowArgs)
            {
                BatchDeleteRowArgs deleteArgs = args as BatchDeleteRowArgs;
                // Same preconditions as the single-row path: the table must belong to the folder
                // block and carry the current folder id.
                int curPos = folderTable.TableParams.IndexOf(deleteArgs.CurrentTable);
                if (curPos < 0 || !deleteArgs.CurrentTable.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GenericInitiativeParam.LORBENO_GROUP_THEFOLDERID).ParamId && CurrentFolderParam.Value.Equals(p.Value)))
                {
                    return;
                }

                if (!deleteArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)e.Index).BlockId))
                {
                    return;
                }
                List<int> deletedindexs = deleteArgs.DeletedIndexs.ToList();
                // With a batch delete, the contact is reset if its value matches the group any one
                // of the deleted rows named.
                if ( deleteArgs.DeletedRows.Exists(r=>PTTContactParam.Value.Equals(r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)e.Index).ParamId)?.Value) ) )
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString());
                    return;
                }
                // As in the single-row path, a non-integer contact left after the match check
                // becomes -1.
                int contactindex = 0;
                if (!int.TryParse(PTTContactParam.Value, out contactindex))
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString());
                }
            }
        }

        /// <summary>
        /// Tells whether any table in the favourites folder block has a folder index equal to
        /// folderindex. Tables without the index parameter count as -1. Example: folderindex 3 and
        /// a table whose index parameter is "3" give true. If -1 is tested, a table without the
        /// parameter matches.
        /// </summary>
        private bool FavouriteFolderContains(ComplexLink relation, TemplateBase template, int folderindex)
        {
            BlockData contactBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER).BlockId, template);
            int i;
            for (i = 0; i < contactBlock.Table2D.TableParams.Count; ++i)
            {
                List<ParamBase> pptContactParams = contactBlock.Table2D.TableParams[i].AttachedData;
                ParamBase contactfolderparam = pptContactParams.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteFolderIndex).ParamId);
                int thatfolderindex = contactfolderparam == null ? _noneValue : int.Parse(contactfolderparam.Value);
                if (thatfolderindex == folderindex)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each favourites table whose folder index equals folderindex, removes from the
        /// contact range every key other than -1 that equals a group id in one of that table's rows
        /// whose group index is "0". The contact is then set to -1 for each matching table, even
        /// when the contact has no range.
        /// </summary>
        private void DeleteAllFavouriteGroup(ComplexLink relation, TemplateBase template, int folderindex, ParamBase PTTContactParam)
        {
            BlockData contactBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER).BlockId, template);
            for (int i = 0; i < contactBlock.Table2D.TableParams.Count; ++i)
            {
                TableParam tablerow = contactBlock.Table2D.TableParams[i];
                List<ParamBase> pptContactParams = contactBlock.Table2D.TableParams[i].AttachedData;
                ParamBase contactfolderparam = pptContactParams.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteFolderIndex).ParamId);
                int thatfolderindex = contactfolderparam == null ? _noneValue : int.Parse(contactfolderparam.Value);
                if (thatfolderindex == folderindex)
                {
                    if (PTTContactParam.CollectionRange != null)
                    {
                        // The range is copied into a new dictionary, so entries are removed from
                        // the copy and the result is handed back through SetRange.
                        Dictionary<string, string> contactdic = new Dictionary<string, string>(PTTContactParam.CollectionRange.Values);
                        int kj = 0; 
                        // The position advances only when nothing was removed, because Remove
                        // shifts later elements down and ElementAt(kj) then already points at the
                        // next entry.
                        while (kj < contactdic.Count)
                        {
                            var item = contactdic.ElementAt(kj);
                            if (item.Key != _noneValue.ToString() &&
                               tablerow.RowParams.Any(r => r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteGroupID).ParamId).Value.Equals(item.Key) && 
                               r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteGroupIndex).ParamId).Value.Equals("0")
                              )
                            )
                            {
                                contactdic.Remove(item.Key);
                            }
                            else
                            {
                                kj++;
                            }
                        }
                        PTTContactParam.SetRange(contactdic);
                    }
                    PTTContactParam.SetRamValue(_noneValue.ToString());
                }
            }
        }

        /// <summary>
        /// Resolves conflicts between the passive folder and the favourites folders. It does
        /// nothing when the favourites switch is "1". When the switch is "0", it re-enables the
        /// favourites parameters. If the current folder is also a favourites folder, it drops all
        /// favourites folders from the folder list, clears and disables the folder, prunes and
        /// clears the contact, and disables it. For other switch values it re-enables both passive
        /// parameters.
        /// </summary>
        private void RefreshFolderAndGroup(ICollection<ParamBase> initiativeParamBases,
        ICollection<ParamBase> passivityParamBases,
        ComplexLink relation, TemplateBase template)
        {
            ParamBase sortswitch = initiativeParamBases.FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)GenericInitiativeParam.LORBENO_DMOFavouritesSwitch).ParamId);

            if (sortswitch.Value == "1")
                return;
            

            // Folderd_Parm reads the same switch as sortswitch. Since "1" has already returned,
            // the else branch below runs only for values other than "0" and "1".
            ParamBase Folderd_Parm = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_DMOFavouritesSwitch == (GenericInitiativeParam)x.Index).ParamId);
            //被动参数 DRANONO folder
            ParamBase DMO_Folder_Parm = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => PassivityLinkBehavior.LORBENO_DMO_FloderParam == (PassivityLinkBehavior)x.Index).ParamId);
            ParamBase ContactParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => PassivityLinkBehavior.LORBENO_PTT_ContactParam == (PassivityLinkBehavior)x.Index).ParamId);
            ParamBase APOC_FavouriteParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFolder == (GenericInitiativeParam)x.Index).ParamId);
            ParamBase APOC_FavouriteContactParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteContact == (GenericInitiativeParam)x.Index).ParamId);

            if (Folderd_Parm.Value == "0")
            {
                APOC_FavouriteParam.Enable = true;
                APOC_FavouriteContactParam.Enable = true;
                int FloderIndex = _noneValue;
                // A folder value that does not parse, or -1, means there is nothing to reconcile
                // and the passive values are left as they are.
                if (!int.TryParse(DMO_Folder_Parm.Value, out FloderIndex))
                {
                    FloderIndex = _noneValue;
                }
                if (FloderIndex == _noneValue)
                {
                    return;//not change UIvalue
                }
                // Example: current folder 5 with a favourites table whose folder index is "5"
                // takes this branch. Folder 6 with no such table leaves everything unchanged apart
                // from the enabling above.
                if (FavouriteFolderContains(relation, template, FloderIndex))
                {
                    if (null != DMO_Folder_Parm.CollectionRange)
                    {
                        Dictionary<string, string> FolderDic = new Dictionary<string, string>(DMO_Folder_Parm.CollectionRange.Values);
                        int i = 0;
                        while (i < FolderDic.Count)
                        {
                            var item = FolderDic.ElementAt(i);
                            // Range keys are the integer strings built in
                            // UpdateDMOCurrentFloderParam, including "-1" for None, which is
                            // removed when some favourites table lacks the index parameter.
                            if(FavouriteFolderContains(relation, template, int.Parse(item.Key)))
                            {
                                FolderDic.Remove(item.Key);
                            }
                            else
                            {
                                i++;
                            }
                        }
                        DMO_Folder_Parm.SetRange(FolderDic);
                    }
                    // The folder value is cleared after its range has been pruned, so the stored
                    // value is the None key.
                    DMO_Folder_Parm.SetRamValue(_noneValue.ToString());
                    DMO_Folder_Parm.Enable = false;
                    // FloderIndex still holds the folder value read before the reset, so the
                    // contacts of that favourites folder are pruned.
                    DeleteAllFavouriteGroup(relation, template, FloderIndex, ContactParam);
                    ContactParam.Enable = false;
                    return; //not change UIvalue
                }
            }
            else
            {
                DMO_Folder_Parm.Enable = true;
                ContactParam.Enable = true;
            }
        }


        /// <summary>
        /// Walks up the parent chain and returns false as soon as an ancestor's visibility is "0".
        /// A parent id of "-1" ends the walk as top level, and a parent id found in no table also
        /// counts as visible. Example: A (parent -1, visible), B (parent A, visibility "0"), C
        /// (parent B). Checking C's parent gives false. Parent ids must end in -1 or an unknown id,
        /// because the walk has no depth limit.
        /// </summary>
        private bool CheckParentVisibility(ComplexLink relation, BlockData folderBlock, ParamBase FatherID)
        {
            if (FatherID.Value == "-1")
            {
                return true;
            }
            ParamBase thisVisibility;
            InitiativeParam visibility = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)GenericInitiativeParam.LORBENO_VIS);
            InitiativeParam parentfolderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)GenericInitiativeParam.LORBENO_GROUP_PARENTID);
            InitiativeParam folderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)GenericInitiativeParam.LORBENO_GROUP_ID);
            foreach (TableParam tableparam in folderBlock.Table2D.TableParams)
            {
                // The first table whose folder id equals the parent id is taken as the parent.
                // Tables after it with the same id are not checked.
                ParamBase thatfolderID = tableparam.AttachedData.FirstOrDefault(x => x.Id == folderid.ParamId);
                if (thatfolderID.Value == FatherID.Value)
                {
                    thisVisibility = tableparam.AttachedData.FirstOrDefault(x => x.Id == visibility.ParamId);
                    if (thisVisibility.Value == "0")
                    {
                        return false;
                    }
                    return CheckParentVisibility(relation, folderBlock, tableparam.AttachedData.FirstOrDefault(x => x.Id == parentfolderid.ParamId));
                }
            }            
            return true; // 未找到父文件夹 返回true
        }

        /// <summary>
        /// Rebuilds the DMO folder list and validates the folder value against it. Entries are
        /// keyed by static folder id and shown with the table name, for visible tables whose
        /// ancestors are also visible. When the favourites switch is "1", favourites folders are
        /// added by folder index. The folder is kept if its key survives and becomes -1 otherwise.
        /// The method also sets isStaticFolderDgnaFloder and locks or unlocks the favourites folder
        /// parameter.
        /// </summary>
        private void UpdateDMOCurrentFloderParam(ICollection<ParamBase> initiativeParamBases,
        ICollection<ParamBase> passivityParamBases,
        ComplexLink relation, TemplateBase template)
        {
            // This holds the relation's ParamId for the static folder id column, not a folder id
            // value.
            int _StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GenericInitiativeParam.LORBENO_GROUP_THEFOLDERID).ParamId;
           
            //active folder【DRANONO Home Folders.mo6_index】
             ParamBase DMO_FloderParam = passivityParamBases.FirstOrDefault( u=>u.Id == relation.PassivityParamCollection.FirstOrDefault( x=>PassivityLinkBehavior.LORBENO_DMO_FloderParam == (PassivityLinkBehavior)x.Index).ParamId );
               // A non-integer folder value is treated as -1 for the scan. The stored value is
               // replaced only at the SetRamValue below.
               int currentFloderIndex = _noneValue;
                 if (!int.TryParse(DMO_FloderParam.Value, out currentFloderIndex))
                 {
                      currentFloderIndex = _noneValue;
                 }
             BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)e.Index).BlockId, template);
            Table2dParam folderTable = folderBlock.Table2D;
             // The flag is reset on every call, so it reflects only this scan: a visible static
             // folder equal to the current folder.
             isStaticFolderDgnaFloder = false;


            Dictionary<string, string> folderValue = new Dictionary<string, string>();
            // Every range built by this class starts with the -1 key paired with the localized
            // "None" text.
            folderValue.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
           
             for (int i = 0; i < folderTable.TableParams.Count; i++)
             {
                    List<ParamBase> tableAttacheds = folderTable.TableParams[i].AttachedData;
                    //列表文件夹状态
                    ParamBase visibility = tableAttacheds.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GenericInitiativeParam.LORBENO_GROUP_ISGROUPSVISIVLE).ParamId);
                    // Hidden tables (visibility "0") are left out even if they hold the current
                    // folder, which then resets to -1 below.
                    if (!visibility.Value.Equals("0"))     //可见
                    {
                        List<ParamBase> tableAttached = folderTable.TableParams[i].AttachedData;
                        //父类ID
                        ParamBase fatherID = tableAttached.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GenericInitiativeParam.LORBENO_GROUP_PARENTID).ParamId);
                        if (CheckParentVisibility(relation, folderBlock, fatherID))//检查父类文件夹可见性
                        {
                            //静态文件夹ID
                            ParamBase staticFolder = tableAttacheds.FirstOrDefault(x => x.Id == _StaticFolderID);
                            // A table without a static folder id gets key -1. That key is already
                            // taken by None, so the table is skipped.
                            int staticFolderId = (null == staticFolder) ? _noneValue : int.Parse(staticFolder.Value);
                            if (staticFolderId != _noneValue && staticFolderId == currentFloderIndex)
                            {
                                isStaticFolderDgnaFloder = true;
                            }
                            // When two tables share a static folder id, the first visible one
                            // supplies the label.
                            if (!folderValue.ContainsKey(staticFolderId.ToString()))//文件夹重名时2选1
                            {
                                folderValue.Add(staticFolderId.ToString(), folderTable.TableParams[i].Name);
                            }                            
                        }
                    }
                } 
            //DRANONO Home收藏功能文件夹
            ParamBase sortswitch = initiativeParamBases.FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)GenericInitiativeParam.LORBENO_DMOFavouritesSwitch).ParamId);
            // Favourites folders are added only with the switch at "1". Their folder indexes share
            // the key space with static folder ids, and static folders win on clashes because they
            // were added first.
            if (sortswitch.Value == "1")
            {
                BlockData APOC_FolderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER == (GenericInitiativeParam)e.Index).BlockId, template);
                for (int i = 0; i < APOC_FolderBlock.Table2D.TableParams.Count; ++i)
                {
                    string foldername = APOC_FolderBlock.Table2D.TableParams[i].Name;
                    // Favourites tables with an empty name are skipped, because GetFavouriteAPList
                    // later finds a favourites table by its name.
                    if (!string.IsNullOrEmpty(foldername))
                    {
                        List<ParamBase> APOC_FolderParams = APOC_FolderBlock.Table2D.TableParams[i].AttachedData;
                        ParamBase ocvisibility = APOC_FolderParams.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER).ParamId);
                        if (null != ocvisibility && !ocvisibility.Value.Equals("0"))
                        {
                            ParamBase occontactfolderparam = APOC_FolderParams.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteFolderIndex).ParamId);
                            int occontactfolder = occontactfolderparam == null ? _noneValue : int.Parse(occontactfolderparam.Value);
                            // The key comes from the favourites folder index column. A table
                            // without that parameter would use -1 and is skipped because None
                            // holds that key.
                            if (!folderValue.ContainsKey(occontactfolder.ToString()))
                            {
                                folderValue.Add(occontactfolder.ToString(), foldername);
                            }//文件夹重复时2选1
                        }
                    }
                }
            }
            // Example: current folder 7 with keys {-1, 2, 5} gives -1. Current folder 5 is kept.
            if ( !folderValue.ContainsKey(currentFloderIndex.ToString()))
            {
                currentFloderIndex = _noneValue;
            }
            
            // The range is replaced before the value is set, so the value is applied against the
            // new list.
            DMO_FloderParam.SetRange(folderValue);
            DMO_FloderParam.SetRamValue(currentFloderIndex.ToString());

            // The variable pttcontactparam is the APOCFavouriteFolder initiative parameter, not
            // the passive contact.
            ParamBase pttcontactparam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFolder == (GenericInitiativeParam)x.Index).ParamId);
            // With favourites on and the current folder being a visible static folder, the
            // favourites folder shows the same label as the DMO folder and is locked. Otherwise it
            // is unlocked.
            if (sortswitch.Value == "1" && isStaticFolderDgnaFloder == true)
            {
                pttcontactparam.UiValue = DMO_FloderParam.UiValue;
                pttcontactparam.Enable = false;
            }
            else
            {
                pttcontactparam.Enable = true;
            }
        }
        /// <summary>
        /// Lists the contacts of the favourites table whose name equals foldername. Each row counts
        /// if its group id is an integer, its group type is not "2", its group index is not "0",
        /// and its id is not already listed; the id maps to the group name's displayed text. Rows
        /// with index "4" or "5" also go into APPOCContactDic, which is cleared first. Example: id
        /// 12, type "1", index "4", name "Ops" enters both with 12 to "Ops".
        /// </summary>
        Dictionary<int, string> GetFavouriteAPList(ComplexLink relation, TemplateBase template, string foldername)
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            BlockData contactBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteFOLDER).BlockId, template);
            TableParam contacttableparam = contactBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == foldername);
            // The clear happens only when this method runs, which is only for favourites folders.
            // In every other case APPOCContactDic keeps its earlier contents.
            APPOCContactDic.Clear();
            foreach (var row in contacttableparam.RowParams)
            {
                ParamBase APOCfoldercontactparam = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteGroupID).ParamId);
                int result = 0;
                if (null != APOCfoldercontactparam && int.TryParse(APOCfoldercontactparam.Value, out result))
                {
                    ParamBase folderid = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteGroupType).ParamId);
                    if (!folderid.Value.Equals("2"))
                    {
                        ParamBase groupindex = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteGroupIndex).ParamId);
                        if (groupindex.Value != "0" && !dic.ContainsKey(result))
                        {
                            ParamBase dmogroupname = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)GenericInitiativeParam.LORBENO_APOCFavouriteGroupName).ParamId);
                            if (groupindex.Value == "4" || groupindex.Value == "5")
                            {
                                APPOCContactDic.Add(result, dmogroupname.UiValue);
                            }
                            dic.Add(result, dmogroupname.UiValue);
                        }
                    }
                }
            }            
            return dic;
        }

        //被动【PTT ContactF】 = 主动下号 表4 RowTable + 编组；
        private void UpdateDMOPTTContactParam(ICollection<ParamBase> initiativeParamBases,
        ICollection<ParamBase> passivityParamBases,
        ComplexLink relation, TemplateBase template)
        {
            ParamBase current_dmo_param = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => PassivityLinkBehavior.LORBENO_DMO_FloderParam == (PassivityLinkBehavior)x.Index).ParamId);
            ParamBase contact_param = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => PassivityLinkBehavior.LORBENO_PTT_ContactParam == (PassivityLinkBehavior)x.Index).ParamId);
            int currentFloderIndex = 0;
            if (!int.TryParse(current_dmo_param.Value,out currentFloderIndex))
            {
                currentFloderIndex = _noneValue;
                current_dmo_param.SetRamValue(_noneValue.ToString());
            }
            BlockData dmoGroupBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)e.Index).BlockId, template);
            Table2dParam dmoGroupTable2dParam = dmoGroupBlock.Table2D;
            
            Dictionary<string, string> contactValue = new Dictionary<string, string>();
            contactValue.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            // Only non-negative folder keys are looked up. Any negative value leaves the list with
            // just None.
            if (currentFloderIndex >= 0)
            {
                int _StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)GenericInitiativeParam.LORBENO_GROUP_THEFOLDERID).ParamId;

                // The first folder table whose static folder id equals the current folder is
                // taken. int.Parse expects the id column to hold integers.
                TableParam selectedtableparam = dmoGroupTable2dParam.TableParams.FirstOrDefault(r =>
                   {
                       ParamBase staticfolderparam = r.AttachedData.FirstOrDefault(p => p.Id == _StaticFolderID);
                       return null != staticfolderparam && int.Parse(staticfolderparam.Value) == currentFloderIndex;
                   }
                );
                BlockData PTTBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_GROUP_NAMEList == (GenericInitiativeParam)e.Index).BlockId, template);
                TableParam pttContactTableParam = PTTBlock.Table;
                int staticgroupparamid = relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_GROUP_Index == (GenericInitiativeParam)x.Index).ParamId;
                // No matching folder table means the folder key came from the favourites block,
                // which only happens with the switch at "1".
                if (null == selectedtableparam)/*number53688: 文件夹或者联系人为空时储存的全部联系人 ，第二步开关打开，下号的是联系人*/
                {
                    InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)GenericInitiativeParam.LORBENO_DMOFavouritesSwitch);
                    ParamBase sortswitch = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
                    if (sortswitch.Value == "1")
                    {                        
                        // The favourites table is found by the folder's displayed text, so
                        // UpdateDMOCurrentFloderParam must already have set that range and value.
                        List<KeyValuePair<int, string>> resultlist = GetFavouriteAPList(relation, template, current_dmo_param.UiValue).ToList();
                        // A favourites group id of -1 is left out, because "None" already holds
                        // that key.
                        resultlist.ForEach(pair => { if (!contactValue.ContainsKey(pair.Key.ToString())) contactValue.Add(pair.Key.ToString(),pair.Value); });
                    }
                }
                else/* 文件夹不为空时 存储的收藏联系人需要分组 */
                {
                    // Each row of the folder's table points at a group through the value under the
                    // FOLDERTABLE parameter id. Rows whose value is missing or not an integer are
                    // skipped.
                    for (int j = 0; j < selectedtableparam.RowParams.Count; j++)
                    {
                        ParamBase contactindex = selectedtableparam.RowParams[j].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_GROUP_FOLDERTABLE == (GenericInitiativeParam)e.Index).ParamId);
                        int itmpdibe_index = 0;
                        if (contactindex != null && int.TryParse(contactindex.Value, out itmpdibe_index))
                        {
                            // The group name list row is matched on GROUP_Index, whose value must
                            // be an integer. Only the first matching row is used.
                            RowItemParam targetrow = pttContactTableParam.RowParams.FirstOrDefault(row =>
                            {
                                ParamBase groupIDParam = row.GetParamByParamId(staticgroupparamid);
                                return null != groupIDParam && int.Parse(groupIDParam.Value) == itmpdibe_index;
                            }
                               );
                            if (targetrow != null)
                            {
                                ParamBase _apListType = selectedtableparam.RowParams[j].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_GROUP_APListType == (GenericInitiativeParam)e.Index).ParamId);
                                // Rows whose APListType is "2" are left out of the contact list.
                                if (!(_apListType.Value.Equals("2")))
                                {
                                    ParamBase visibility = targetrow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_GROUP_NAMEList == (GenericInitiativeParam)e.Index).ParamId);
                                    if (null != visibility)
                                    {
                                        ParamBase uiValue = targetrow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => GenericInitiativeParam.LORBENO_GROUP_Index == (GenericInitiativeParam)e.Index).ParamId);
                                        // The contact key is the group index, not the row
                                        // position. Example: group index 3 named "Team B" adds 3
                                        // to "Team B". A later row with index 3 is ignored.
                                        int itmpidx = null == uiValue ? _noneValue : int.Parse(uiValue.Value);
                                        if (!contactValue.ContainsKey(itmpidx.ToString()))
                                        {                                           
                                            contactValue.Add(itmpidx.ToString(), visibility.UiValue);
                                        }//index不重复时，储存下拉框索引【PTT ContactF 的值为index】
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The range is set first, so the value chosen below is checked against this list.
            contact_param.SetRange(contactValue);
            
            // Here current_dmo_param.Value is compared as text with "-1", after the non-integer
            // reset above.
            if (current_dmo_param.Value.Equals(_noneValue.ToString()))
            {
                contact_param.SetRamValue(_noneValue.ToString());
            }
            else
            {
                int curctpos = _noneValue;
                if (!int.TryParse(contact_param.Value, out curctpos))
                {
                    curctpos = _noneValue;
                }
                // Example: contact "9" with keys {-1, 3, 4} becomes -1. Contact "4" is kept.
                if( !contactValue.ContainsKey(curctpos.ToString()) )
                {
                    curctpos = _noneValue;
                }
                contact_param.SetRamValue(curctpos.ToString());
            }
            


            // With no contact selected and the folder not a visible static folder, both favourites
            // parameters are unlocked. In other cases their state is left to
            // ChangeSelectedFolderIndexDefaultGroupIndex and UpdateDMOCurrentFloderParam.
            if (contact_param.Value == _noneValue.ToString() && isStaticFolderDgnaFloder == false)
            {                
                ParamBase pttcontactparam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteFolder == (GenericInitiativeParam)x.Index).ParamId);
                ParamBase favouritecontactparam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => GenericInitiativeParam.LORBENO_APOCFavouriteContact == (GenericInitiativeParam)x.Index).ParamId);
                pttcontactparam.Enable = true;
                favouritecontactparam.Enable = true;
            }
        }
        #endregion


        #region Private Variable
        /// <summary>
        /// Written only by UpdateDMOCurrentFloderParam and read by the later steps, so it keeps its
        /// value between rule calls on the same instance.
        /// </summary>
        private bool isStaticFolderDgnaFloder;
        /// <summary>
        /// Appears both as an int and, through ToString, as the "-1" key that every range here
        /// pairs with the localized None text.
        /// </summary>
        readonly int _noneValue = -1;//由于技术原因，使用-1作为没有选择的判断
        /// <summary>
        /// Keys are favourites group ids, filled by GetFavouriteAPList.
        /// ChangeSelectedFolderIndexDefaultGroupIndex reads it to leave the favourites parameters
        /// unlocked for these contacts.
        /// </summary>
        Dictionary<int, string> APPOCContactDic = new Dictionary<int,string>();
        #endregion     
    }
}
