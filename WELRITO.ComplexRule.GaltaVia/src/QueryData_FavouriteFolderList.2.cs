/*
 * Builds and maintains the rows of a favourites folder table, where each row picks a network type,
 * a department and a contact. AppliedPassivityQueryBlockRule gathers candidates from four sources:
 * convention channel groups, trunking subgroups, public phone contacts and POC contacts. The Get
 * methods skip entries already present in the folder, GetAllRowList turns what is left into rows,
 * and each row's derived columns are then filled from the source blocks. AppliedPassivityParamRule
 * reacts to edits: a type change reloads the row's department and contact lists through
 * NetworkChanged_UpdateData, and a department change reloads its contacts. Setting the index-5
 * control to "1", once confirmed, removes POC rows. The instance field isContainPOC carries that
 * choice between calls and keeps GetPocData empty while it is false.
 */
namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;
    using WELRITO.DataManager;
  
    using System;
   
    using System.Collections.Generic;
    
   
    using System.Linq;
    

    /// <summary>
    /// Both Applied overrides locate every column through relation. InitiativeParamCollection
    /// entries 0, 1 and 2 are the folder row's type, department and contact cells.
    /// PassivityParamCollection entries point at the source blocks and the columns read from them.
    /// </summary>
    public class QueryData_FavouriteFolderList : ComlpexRuleBase
    {

        /// <summary>
        /// Folder label placed into the ThirdPartyPTTKey message when the current language is
        /// exactly zh-CN; favouriteFolderEN is used for every other language.
        /// </summary>
        string favouriteFolderCH = "区域/组群";
        string favouriteFolderEN = "Zone/Subgroup";

        /// <summary>
        /// Shared across calls on this instance. It is set false when the index-5 control holds "1"
        /// at load, or after a confirmed switch to "1", and set true when that control changes to
        /// "0". While it is false GetPocData adds nothing, so neither POC rows nor a POC type entry
        /// are offered.
        /// </summary>
        bool isContainPOC = true;

        /// <summary>
        /// Type text that marks POC rows. It is the key added for POC in the network type range and
        /// the value ClearPOCDataInFolder removes; GetPocData compares against the same text
        /// written as a literal.
        /// </summary>
        string typeOfPoc = "4";

       

        public override int GetLinkType()
        {
            // Constant link type; no input affects it.
            return 2064;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G;
        }
        /// <summary>
        /// 选择收藏区域，连动收藏通道指向收藏位置，并根据收藏通道类型获取相关的组群号码信息
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<RowItemParam> AppliedPassivityQueryBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
            QueryTableDataArgs args,TemplateBase template = null)
        {
            // Any null or empty input yields null rather than an empty list, so the caller gets no
            // rows at all when the relation has no passive blocks.
            if (initiativeParamBases == null ||
                passivityBlockDatas == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any() ||
                relation.PassivityBlockCollection == null ||
                !relation.PassivityBlockCollection.Any())
            {
                return null;
            }
            var eventArgs = args;
            // Without event arguments there is no current folder table to compare candidates
            // against, so nothing is built.
            if (eventArgs == null)
            {
                return null;
            }
            //主动表格
            var currentTable = eventArgs.CurrentTable;
            // The folder table's DataTemplate is the row template that GetAllRowList builds every
            // generated row from.
            var currentTableData = eventArgs.CurrentTable.DataTemplate;
            //主动行模板数据
            var isGroundIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var projectcodeIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var isSoftwareIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            var factorycodeIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            var softwareversionIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
            
            //Convention
            Dictionary<string, string> deparmentdic_1 = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> ContactList_1 = new Dictionary<int, Dictionary<string, string>>();
            // Each Get call fills only entries not yet in the current folder table, so the rows
            // built below are the ones still missing.
            GetConventionData(deparmentdic_1, ContactList_1, relation, template, currentTable);
            //Trunk   
            Dictionary<string, string> deparmentdic_3 = new Dictionary<string,string>();
            Dictionary<int, Dictionary<string, string>> ContactList_3 = new Dictionary<int, Dictionary<string, string>>();
            // Trunking candidates come as one department per subgroup sub-table; GetTrunkingData
            // decides which sub-tables are used.
            GetTrunkingData(deparmentdic_3, ContactList_3, relation, template, currentTable);
            //PublicPhone
            Dictionary<string, string> deparmentdic_4 = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> ContactList_4 = new Dictionary<int, Dictionary<string, string>>();
            // Public phone candidates always arrive under the single department key 0.
            GetApData(deparmentdic_4, ContactList_4, relation, template, currentTable);
            //POC
            Dictionary<string, string> deparmentdic_5 = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> ContactList_5 = new Dictionary<int, Dictionary<string, string>>();
            // This stays empty while isContainPOC is false, so the POC block at the end is skipped
            // entirely.
            GetPocData(deparmentdic_5, ContactList_5, relation, template, currentTable);



            //被动行集合
            List<RowItemParam> targetRowItems = new List<RowItemParam>();
            // Reused for each source. Each non-empty source replaces it with a fresh list that is
            // appended to targetRowItems, so the output order is convention, trunking, public
            // phone, then POC.
            List<RowItemParam> currentItemParams = null;
            if (deparmentdic_1.Any())
            {
                // One row per contact in ContactList_1, each typed as convention, with its
                // department set to the channel group key 0, 1 or 2.
                currentItemParams = GetAllRowList(
                    deparmentdic_1,
                    ContactList_1,
                    currentTable.BlockID,
                    relation,
                    NetworkType.Convention,
                     currentTableData);
                foreach (var itemParam in currentItemParams)
                {
                    var isGroundPb = itemParam.GetParamByParamId(isGroundIndex.ParamId);
                    var projectcodePb = itemParam.GetParamByParamId(projectcodeIndex.ParamId);
                    var isSoftwarePb = itemParam.GetParamByParamId(isSoftwareIndex.ParamId);
                    // Column 4 copies the department key, which is the channel group (0, 1 or 2)
                    // the contact came from.
                    itemParam.GetParamByParamId(factorycodeIndex.ParamId).Value = isGroundPb.Value;
                    //group
                    var projectCodePassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
                    // Passive indexes 3, 4 and 5 are the blocks GetConventionData reads for groups
                    // 0, 1 and 2, so the row's department key selects the block its contact index
                    // refers to.
                    var virtualBlockData_1 = BlockDataFactory.Instance.FindBlockData(projectCodePassivity.BlockId, template, false);
                    var factoryPassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4);
                    var virtualBlockData_2 = BlockDataFactory.Instance.FindBlockData(factoryPassivity.BlockId, template, false);
                    var vertionPassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5);
                    var virtualBlockData_3 = BlockDataFactory.Instance.FindBlockData(vertionPassivity.BlockId, template, false);
                    //组群值对应的位置
                    int projectCodeTableIndex = int.Parse(projectcodePb.Value);
                    // Example: department "1" with contact "7" reads row 7 of the passive-index-4
                    // block and copies the value of its passive-index-22 param into column 3. A
                    // position at or beyond that block's row count leaves column 3 at its template
                    // value, and a department outside "0" to "2" changes nothing.
                    if (isGroundPb.Value == "0")
                    {
                       if (virtualBlockData_1.Table.RowParams.Count > projectCodeTableIndex)
                        {
                           isSoftwarePb.Value = virtualBlockData_1.Table.RowParams[projectCodeTableIndex].GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 21).ParamId).Value;
                        }
                    }
                    else if (isGroundPb.Value == "1")
                    {
                        if (virtualBlockData_2.Table.RowParams.Count > projectCodeTableIndex)
                        {
                            isSoftwarePb.Value = virtualBlockData_2.Table.RowParams[projectCodeTableIndex].GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 22).ParamId).Value;
                        }
                    }
                    else if (isGroundPb.Value == "2")
                    {
                        if (virtualBlockData_3.Table.RowParams.Count > projectCodeTableIndex)
                        {
                            isSoftwarePb.Value = virtualBlockData_3.Table.RowParams[projectCodeTableIndex].GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 23).ParamId).Value;
                        }
                    }
                }
                targetRowItems.AddRange(currentItemParams);
            }


            if (deparmentdic_3.Any())
            {
                currentItemParams = GetAllRowList(
                    deparmentdic_3,
                    ContactList_3,
                    currentTable.BlockID,
                    relation,
                    NetworkType.Trunking,
                     currentTableData);
                foreach (var itemParam in currentItemParams)
                {
                    // For trunking rows the department key is a subgroup sub-table position in the
                    // Table2D of the passive-index-24 block, and the contact key is a row position
                    // within that sub-table.
                    var AddPb = itemParam.GetParamByParamId(factorycodeIndex.ParamId);
                    var isFoundry = itemParam.GetParamByParamId(isGroundIndex.ParamId);
                    var isSoftware = itemParam.GetParamByParamId(isSoftwareIndex.ParamId);
                    var projectcodePb = itemParam.GetParamByParamId(projectcodeIndex.ParamId);
                    var AlisePb = itemParam.GetParamByParamId(softwareversionIndex.ParamId);    
                    var SubgroupAliasID= relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 24);
                    var currentBlockData = BlockDataFactory.Instance.FindBlockData(SubgroupAliasID.BlockId, template, false);                  
                    // Column 4 gets the sub-table's AttachedData entry whose Id matches passive
                    // index 24's ParamId. This happens only when the department position is below
                    // the sub-table count.
                    if (currentBlockData.Table2D.TableParams.Count > int.Parse(isFoundry.Value))
                    {
                        AddPb.Value = currentBlockData.Table2D.TableParams[int.Parse(isFoundry.Value)].AttachedData.FirstOrDefault(x => x.Id == SubgroupAliasID.ParamId).Value;
                    }
                    var moduleIdPassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 25);
                    var FullNamePassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 26);
                    var FristNamePassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 27);
                    // Example: department "2" and contact "5" read sub-table 2, row 5. Column 3
                    // becomes GetContactVirtualId of that row's passive-26 value, passive-25 value
                    // and passive-27 display value, and column 6 shows the passive-25 display
                    // value.
                    int isFoundryInt = int.Parse(projectcodePb.Value);
                    if (currentBlockData.Table2D.TableParams.Count > int.Parse(isFoundry.Value))
                    {
                        var apblock = currentBlockData.Table2D.TableParams[int.Parse(isFoundry.Value)];
                        // Both the sub-table position and the row position are checked only
                        // against the upper bound before indexing.
                        if (apblock.RowParams.Count > isFoundryInt)
                        {
                            isSoftware.Value = DialBaseHelper.GetContactVirtualId(
                                apblock.RowParams[isFoundryInt].GetParamByParamId(FullNamePassivity.ParamId).Value,
                                apblock.RowParams[isFoundryInt].GetParamByParamId(moduleIdPassivity.ParamId).Value,
                                apblock.RowParams[isFoundryInt].GetParamByParamId(FristNamePassivity.ParamId).UiValue);
                            AlisePb.UiValue = apblock.RowParams[isFoundryInt].GetParamByParamId(moduleIdPassivity.ParamId).UiValue;
                        }
                    }
                }
                targetRowItems.AddRange(currentItemParams);
            }

            if (deparmentdic_4.Any())
            {
                currentItemParams = GetAllRowList(
                    deparmentdic_4,
                    ContactList_4,
                    currentTable.BlockID,
                    relation,
                    NetworkType.PublicPhone,
                     currentTableData);

                // Public phone rows need no lookup. Column 4 copies the department key, which
                // GetApData always makes "0", and column 3 copies the contact key.
                foreach (var itemParam in currentItemParams)
                {
                    var isGroundPb = itemParam.GetParamByParamId(isGroundIndex.ParamId);
                    var projectcodePb = itemParam.GetParamByParamId(projectcodeIndex.ParamId);
                    var isSoftwarePb = itemParam.GetParamByParamId(isSoftwareIndex.ParamId);
                    var softwareversionPb = itemParam.GetParamByParamId(factorycodeIndex.ParamId);
                    softwareversionPb.Value = isGroundPb.Value;
                    isSoftwarePb.Value = projectcodePb.Value;
                }
                targetRowItems.AddRange(currentItemParams);
            }

            if (deparmentdic_5.Any())
            {
                currentItemParams = GetAllRowList(
                    deparmentdic_5,
                    ContactList_5,
                    currentTable.BlockID,
                    relation,
                    NetworkType.MPTT,
                    currentTableData);
                // POC rows copy department and contact like public phone rows, then take their
                // column-6 display text from the passive-index-15 block.
                foreach (var itemParam in currentItemParams)
                {
                    var isGroundPb = itemParam.GetParamByParamId(isGroundIndex.ParamId);
                    var projectcodePb = itemParam.GetParamByParamId(projectcodeIndex.ParamId);
                    var isSoftwarePb = itemParam.GetParamByParamId(isSoftwareIndex.ParamId);
                    var softwareversionPb = itemParam.GetParamByParamId(factorycodeIndex.ParamId);
                    softwareversionPb.Value = isGroundPb.Value;
                    isSoftwarePb.Value = projectcodePb.Value;
                    var aliasPb = itemParam.GetParamByParamId(softwareversionIndex.ParamId);
                    var NamePassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 15);
                    var pocBlockData = BlockDataFactory.Instance.FindBlockData(NamePassivity.BlockId, template, false);
                    // The contact key is used here as a row position, while GetPocData keys
                    // contacts by the passive-index-13 value, so the lookup matches only when that
                    // value equals the row's position. Example: contact "3" reads row 3 when the
                    // block has more than three rows.
                    int currentPocIndex = int.Parse(projectcodePb.Value);
                    if (pocBlockData.Table.RowParams.Count > currentPocIndex)
                    {
                        aliasPb.UiValue = pocBlockData.Table.RowParams[currentPocIndex].GetParamByParamId(NamePassivity.ParamId).UiValue;
                    }
                }
                targetRowItems.AddRange(currentItemParams);
            }
            // Returns an empty list when every source was empty, unlike the null returned for
            // missing inputs.
            return targetRowItems;
        }
        /// <summary>
        /// Builds a placeholder row from a deep copy of the template. The type is set to "1", the
        /// department range holds only key "255" with the NoneChannel label, and the contact range
        /// holds only key "0" with the None label; each single entry is selected.
        /// </summary>
        private RowItemParam GetNoneChannelRow(RowItemParam rowTemplate, ComplexLink relation)
        {
            var rowItemParam = rowTemplate.DeepClone(false);
            var conntType = rowItemParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            conntType.SetRamValue(((int)1).ToString(), false);
            var channelPb = rowItemParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            var deparmentdic = new Dictionary<string, string> { { 255.ToString(), LanguagePackage.FindKey("NoneChannel") } };
            channelPb.SetRange(deparmentdic, true);
            channelPb.Value = deparmentdic.FirstOrDefault().Key.ToString();

            var contactPb = rowItemParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            var ContactList = new Dictionary<string, string> { { 0.ToString(), LanguagePackage.FindKey("None") } };
            contactPb.SetRange(ContactList, true);
            contactPb.Value = ContactList.FirstOrDefault().Key.ToString();
            var projectPb = rowItemParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            var versionPb = rowItemParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            return rowItemParam;
        }

        /// <summary>
        /// 根据网络类型，区域，联系人，生成收藏夹所有行数据集合
        /// </summary>
        /// <param name="deparmentDic"></param>
        /// <param name="contactList"></param>
        /// <param name="blockid"></param>
        /// <param name="relation"></param>
        /// <param name="type"></param>
        /// <param name="rowTemplate"></param>
        /// <returns></returns>
        private List<RowItemParam> GetAllRowList(Dictionary<string, string> deparmentDic, Dictionary<int, Dictionary<string, string>> contactList, int blockid, ComplexLink relation, NetworkType type, RowItemParam rowTemplate)
        {
            // Produces one row per department and contact pair: ContactList's outer key is the
            // department and each inner entry is a contact. Example: {0: {"2": A, "5": B}, 1:
            // {"0": C}} gives three rows: department "0" with contacts "2" and "5", then
            // department "1" with contact "0".
            List<RowItemParam> tem = new List<RowItemParam>();
            foreach (var dic in contactList)
            {
                foreach (var dickey in dic.Value)
                {
                    // Each row starts from rowTemplate through the RowItemParam constructor with
                    // the folder's block id, so columns not set here keep their template values.
                    var targetRowItemParam = new RowItemParam(blockid, rowTemplate);
                    var targetTppybeItem = targetRowItemParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    var targetDppybeItem = targetRowItemParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                    var targetCtppybeItem = targetRowItemParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                    targetTppybeItem.SetRamValue(((int)type).ToString(), false);
                    // Every row gets the whole department list as its range. Its contact range
                    // holds only its own contact, so that dropdown offers one entry until a
                    // department change reloads the full list.
                    targetDppybeItem.SetRange(deparmentDic, true);
                    // dic.Key is the int department key written as text, matching the string keys
                    // of deparmentDic.
                    targetDppybeItem.SetRamValue(dic.Key.ToString(), false);
                    targetCtppybeItem.SetRange(new Dictionary<string, string>() { { dickey.Key, dickey.Value } }, true);
                    targetCtppybeItem.SetRamValue(dickey.Key.ToString(), false);
                    tem.Add(targetRowItemParam);
                }
            }
            return tem;
        }
        /// <summary>
        /// 选择取消收藏数据控件，连动收藏通道
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //其他协议或环境下，被连动控件为空
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any()
            ||!passivityParamBases.Any()
             || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // The index-5 initiative param is found by Id among initiativeParamBases, and the
            // later branches compare the changed param against it.
            ParamBase PocPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).ParamId);
            //加载时判断POC是否可用
            if (args == null)
            {
                // A null args means load time. A stored "1" disables POC candidates for later
                // queries, and null is returned for the passive params. The flag is never set true
                // on this path, so otherwise it keeps what it already held.
                if (PocPb.Value == "1")
                {
                    isContainPOC = false;
                }
                return null;
            }
            // With TiggerWay 0 only the index-5 control is handled, and every other source falls
            // through to returning passivityParamBases unchanged.
            if (relation.TiggerWay == 0)//选框
            {
                if (args.Source == UpdateSource.ParamValueChanged)
                {
                    ValueChangedArgs EventArgs = ((ValueChangedArgs)args);
                    var ParamBase = EventArgs.CurrentParamBase;
                    //POC控件连动收藏区域
                    if (ParamBase.Id == PocPb.Id && ParamBase.Value=="1")
                    {
                        // The language is chosen by exact match on "zh-CN", and the label fills
                        // the placeholder of the ThirdPartyPTTKey text.
                        var isencontain = LanguagePackage.CurrentLanguageType == "zh-CN" ? favouriteFolderCH : favouriteFolderEN;
                        string msg = string.Format(LanguagePackage.FindKey("ThirdPartyPTTKey"), isencontain);
                        MessageEventArgs eventArgs = new MessageEventArgs(msg);
                        this.OnMessageHandler(eventArgs);
                        // The message handler can cancel through IsCancel. When it does, the flag
                        // and the folder stay as they were even though the control now holds "1".
                        if (!eventArgs.IsCancel)
                        {
                            isContainPOC = false;
                            // Removes rows of type typeOfPoc from every sub-table of the folder
                            // block, so no POC rows remain while the flag is false.
                            ClearPOCDataInFolder(initiativeParamBases, relation, template);
                        } 
                    }
                    else if (ParamBase.Id == PocPb.Id && ParamBase.Value == "0")
                    {
                        // Switching back to "0" re-enables POC candidates for later queries but
                        // does not restore rows that were removed.
                        isContainPOC = true;
                    }
                }
                return passivityParamBases;
            }
            //主动控件
            var ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            //更新
            if (args.Source != UpdateSource.Refresh)
            {
                // Refresh is excluded by the enclosing test, so a refresh returns
                // initiativeParamBases without touching any row.
                if (args.Source == UpdateSource.RowValueChanged)//行
                {
                    var rowargs = ((RowValueChangedArgs)args);
                    var ModeType = rowargs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    var Departmentindex = rowargs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                    var Contactindex = rowargs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                    // An edit to the contact cell needs no reload, and without CurrentTable there
                    // is nothing to compare candidates against; both cases return null instead of
                    // the params.
                    if (rowargs.ParamId == ContactindexConfig.ParamId || rowargs.CurrentTable == null)
                    {
                        return null;
                    }
                    //网络类型更改
                    if (rowargs.ParamId == ModeTypeConfig.ParamId)
                    {
                        // The type cell holds the NetworkType number as text, as GetAllRowList
                        // writes it. It is parsed and cast, then the edited row's department and
                        // contact cells are rebuilt for that type.
                        NetworkType ModeTypePbValue = (NetworkType)int.Parse(ModeType.Value);
                        NetworkChanged_UpdateData(rowargs.CurrentTable, rowargs.CurrentRow, ModeTypePbValue, relation, template);
                    }
                    else if (rowargs.ParamId == DepartmentindexConfig.ParamId)//通道更改
                    {
                        // A department edit reloads the contact list, which happens only for
                        // trunking and convention rows.
                        DepartentChanged_UpdateData(rowargs.CurrentTable, rowargs.CurrentRow, relation, template);
                    }
                }
                else if (args.Source == UpdateSource.ParamValueChanged)//系统
                {
                    // Same handling of the index-5 control as the TiggerWay 0 path, reached when
                    // the trigger way is anything else.
                    ValueChangedArgs EventArgs = ((ValueChangedArgs)args);
                    var ParamBase = EventArgs.CurrentParamBase;
                    //POC控件连动收藏区域
                    if (ParamBase.Id == PocPb.Id && ParamBase.Value == "1")
                    {
                        var isencontain = LanguagePackage.CurrentLanguageType == "zh-CN" ? favouriteFolderCH : favouriteFolderEN;
                        string msg = string.Format(LanguagePackage.FindKey("ThirdPartyPTTKey"), isencontain);
                        MessageEventArgs eventArgs = new MessageEventArgs(msg);
                        this.OnMessageHandler(eventArgs);
                        if (!eventArgs.IsCancel)
                        {
                            // As on the select-box path above, the flag is cleared and the existing
                            // push-to-talk rows are removed from the folder.
                            isContainPOC = false;
                            ClearPOCDataInFolder(initiativeParamBases, relation, template);
                        } 
                    }
                    else if (ParamBase.Id == PocPb.Id && ParamBase.Value == "0")
                    {
                        isContainPOC = true;
                    }
                }
                return initiativeParamBases;
            }
            return initiativeParamBases;
        }
        /// <summary>
        /// 通道切换时，更新（选框）通道列表数据
        /// </summary>
        /// <param name="CurrentFolderTable"></param>
        /// <param name="FolderDataTemplate"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void DepartentChanged_UpdateData(TableParam CurrentFolderTable, RowItemParam FolderDataTemplate, ComplexLink relation, TemplateBase template)
        {
            // Changes the edited row's own cells in place and returns nothing. Example: type "0"
            // with department "3" rebuilds the trunking lists against CurrentFolderTable. If
            // sub-table 3 still has unused rows, the contact range becomes those rows and the
            // first key is selected.
            var ModetypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            var ModeTypePb = FolderDataTemplate.GetParamByParamId(ModetypeConfig.ParamId);
            var DepartmentPb = FolderDataTemplate.GetParamByParamId(DepartmentindexConfig.ParamId);
            var ContactPb = FolderDataTemplate.GetParamByParamId(ContactindexConfig.ParamId);
            // Only trunking ("0") and convention ("1") rows depend on the department. The lists
            // are rebuilt excluding entries already in the folder, so a department whose contacts
            // are all used has no key and the contact is then left as it was.
            if (ModeTypePb.Value.Equals("0"))
            {
                Dictionary<string, string> deparmentdic_3 = new Dictionary<string, string>();
                Dictionary<int, Dictionary<string, string>> ContactList_3 = new Dictionary<int, Dictionary<string, string>>();
                GetTrunkingData(deparmentdic_3, ContactList_3, relation, template, CurrentFolderTable);
                // The department text is parsed to int to match the int keys of ContactList_3.
                if (ContactList_3.ContainsKey(int.Parse(DepartmentPb.Value)))
                {
                    ContactPb.SetRange(ContactList_3[int.Parse(DepartmentPb.Value)], true);
                    ContactPb.SetRamValue(ContactList_3[int.Parse(DepartmentPb.Value)].FirstOrDefault().Key.ToString(), false);
                }
            }
            else if (ModeTypePb.Value.Equals("1"))
            {
                Dictionary<string, string> deparmentdic_1 = new Dictionary<string, string>();
                Dictionary<int, Dictionary<string, string>> ContactList_1 = new Dictionary<int, Dictionary<string, string>>();
                GetConventionData(deparmentdic_1, ContactList_1, relation, template, CurrentFolderTable);
                if (ContactList_1.ContainsKey(int.Parse(DepartmentPb.Value)))
                {
                    ContactPb.SetRange(ContactList_1[int.Parse(DepartmentPb.Value)], true);
                    ContactPb.SetRamValue(ContactList_1[int.Parse(DepartmentPb.Value)].FirstOrDefault().Key.ToString(), false);
                }
            }
        }
        /// <summary>
        /// 网络类型切换时，更新的协议数据（两个下拉）
        /// </summary>
        /// <param name="CurrentFolderTable"></param>
        /// <param name="FolderDataTemplate"></param>
        /// <param name="ModeTypePbValue"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="isInit"></param>
        private bool NetworkChanged_UpdateData(TableParam CurrentFolderTable, RowItemParam FolderDataTemplate, NetworkType ModeTypePbValue, ComplexLink relation, TemplateBase template, bool isInit = false)
        {
            // All four sources are gathered on every call, each filtered against
            // CurrentFolderTable, because the isInit branch must know which of them are non-empty
            // before it can choose a type.
            var ModetypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            var ModeTypePb = FolderDataTemplate.GetParamByParamId(ModetypeConfig.ParamId);
            var DepartmentPb = FolderDataTemplate.GetParamByParamId(DepartmentindexConfig.ParamId);
            var ContactPb = FolderDataTemplate.GetParamByParamId(ContactindexConfig.ParamId);

            Dictionary<string, string> deparmentdic_1 = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> ContactList_1 = new Dictionary<int, Dictionary<string, string>>();
            GetConventionData(deparmentdic_1, ContactList_1, relation, template, CurrentFolderTable);

            Dictionary<string, string> deparmentdic_3 = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> ContactList_3 = new Dictionary<int, Dictionary<string, string>>();
            GetTrunkingData(deparmentdic_3, ContactList_3, relation, template, CurrentFolderTable);

            Dictionary<string, string> deparmentdic_2 = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> ContactList_2 = new Dictionary<int, Dictionary<string, string>>();
            GetApData(deparmentdic_2, ContactList_2, relation, template, CurrentFolderTable);

            Dictionary<string, string> deparmentdic_4 = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> ContactList_4 = new Dictionary<int, Dictionary<string, string>>();
            GetPocData(deparmentdic_4, ContactList_4, relation, template, CurrentFolderTable);
            // With isInit, the type cell's range is rebuilt from the non-empty sources in the
            // order convention ("1"), trunking ("0"), public phone ("3") and POC (typeOfPoc). The
            // first of these becomes the selected type and replaces ModeTypePbValue.
            if (isInit)
            {
                var deparmentdic = new Dictionary<string, string>();
                if (deparmentdic_1.Any())
                {
                    var sourceTypeticket = LanguagePackage.FindKey("FavouriteConvention");
                    deparmentdic.Add(1.ToString(), sourceTypeticket);
                }

                if (deparmentdic_3.Any())
                {
                    var sourceTypeticket = LanguagePackage.FindKey("FavouriteTrunking");
                    deparmentdic.Add(0.ToString(), sourceTypeticket);
                }

                if (deparmentdic_2.Any())
                {
                    var sourceTypeticket = LanguagePackage.FindKey("PublicPhone");
                    deparmentdic.Add(3.ToString(), sourceTypeticket);
                }

                if (deparmentdic_4.Any())
                {
                    var sourceTypeticket = LanguagePackage.FindKey("MPTT");
                    deparmentdic.Add(typeOfPoc, sourceTypeticket);
                }

                if (deparmentdic.Any())
                {
                    ModeTypePb.SetRange(deparmentdic, true);
                    ModeTypePb.SetRamValue(deparmentdic.Keys.FirstOrDefault().ToString(), false);
                    // Example: with convention empty and trunking and POC non-empty, the range is
                    // {"0", typeOfPoc}; "0" is selected and cast to NetworkType for the switch
                    // below.
                    ModeTypePbValue = (NetworkType)int.Parse(deparmentdic.Keys.FirstOrDefault());
                }
                else
                {
                    // No source has any unused entry, so false is returned and the row's cells are
                    // left unchanged.
                    return false;
                }

            }
            // A type matching none of the four cases changes nothing and still returns true.
            switch (ModeTypePbValue)
            {
                case NetworkType.Convention:
                    // In each case, the department takes the first key before its range is set,
                    // then the contact range and value come from that department's list. A type
                    // whose source is empty leaves the department and contact as they were.
                    if (deparmentdic_1.Any())
                    {
                        DepartmentPb.SetRamValue(deparmentdic_1.FirstOrDefault().Key.ToString(), false);
                        DepartmentPb.SetRange(deparmentdic_1, true);
                        ContactPb.SetRange(ContactList_1[int.Parse(deparmentdic_1.FirstOrDefault().Key)], true);
                        ContactPb.SetRamValue(ContactList_1[int.Parse(deparmentdic_1.FirstOrDefault().Key)].FirstOrDefault().Key.ToString(), false);
                    }
                    break;
                case NetworkType.Trunking:
                    if (deparmentdic_3.Any())
                    {
                        DepartmentPb.SetRamValue(deparmentdic_3.FirstOrDefault().Key.ToString(), false);
                        DepartmentPb.SetRange(deparmentdic_3, true);
                        ContactPb.SetRange(ContactList_3[int.Parse(deparmentdic_3.FirstOrDefault().Key)], true);
                        ContactPb.SetRamValue(ContactList_3[int.Parse(deparmentdic_3.FirstOrDefault().Key)].FirstOrDefault().Key.ToString(), false);
                    }
                    break;
                case NetworkType.PublicPhone:
                    if (deparmentdic_2.Any())
                    {
                        DepartmentPb.SetRamValue(deparmentdic_2.FirstOrDefault().Key.ToString(), false);
                        DepartmentPb.SetRange(deparmentdic_2, true);
                        // Public phone and POC sources only ever hold department key 0, so the
                        // first contact list is taken directly instead of being looked up by key.
                        ContactPb.SetRange(ContactList_2.FirstOrDefault().Value, true);
                        ContactPb.SetRamValue(ContactList_2.FirstOrDefault().Value.FirstOrDefault().Key.ToString(), false);
                    }
                    break;
                case NetworkType.MPTT:
                    if (deparmentdic_4.Any())
                    {
                        DepartmentPb.SetRamValue(deparmentdic_4.FirstOrDefault().Key.ToString(), false);
                        DepartmentPb.SetRange(deparmentdic_4, true);
                        ContactPb.SetRange(ContactList_4.FirstOrDefault().Value, true);
                        ContactPb.SetRamValue(ContactList_4.FirstOrDefault().Value.FirstOrDefault().Key.ToString(), false);
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Collects POC contacts not yet in the folder under department key 0 with the MPTTContact
        /// label. Both dictionaries stay empty while isContainPOC is false, or when the source
        /// block, its table or its rows are missing.
        /// </summary>
        private void GetPocData(Dictionary<string, string> deparmentdic, Dictionary<int, Dictionary<string, string>> ContactList, ComplexLink relation, TemplateBase template, TableParam CurrentFolderTable)
        {
            if (isContainPOC == false) 
            {
                return;
            }
            var ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            // Passive index 13 gives the contact key and index 12 its display text, and the source
            // block is found through index 13's BlockId.
            var FristNamePassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 13);
            var FullNamePassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 12);
            var pocblockData = BlockDataFactory.Instance.FindBlockData(FristNamePassivity.BlockId, template, false);
            if (pocblockData == null || pocblockData.Table == null)
            {
                return;
            }
            if (!pocblockData.Table.RowParams.Any())
            {
                return;
            }
            Dictionary<string, string> pocdic_1 = new Dictionary<string, string>();           
            foreach (RowItemParam pocblock in pocblockData.Table.RowParams)
            {
                var PocRowIdPb = pocblock.GetParamByParamId(FristNamePassivity.ParamId);
                var moduleIdPb = pocblock.GetParamByParamId(FullNamePassivity.ParamId);
                // A contact is skipped when any folder row has type "4" and the same contact key.
                // The department is not compared because all POC contacts share key 0.
                // Dictionary.Add throws if two source rows carry the same key text.
                if (PocRowIdPb!=null &&  moduleIdPb!=null && !CurrentFolderTable.RowParams.ToList().Exists(x => ((x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("4")) && (x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(PocRowIdPb.Value)))))
                {
                    pocdic_1.Add(PocRowIdPb.Value, moduleIdPb.Value);
                }
            }
            if (pocdic_1.Any())
            {
                ContactList.Add(0, pocdic_1);
            }
            // ContactList holds at most key 0 here, so the department dictionary ends with either
            // no entries or the single key "0".
            foreach (var pair in ContactList)
            {
                var sourceTypeticket = LanguagePackage.FindKey("MPTTContact");
                deparmentdic.Add(pair.Key.ToString(), sourceTypeticket);
            }
        }

        /// <summary>
        /// Initialises a template row through NetworkChanged_UpdateData's isInit path, which
        /// replaces the NetworkType passed in with the first available type. It returns false when
        /// no source offers any entry.
        /// </summary>
        private bool InitQueryPbValue(RowItemParam dataTemplateRow, ComplexLink relation, TemplateBase template, TableParam CurrentFolderTable)
        {
            var isGroundIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var projectcode2Index = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var softwareversionIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            
            var networkPb = dataTemplateRow.GetParamByParamId(isGroundIndex.ParamId);
            var contactdicPb = dataTemplateRow.GetParamByParamId(projectcode2Index.ParamId);
            var channelPb = dataTemplateRow.GetParamByParamId(softwareversionIndex.ParamId);
            if (!NetworkChanged_UpdateData(CurrentFolderTable, dataTemplateRow, default(NetworkType), relation, template, true))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取好友（认为集群）的数据
        /// </summary>
        /// <param name="deparmentdic"></param>
        /// <param name="ContactList"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="CurrentFolderTable"></param>
        private void GetConventionData(Dictionary<string, string> deparmentdic, Dictionary<int, Dictionary<string, string>> ContactList, ComplexLink relation, TemplateBase template, TableParam CurrentFolderTable)
        {
            // Builds up to three channel groups with department keys 0, 1 and 2 from the blocks of
            // passive indexes 3, 4 and 5, keeping only rows not yet used by convention rows in the
            // folder.
            var ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var FristNamePassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            var beginPassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9);
            var analogChannelDataPassivity = BlockDataFactory.Instance.FindBlockData(FristNamePassivity.BlockId, template, false);
            var FristNamePassivity1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4);
            var beginPassivity1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 10);
            var digitalChannelDataPassivity = BlockDataFactory.Instance.FindBlockData(FristNamePassivity1.BlockId, template, false);
            var xptName = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5);
            var xptBegin = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 11);
            var xptChannelData = BlockDataFactory.Instance.FindBlockData(xptName.BlockId, template, false);
            // Each block's start value is read from its DataTemplate (passive indexes 9, 10 and
            // 11). It decides on which pass of the loop below that group is built, and so the
            // order in which the groups are added.
            int digitalChannelBeginIndex = int.Parse(analogChannelDataPassivity.Table.DataTemplate.GetParamByParamId(beginPassivity.ParamId).Value);
            int analogChannelBeginIndex = int.Parse(digitalChannelDataPassivity.Table.DataTemplate.GetParamByParamId(beginPassivity1.ParamId).Value);
            int xptChannelBeginIndex = int.Parse(xptChannelData.Table.DataTemplate.GetParamByParamId(xptBegin.ParamId).Value);
            // Example: start values 2, 0 and 1 for the index-3, index-4 and index-5 blocks build
            // group 1 at i = 0, group 2 at i = 1 and group 0 at i = 2. Group 1 then comes first,
            // and NetworkChanged_UpdateData selects it. A start value outside 0 to 2 means that
            // group is never built; if two blocks share a value, only the earlier branch runs.
            for (int i = 0; i < 3; i++)
            {
                if (i == digitalChannelBeginIndex)
                {
                    var pocdic_1 = new Dictionary<string, string>();
                    for (int j = 0; j < analogChannelDataPassivity.Table.RowParams.Count; j++)
                    {
                        // A channel is kept when no folder row with type "1" and department "0"
                        // uses its row position as contact, and when its param 4019 is not "1".
                        // Only this group applies the 4019 test.
                        if (!CurrentFolderTable.RowParams.ToList().Exists(x => ((x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("1")) && (x.GetParamByParamId(DepartmentindexConfig.ParamId).Value.Equals("0")) && (x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(j.ToString())))) && !analogChannelDataPassivity.Table.RowParams[j].GetParamByParamId(4019).Value.Equals("1"))
                        {
                            // The contact key is the row position as text, and the display text is
                            // the row's passive-index-3 param.
                            pocdic_1.Add(j.ToString(), analogChannelDataPassivity.Table.RowParams[j].GetParamByParamId(FristNamePassivity.ParamId).Value);
                        }
                    }
                    if (pocdic_1.Any())
                    {
                        // The contact list keys are fixed at 0, 1 and 2 here, and the department
                        // keys added below are the same keys.
                        ContactList.Add(0, pocdic_1);
                    }
                }
                else if (i == analogChannelBeginIndex)
                {
                    var pocdic_2 = new Dictionary<string, string>();
                    for (int j = 0; j < digitalChannelDataPassivity.Table.RowParams.Count; j++)
                    {
                        // Group 1 checks folder rows with department "1" and takes its display
                        // text from the passive-index-4 param.
                        if (!CurrentFolderTable.RowParams.ToList().Exists(x => ((x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("1")) && (x.GetParamByParamId(DepartmentindexConfig.ParamId).Value.Equals("1")) && (x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(j.ToString())))))
                        {
                            pocdic_2.Add(j.ToString(), digitalChannelDataPassivity.Table.RowParams[j].GetParamByParamId(FristNamePassivity1.ParamId).Value);
                        }
                    }
                    if (pocdic_2.Any())
                    {
                        ContactList.Add(1, pocdic_2);
                    }
                }
                else if (i == xptChannelBeginIndex)
                {
                    var pocdic_2 = new Dictionary<string, string>();
                    for (int j = 0; j < xptChannelData.Table.RowParams.Count; j++)
                    {
                        // Group 2 checks folder rows with department "2" and takes its display
                        // text from the passive-index-5 param.
                        if (!CurrentFolderTable.RowParams.ToList().Exists(x => ((x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("1")) && (x.GetParamByParamId(DepartmentindexConfig.ParamId).Value.Equals("2")) && (x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(j.ToString())))))
                        {
                            pocdic_2.Add(j.ToString(), xptChannelData.Table.RowParams[j].GetParamByParamId(xptName.ParamId).Value);
                        }
                    }
                    if (pocdic_2.Any())
                    {
                        ContactList.Add(2, pocdic_2);
                    }
                }
            }
            // Department names are added only for groups that ended up with at least one unused
            // channel, so an empty group produces no department entry.
            foreach (var dickey in ContactList)
            {
                // Key 0 is labelled DigitalChannel, key 1 AnalogChannel and key 2 XPTChannel,
                // whichever loop pass built them.
                if (dickey.Key == 0)
                {
                    deparmentdic.Add(dickey.Key.ToString(), LanguagePackage.FindKey("DigitalChannel"));
                }
                if (dickey.Key == 1)
                {
                    deparmentdic.Add(dickey.Key.ToString(), LanguagePackage.FindKey("AnalogChannel"));
                }
                if (dickey.Key == 2)
                {
                    deparmentdic.Add(dickey.Key.ToString(), LanguagePackage.FindKey("XPTChannel"));
                }
            }
        }

        /// <summary>
        /// 获取组群（Trunk）的数据
        /// </summary>
        /// <param name="deparmentdic"></param>
        /// <param name="ContactList"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="CurrentFolderTable"></param>
        private void GetTrunkingData(Dictionary<string, string> deparmentdic, Dictionary<int, Dictionary<string, string>> ContactList, ComplexLink relation, TemplateBase template, TableParam CurrentFolderTable)
        {
            // Builds one department per subgroup sub-table of the passive-index-6 block. Each is
            // keyed by the sub-table's position and named by its Name, and only positions listed
            // in the passive-index-14 block are used.
            var ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var subgroupListIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 14);

            var fristName = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6);
            var trankingPassivity = BlockDataFactory.Instance.FindBlockData(fristName.BlockId, template, false);

            var subGroupList = BlockDataFactory.Instance.FindBlockData(subgroupListIndex.BlockId, template, false);

            // If either source is empty, both dictionaries stay empty, so no trunking rows or
            // trunking type entry are offered.
            if (!trankingPassivity.Table2D.TableParams.Any())
            {
                return;
            }

            if (!subGroupList.Table.RowParams.Any())
            {
                return;
            }

            // Text values of the passive-index-14 column; a sub-table is used only if its
            // position, as text, appears here. Example: values "0" and "2" with three sub-tables
            // keep sub-tables 0 and 2 and drop sub-table 1.
            var currentSubGroupTable = subGroupList.Table.RowParams.Select(x => x.GetParamByParamId(subgroupListIndex.ParamId).Value).ToList();

            for (int subGroupTable = 0; subGroupTable < trankingPassivity.Table2D.TableParams.Count; subGroupTable++)
            {
                var item = trankingPassivity.Table2D.TableParams[subGroupTable];
                Dictionary<string, string> pocdic_1 = new Dictionary<string, string>();
                if (!item.RowParams.Any())
                {
                    continue;
                }
                if (!currentSubGroupTable.Contains(subGroupTable.ToString()))
                {
                    continue;
                }
                for (int i = 0; i < item.RowParams.Count; i++)
                {
                    // A row is skipped when a folder row with type "0" has this sub-table's
                    // position as department and this row's position as contact.
                    if (!CurrentFolderTable.RowParams.ToList().Exists(x => ((x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("0")) && (x.GetParamByParamId(DepartmentindexConfig.ParamId).Value.Equals(subGroupTable.ToString()))
                        && (x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(i.ToString())))))
                    {
                        // The display text is the Value of the row's first VirtualParams entry.
                        var moduleIdPassivity = item.RowParams[i].VirtualParams.FirstOrDefault().Value;
                        pocdic_1.Add(i.ToString(), moduleIdPassivity);
                    }
                }
                if (pocdic_1.Any())
                {
                    ContactList.Add(subGroupTable, pocdic_1);
                }
            }
            
            foreach (var item in ContactList)
            {
                // ContactList keys are sub-table positions, so they index Table2D.TableParams
                // directly to fetch the department name.
                var deparName = trankingPassivity.Table2D.TableParams[item.Key].Name;
                deparmentdic.Add(item.Key.ToString(), deparName);
            }
        }
        /// <summary>
        /// 获取PTT（AP）的数据
        /// </summary>
        /// <param name="deparmentdic"></param>
        /// <param name="ContactList"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="CurrentFolderTable"></param>
        private void GetApData(Dictionary<string, string> deparmentdic, Dictionary<int, Dictionary<string, string>> ContactList, ComplexLink relation, TemplateBase template, TableParam CurrentFolderTable)
        {
            // Collects public phone contacts not yet in the folder under the single department key
            // 0 with the PhoneContact label.
            var ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var FristNamePassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8);
            var FullNamePassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7);
            // The source block is found through passive index 8's BlockId; passive index 8 gives
            // the contact key and index 7 its display text.
            var apblockData = BlockDataFactory.Instance.FindBlockData(FristNamePassivity.BlockId, template, false);
            // An empty source leaves both dictionaries empty, so no public phone rows or type
            // entry are offered.
            if (!apblockData.Table.RowParams.Any())
            {
                return;
            }
            Dictionary<string, string> pocdic_1 = new Dictionary<string, string>();
            foreach (RowItemParam apblock in apblockData.Table.RowParams)
            {
                var ApRowIdPb = apblock.GetParamByParamId(FristNamePassivity.ParamId);
                var moduleIdPb = apblock.GetParamByParamId(FullNamePassivity.ParamId);
                // Folder rows are matched on type "3" and contact key only. Keys are the param
                // value rather than the row position, and Dictionary.Add throws if two source rows
                // share that value.
                if (ApRowIdPb != null && moduleIdPb != null && !CurrentFolderTable.RowParams.ToList().Exists(x => ((x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("3")) && (x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(ApRowIdPb.Value)))))
                {
                    pocdic_1.Add(ApRowIdPb.Value, moduleIdPb.Value);
                }
            }
            if (pocdic_1.Any())
            {
                ContactList.Add(0, pocdic_1);
            }
            foreach (var pair in ContactList)
            {
                var sourceTypeticket = LanguagePackage.FindKey("PhoneContact");
                deparmentdic.Add(pair.Key.ToString(), sourceTypeticket);
            }
        }
        /// <summary>
        /// Removes every row whose type cell equals typeOfPoc from each sub-table in the Table2D of
        /// the block that holds the initiative index-0 param.
        /// </summary>
        private void ClearPOCDataInFolder(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template)
        {
            var passivityBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);
            foreach (var table in passivityBlockData.Table2D.TableParams)
            {
                // The index advances only when a row is kept, because Remove shifts the following
                // rows down. Example: types "4", "4", "1" remove row 0 twice; the "1" row then
                // sits at 0 and is kept, and the loop ends at i = 1.
                for (int i = 0; i < table.RowParams.Count; )
                {
                    var row = table.RowParams[i];
                    var pb = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
                    if (pb.Value == typeOfPoc)
                    { 
                        table.RowParams.Remove(row);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }
    }
}
