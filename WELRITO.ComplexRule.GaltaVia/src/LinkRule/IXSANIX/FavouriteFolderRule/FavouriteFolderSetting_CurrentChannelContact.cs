/*
 * Keeps a favourites-folder and subscription screen in step with the user's actions by resetting a
 * fixed set of "current selection" parameters whenever certain blocks change.
 * AppliedPassivityParamRule first finds the feature-switch parameter and the first-level
 * favourites table. With no event arguments it only applies the switch to that table's edit
 * permissions. Otherwise it branches on the update source and calls InitData (full reset) or
 * InitSubGroupData (sub-group, contact-selection reset) when the triggering block or parameter is
 * one it tracks. Both reset helpers overwrite passivity parameters in place with language-specific
 * defaults. AppliedPassivityBlockRule lets block data pass through untouched for plain value
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.Data;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data.Language;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.FavouriteFolderRule
{
    //一级收藏+订阅
    public class FavouriteFolderSetting_CurrentChannelContact : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2065;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.FavouriteFolderSetting_CurrentChannelContact;
        }

        public override void SetSerialNumber()
        {
            SerialNumber = 2;
        }

        /// <summary>
        /// Returns null when nothing should be reported; otherwise returns a one-element list
        /// holding the initiative parameter of the first-level favourites list. The separate
        /// if-blocks below test args.Source against disjoint values, so at most one of them runs
        /// before the shared return at the end.
        /// </summary>
        protected override System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // The rule needs both parameter sets and the passivity mapping to be non-empty. It is
            // checked before anything else, because every later lookup reads from these
            // collections.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() ||
                relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any()) return null;
            // 参数配置
            var FavouriteFolder_switch = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 23);       // 收藏内容功能开关
            // The switch is matched by Index 23 in the relation, then resolved to the live
            // parameter by Id. The relation must contain an Index 23 entry, because its ParamId is
            // read without a null check.
            var FavouriteFolder_switch_PB = initiativeParamBases.FirstOrDefault(x => x.Id == FavouriteFolder_switch.ParamId);
            var FavouriteAdd = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 15); 	                //当前联系人列表 - "+ 收藏" 按钮
            var FavouriteRemove = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 19); 	            //当前联系人列表 - "移出收藏" 按钮
            var FavouriteFolderListConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 17); 	    //一级收藏列表
            // This table is the one whose permissions InitFavouriteEnable changes; it is looked up
            // per template.
            var FavouriteFolderListTable2D = BlockDataFactory.Instance.FindBlockData(FavouriteFolderListConfig.BlockId, template).Table2D;

            // A null args is treated as initial loading: the table's edit rights are set from the
            // current switch value and nothing is returned.
            if (args == null)
            {
                this.InitFavouriteEnable(FavouriteFolderListTable2D, FavouriteFolder_switch_PB);
                return null;
            }

            // These intermediate begin/end and touch events return null before any passivity
            // parameter is resolved, so no reset happens mid-gesture. The final RowChanged event
            // is still handled further down.
            if (args.Source == UpdateSource.ValueChangeBegin
                || args.Source == UpdateSource.ValueChangeEnd
                || args.Source == UpdateSource.TouchBegin
                || args.Source == UpdateSource.TouchEnd
                || args.Source == UpdateSource.RowChangeBegin) {
                // 拖动条
                return null;
            }

            // Indexes 0 to 6 of the passivity mapping are the "current" folder type, folder, PTT,
            // zone, channel, subgroup and contact parameters that InitData resets. They are
            // resolved again here but only InitData writes them.
            var CurrentFolderTypeConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0);
            var CurrentFolderTypePb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentFolderTypeConfig.ParamId);
            var CurrentFolderConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1);
            var CurrentFolderPb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentFolderConfig.ParamId);
            var PTTConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2);
            var PTTPb = passivityParamBases.FirstOrDefault(x => x.Id == PTTConfig.ParamId);
            var CurrentZoneConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3);
            var CurrnetZonePb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentZoneConfig.ParamId);
            var CurrentChannelConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 4);
            var CurrentChannelPb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentChannelConfig.ParamId);
            var CurrentSubgroupConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 5);
            var CurrentSubgroupPb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentSubgroupConfig.ParamId);
            var CurrentContactConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 6);
            var CurrentContactPb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentContactConfig.ParamId);
            // Initiative entries below are used only for their BlockId or ParamId, to decide
            // whether an incoming event belongs to this screen.
            var multipleAddCancelFavorit = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 24);  //"多选'移出收藏'"通道/成员按钮
            var multipleAddFavoritChannel = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);  //"多选'收藏'"通道按钮
            var editMyFolderChannel = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);  //"编辑我的文件夹"通道按钮
            var editMyFolderContact = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 22);  //"编辑我的文件夹"成员按钮
            var myFolderType = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 12);  //"我的文件夹类型"按钮
            var myFolderPath = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 25);  //"新增文件夹名称"按钮
            var addFolder = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 13);  //"新增文件夹"按钮
            var myFolderMoveToFolder = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);    //"我的文件夹-移动到文件夹"按钮
            var subscribeArea = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);    //"订阅防区"按钮
            var queryAreaList = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 26);     //"查询防区列表"按钮
            var queryAreaList2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 26);     //"查询防区列表2"按钮
            var myFolderBy2DTable = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14);  //"我的文件夹-二维表"
            var multipleSelectFolder = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 28);   //"多选'文件夹'"统一
            var multipleSelectSubgroup = relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 29);   //"多选'子分组'"
            var multipleSelectMember = relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 30);   //"多选'成员'"

            // Value changes are handled without first checking the switch, so toggling the switch
            // itself always gets through.
            if (args.Source == UpdateSource.ValueChange) {
                var tempargs = args as ValueChangedArgs;
                // Turning the switch on or off updates the table permissions and then resets all
                // current-selection parameters, whichever way it was turned.
                if (tempargs.CurrentParamBase.Id == FavouriteFolder_switch.ParamId) {
                    InitFavouriteEnable(FavouriteFolderListTable2D, tempargs.CurrentParamBase);
                    InitData(initiativeParamBases, passivityParamBases, relation, template);
                }
                // Add, remove or multi-select member changes reset everything when the switch
                // value is "1"; any other switch value resets only the sub-group type, sub-group
                // and contact selection.
                if (tempargs.CurrentParamBase.Id == FavouriteRemove.ParamId
                    || tempargs.CurrentParamBase.Id == FavouriteAdd.ParamId
                    || tempargs.CurrentParamBase.Id == multipleSelectMember.ParamId) {
                    if (FavouriteFolder_switch_PB.Value.Equals("1")) {
                        InitData(initiativeParamBases, passivityParamBases, relation, template);
                    }
                    else {
                        InitSubGroupData(passivityParamBases, relation, template);
                    }
                }
            }

            // 选中行变更
            if (args.Source == UpdateSource.RowChanged)
            {
                // From here on, every event source requires the switch to equal "1"; otherwise
                // null is returned and nothing is reset.
                if (!FavouriteFolder_switch_PB.Value.Equals("1")) {
                    return null;
                }
                var tempargs = args as RowChangedArgs;
                // A full reset happens only on a transition to "1": for example, source row "0"
                // and current row "1" resets; "1" to "1" or anything to "0" does not.
                if (tempargs.GetBlockId() == multipleAddCancelFavorit.BlockId)
                {
                    var curType = tempargs.CurrentRow.GetParamByParamId(multipleAddCancelFavorit.ParamId);
                    if(curType.Value.Equals("1") && !curType.Value.Equals(tempargs.SourceRow.GetParamByParamId(multipleAddCancelFavorit.ParamId).Value)) { 
                        InitData(initiativeParamBases, passivityParamBases, relation, template);
                    }
                }
                // The folder-type block compares two columns, type and the new-folder name. A
                // change in either column between source and current row triggers a full reset.
                if (tempargs.GetBlockId() == myFolderType.BlockId) {
                    var curSubType = tempargs.CurrentRow.GetParamByParamId(myFolderType.ParamId);
                    var curSubGroup = tempargs.CurrentRow.GetParamByParamId(myFolderPath.ParamId);
                    // Both values are read from CurrentRow and SourceRow by ParamId. The
                    // myFolderType row must therefore also hold the myFolderPath parameter.
                    if (!curSubType.Value.Equals(tempargs.SourceRow.GetParamByParamId(myFolderType.ParamId).Value)
                        || !curSubGroup.Value.Equals(tempargs.SourceRow.GetParamByParamId(myFolderPath.ParamId).Value)) {
                        InitData(initiativeParamBases, passivityParamBases, relation, template);
                    }
                }
                // For the add-folder block, any difference in its own parameter between the two
                // rows triggers a full reset.
                if (tempargs.GetBlockId() == addFolder.BlockId)
                {
                    var curSub = tempargs.CurrentRow.GetParamByParamId(addFolder.ParamId);
                    if (!curSub.Value.Equals(tempargs.SourceRow.GetParamByParamId(addFolder.ParamId).Value))
                    {
                        InitData(initiativeParamBases, passivityParamBases, relation, template);
                    }
                }
                // Row changes in the folder or subgroup multi-select blocks clear only the
                // sub-group and contact selection, leaving folder, zone and channel values alone.
                if (tempargs.GetBlockId() == multipleSelectFolder.BlockId
                    || tempargs.GetBlockId() == multipleSelectSubgroup.BlockId) {
                    InitSubGroupData(passivityParamBases, relation, template);
                }
            }

            // Clicks and selections share one path: switch must be "1" and the event's block must
            // be one of the listed screen blocks.
            if (args.Source == UpdateSource.ButtonClick || args.Source == UpdateSource.SelectedChanged
                || args.Source == UpdateSource.ElementClick || args.Source == UpdateSource.SelectRow) {
                if (!FavouriteFolder_switch_PB.Value.Equals("1")) {
                    return null;
                }
                // An event from any block not listed here returns null. Adding a new button to the
                // screen means adding its BlockId to this list, or its clicks will be ignored.
                if (args.GetBlockId() != FavouriteFolderListConfig.BlockId
                    && args.GetBlockId() != multipleAddCancelFavorit.BlockId
                    && args.GetBlockId() != editMyFolderChannel.BlockId
                    && args.GetBlockId() != multipleAddFavoritChannel.BlockId
                    && args.GetBlockId() != editMyFolderContact.BlockId
                    && args.GetBlockId() != myFolderType.BlockId
                    && args.GetBlockId() != addFolder.BlockId
                    && args.GetBlockId() != myFolderMoveToFolder.BlockId
                    && args.GetBlockId() != subscribeArea.BlockId
                    && args.GetBlockId() != queryAreaList.BlockId
                    && args.GetBlockId() != queryAreaList2.BlockId
                    && args.GetBlockId() != multipleSelectFolder.BlockId
                    && args.GetBlockId() != multipleSelectSubgroup.BlockId) {
                    return null;
                }
                InitData(initiativeParamBases, passivityParamBases, relation, template);
            }

            // Dialog, message and generic update results are accepted from a smaller set of four
            // blocks than clicks are.
            if (args.Source == UpdateSource.DialogResult || args.Source == UpdateSource.MessageResult || args.Source == UpdateSource.Update) {
                if (!FavouriteFolder_switch_PB.Value.Equals("1"))
                {
                    return null;
                }
                // Only the favourites list, member-folder editing, move-to-folder and the second
                // area query blocks pass this filter.
                if (args.GetBlockId() != FavouriteFolderListConfig.BlockId
                    && args.GetBlockId() != editMyFolderContact.BlockId
                    && args.GetBlockId() != myFolderMoveToFolder.BlockId
                    && args.GetBlockId() != queryAreaList2.BlockId) {
                    return null;
                }
                InitData(initiativeParamBases, passivityParamBases, relation, template);
            }
            // 二级表格回调
            if (args.Source == UpdateSource.Add || args.Source == UpdateSource.Delete) {
                // Add and Delete come from the second-level table; only the my-folder table block
                // triggers a reset, and only while the switch is "1".
                if (!FavouriteFolder_switch_PB.Value.Equals("1"))
                {
                    return null;
                }
                if (args.GetBlockId() != myFolderBy2DTable.BlockId) {
                    return null;
                }
                InitData(initiativeParamBases, passivityParamBases, relation, template);
            }
            // Decode events reset the selection only when the switch is "1" and the block is
            // member-folder editing or move-to-folder.
            if (args.Source == UpdateSource.Decode) {
                if (!FavouriteFolder_switch_PB.Value.Equals("1"))
                {
                    return null;
                }
                if (args.GetBlockId() != editMyFolderContact.BlockId
                    && args.GetBlockId() != myFolderMoveToFolder.BlockId) {
                    return null;
                }
                InitData(initiativeParamBases, passivityParamBases, relation, template);
            }

            // 回参信息
            var FavouriteFolderListView = initiativeParamBases.FirstOrDefault(x => x.Id == FavouriteFolderListConfig.ParamId);
            // Every path that gets this far, including events that triggered no reset, reports the
            // favourites-list parameter as affected.
            var resultSet = new List<ParamBase>() { FavouriteFolderListView };
            return resultSet;
        }

        /// <summary>
        /// On ValueChange the passivity blocks are returned as given, bypassing the base class
        /// rule. Every other source, including a null args, is handled by the base implementation.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null) {
            if(args != null && args.Source == UpdateSource.ValueChange) {
                return passivityBlockDatas;
            }
            return base.AppliedPassivityBlockRule(initiativeParamBases, passivityBlockDatas, relation, args, template);
        }
        /// <summary>
        /// Applies the switch to the table: "0" locks the table and every sub-table, "1" unlocks
        /// them. A null switch or any other value leaves the current flags untouched.
        /// </summary>
        private void InitFavouriteEnable(Table2dParam FavouriteListTable2D, ParamBase FavouriteFolderSwitchPb) {
            // 初始化后为空
            if (FavouriteFolderSwitchPb == null) {
                return;
            }
            // 二维表禁用
            if (FavouriteFolderSwitchPb.Value.Equals("0")) {
                // Switching off disables the whole table, editing, moving and adding or deleting
                // pages. The loop then removes row-level rights from each sub-table.
                FavouriteListTable2D.Enable = false;
                FavouriteListTable2D.IsAllowEdit = false;
                FavouriteListTable2D.CanMove = false;
                FavouriteListTable2D.CanAddPage = false;
                FavouriteListTable2D.CanDeletePage = false;
                foreach (var table in FavouriteListTable2D.TableParams) {
                    table.CanUpdateRow = false;
                    table.CanMove = false;
                    table.CanAdd = false;
                    table.CanBatchAdd = false;
                    table.CanCustomAdd = false;
                    table.CanDelete = false;
                }
            }else if (FavouriteFolderSwitchPb.Value.Equals("1")) {
                // Switching on restores the table-level rights.
                FavouriteListTable2D.Enable = true;
                FavouriteListTable2D.IsAllowEdit = true;
                FavouriteListTable2D.CanMove = true;
                FavouriteListTable2D.CanAddPage = true;
                FavouriteListTable2D.CanDeletePage = true;
                foreach (var table in FavouriteListTable2D.TableParams) {
                    // Even when enabled, sub-table rows cannot be updated in place or batch-added;
                    // only move, add, custom add and delete are allowed.
                    table.CanUpdateRow = false;
                    table.CanMove = true;
                    table.CanAdd = true;
                    table.CanBatchAdd = false;
                    table.CanCustomAdd = true;
                    table.CanDelete = true;
                }
            }
        }
        /// <summary>
        /// Resets the passivity parameters at indexes 7, 8 and 9 (selected sub-group type,
        /// sub-group and contact) to their defaults. It uses DefaultValueCn when the current
        /// language is LanguageCN.CN and DefaultValueEn otherwise. Entries at those indexes must
        /// exist in both the mapping and the parameter set, since the results are used without null
        /// checks.
        /// </summary>
        private void InitSubGroupData(ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template) {
            var currentSubgroupType = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 7);  //当前选中子分组类型
            var currentSubgroupTypePb = passivityParamBases.FirstOrDefault(x => x.Id == currentSubgroupType.ParamId);
            var currentSubgroup = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8);      //当前选中子分组
            var currentSubgroupPb = passivityParamBases.FirstOrDefault(x => x.Id == currentSubgroup.ParamId);
            var currentContact = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9);       //当前选中联系人
            var currentContactPb = passivityParamBases.FirstOrDefault(x => x.Id == currentContact.ParamId);
            // The language is read at each call, so the same reset gives different stored text
            // after a language switch.
            currentSubgroupTypePb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? currentSubgroupTypePb.DefaultValueCn : currentSubgroupTypePb.DefaultValueEn, false);
            currentSubgroupPb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? currentSubgroupPb.DefaultValueCn : currentSubgroupPb.DefaultValueEn, false);
            currentContactPb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? currentContactPb.DefaultValueCn : currentContactPb.DefaultValueEn, false);
        }

        /// <summary>
        /// Full reset of the current selection. The folder type is set to the literal "0" and the
        /// other nine passivity parameters (indexes 1 to 9) are set to their Cn or En default,
        /// depending on the current language. It writes the same three parameters as
        /// InitSubGroupData and also the folder, PTT, zone, channel, subgroup and contact ones, so
        /// calling it covers what InitSubGroupData does.
        /// </summary>
        private void InitData(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template) {
            var FavouriteFolderListConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 19);   //一级收藏列表 暂时没用到
            var FavouriteFolderListConfig2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 17);   //一级收藏列表
            var FavouriteFolderListTable2D = BlockDataFactory.Instance.FindBlockData(FavouriteFolderListConfig2.BlockId, template).Table2D;
            var FavouriteFolder_switch = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 23);       // 收藏内容功能开关
            var FavouriteFolder_switch_PB = passivityParamBases.FirstOrDefault(x => x.Id == FavouriteFolder_switch.ParamId);
            // Passivity indexes 0 to 9 must all be present in the relation and in
            // passivityParamBases. Each found parameter is written below without a null check.
            var CurrentFolderTypeConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0);
            var CurrentFolderTypePb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentFolderTypeConfig.ParamId);
            var CurrentFolderConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1);
            var CurrentFolderPb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentFolderConfig.ParamId);
            var PTTConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2);
            var PTTPb = passivityParamBases.FirstOrDefault(x => x.Id == PTTConfig.ParamId);
            var CurrentZoneConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3);
            var CurrnetZonePb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentZoneConfig.ParamId);
            var CurrentChannelConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 4);
            var CurrentChannelPb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentChannelConfig.ParamId);
            var CurrentSubgroupConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 5);
            var CurrentSubgroupPb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentSubgroupConfig.ParamId);
            var CurrentContactConfig = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 6);
            var CurrentContactPb = passivityParamBases.FirstOrDefault(x => x.Id == CurrentContactConfig.ParamId);
            // Indexes 7 to 9 are the same selected sub-group type, sub-group and contact that
            // InitSubGroupData resets. Both methods must stay in step if these indexes change.
            var currentSubgroupType = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 7);  //当前选中子分组类型
            var currentSubgroupTypePb = passivityParamBases.FirstOrDefault(x => x.Id == currentSubgroupType.ParamId);
            var currentSubgroup = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8);      //当前选中子分组
            var currentSubgroupPb = passivityParamBases.FirstOrDefault(x => x.Id == currentSubgroup.ParamId);
            var currentContact = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9);       //当前选中联系人
            var currentContactPb = passivityParamBases.FirstOrDefault(x => x.Id == currentContact.ParamId);

            // 声明当前文件夹类型
            CurrentFolderTypePb.SetRamValue("0", false);
            // 声明当前文件夹
            CurrentFolderPb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? CurrentFolderPb.DefaultValueCn : CurrentFolderPb.DefaultValueEn, false);
            // 声明PTT
            PTTPb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? PTTPb.DefaultValueCn : PTTPb.DefaultValueEn, false);
            // 声明当前分区
            CurrnetZonePb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? CurrnetZonePb.DefaultValueCn : CurrnetZonePb.DefaultValueEn, false);
            // 声明当前频道
            CurrentChannelPb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? CurrentChannelPb.DefaultValueCn : CurrentChannelPb.DefaultValueEn, false);
            // 声明当前分组
            CurrentSubgroupPb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? CurrentSubgroupPb.DefaultValueCn : CurrentSubgroupPb.DefaultValueEn, false);
            // 声明当前联系人
            CurrentContactPb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? CurrentContactPb.DefaultValueCn : CurrentContactPb.DefaultValueEn, false);
            // 声明"当前选中子分组类型"
            currentSubgroupTypePb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? currentSubgroupTypePb.DefaultValueCn : currentSubgroupTypePb.DefaultValueEn, false);
            // 声明"当前选中子分组"
            currentSubgroupPb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? currentSubgroupPb.DefaultValueCn : currentSubgroupPb.DefaultValueEn, false);
            // 声明"当前选中联系人"
            currentContactPb.SetRamValue(LanguageSetting.CurrentLanguage == LanguageCN.CN ? currentContactPb.DefaultValueCn : currentContactPb.DefaultValueEn, false);

        }

    }
}
