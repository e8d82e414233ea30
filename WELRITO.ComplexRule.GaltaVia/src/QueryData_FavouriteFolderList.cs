/*
 * Builds the choices offered when adding entries to a favourites folder, drawn from four sources
 * in the template: conventional channel groups, trunking subgroups, public phone contacts and
 * push-to-talk contacts. Contacts already present in the folder table are left out. The four
 * Get*Data helpers share one pattern: they fill a contact dictionary keyed by department index,
 * then derive a department dictionary from its keys, so callers pass in empty dictionaries.
 * AppliedPassivityQueryBlockRule turns every remaining candidate into a row and fills its derived
 * fields. AppliedPassivityParamRule narrows department and contact choices after edits, and
 * handles a push-to-talk switch through the instance flag isContainPOC that GetPocData reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Data.DialService;
using DotNet.Language;
using WELRITO.Config;
using CommonBase.BaseConfig;
using WELRITO.Controls;
using WELRITO.DataBaseService;
using DotNet.Utility;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Holds per-instance state in isContainPOC, so an earlier switch decision affects every later
    /// candidate build made through the same rule object.
    /// </summary>
    public class QueryData_FavouriteFolderList : ComlpexRuleBase
    {
        /// <summary>
        /// This state lives on the rule instance and outlasts a single call. Once it is false,
        /// GetPocData returns nothing, so no push-to-talk choices are offered until a change to "0"
        /// sets it back to true.
        /// </summary>
        private bool isContainPOC = true;
        /// <summary>
        /// Folder label inserted into the ThirdPartyPTTKey prompt when
        /// LanguagePackage.CurrentLanguageType is "zh-CN"; favouriteFolderEN is used for every
        /// other language value.
        /// </summary>
        private string favouriteFolderCH = "区域/组群";
        private string favouriteFolderEN = "Zone/Subgroup";
        /// <summary>
        /// Mode value that marks a push-to-talk folder row; ClearPOCDataInFolder removes rows
        /// holding it, and GetPocData filters folder rows on the same literal "4".
        /// </summary>
        private string typeOfPoc = "4";

        public override int GetLinkType()
        {
            return 0x810;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.ComplexLevel;
        }

        /// <summary>
        /// Generates one folder row for every contact not yet in the current folder table, across
        /// all four network types, and fills each row's id, contact and label fields from the
        /// source blocks the relation points to.
        /// </summary>
        protected override ICollection<RowItemParam> AppliedPassivityQueryBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, QueryTableDataArgs args, TemplateBase template = null)
        {
            // Any null or empty input, including an empty passivity block list on the relation,
            // yields null rather than an empty list.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any()
                || relation.PassivityBlockCollection == null || !relation.PassivityBlockCollection.Any())
            {
                return null;
            }

            QueryTableDataArgs queryArgs = args;

            // Once args is present as well, the method always returns a list, which is empty when
            // no type has candidates left.
            if (queryArgs == null)
            {
                return null;
            }

            // The folder table being queried serves two purposes: the candidate builders use it to
            // exclude existing entries, and its DataTemplate is the template each new row is built
            // from.
            TableParam initiativeTable = queryArgs.CurrentTable;
            RowItemParam dataTemplateRow = queryArgs.CurrentTable.DataTemplate;

            // Initiative indexes used below: 1 is the department, 2 the contact index, 3 the
            // contact value, 4 the second id field and 6 the label.
            InitiativeParam DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            InitiativeParam ContactConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            InitiativeParam ApContactIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            InitiativeParam ContactLabelConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);

            // Each builder fills its pair in place: contacts keyed by department index, then
            // department names for exactly those keys.
            Dictionary<string, string> ConventiondeparmentDic = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> ConventionContactList = new Dictionary<int, Dictionary<string, string>>();
            GetConventionData(ConventiondeparmentDic, ConventionContactList, relation, template, initiativeTable);

            Dictionary<string, string> TrunkingdeparmentDic = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> TrunkingContactList = new Dictionary<int, Dictionary<string, string>>();
            GetTrunkingData(TrunkingdeparmentDic, TrunkingContactList, relation, template, initiativeTable);

            Dictionary<string, string> ApdeparmentDic = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> ApContactList = new Dictionary<int, Dictionary<string, string>>();
            GetApData(ApdeparmentDic, ApContactList, relation, template, initiativeTable);

            Dictionary<string, string> PocdeparmentDic = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> PocContactList = new Dictionary<int, Dictionary<string, string>>();
            // While isContainPOC is false, GetPocData leaves both dictionaries empty, which skips
            // the push-to-talk block below.
            GetPocData(PocdeparmentDic, PocContactList, relation, template, initiativeTable);

            // Rows are appended type by type in a fixed order: conventional, trunking, public
            // phone, push-to-talk.
            List<RowItemParam> resultRow = new List<RowItemParam>();

            List<RowItemParam> rLst = null;

            if (ConventiondeparmentDic.Any())
            {
                rLst = GetAllRowList(ConventiondeparmentDic, ConventionContactList, initiativeTable.BlockID, relation, NetworkType.Convention, dataTemplateRow);
                foreach (var row in rLst)
                {
                    ParamBase Departmentindex = row.GetParamByParamId(DepartmentindexConfig.ParamId);
                    ParamBase Contactindex = row.GetParamByParamId(ContactindexConfig.ParamId);
                    ParamBase ContactParam = row.GetParamByParamId(ContactConfig.ParamId);
                    // For conventional rows the id field echoes the department key, which is "0",
                    // "1" or "2".
                    row.GetParamByParamId(ApContactIdConfig.ParamId).Value = Departmentindex.Value;
                    // Passive indexes 3, 4 and 5 are the full group, broad group and XPT blocks,
                    // matching department keys 0, 1 and 2 as assigned by GetConventionData.
                    PassivityParam Contact = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
                    BlockData ContactBlock = BlockDataFactory.Instance.FindBlockData(Contact.BlockId, template);
                    PassivityParam ApContact = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4); ;
                    BlockData ApContactBlock = BlockDataFactory.Instance.FindBlockData(ApContact.BlockId, template);
                    PassivityParam Poc = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5); ;
                    BlockData PocBlock = BlockDataFactory.Instance.FindBlockData(Poc.BlockId, template);
                    // The contact index is the row position j within the chosen source block, as
                    // GetConventionData keyed it, so it indexes RowParams directly; when it is out
                    // of range the contact value is left unchanged.
                    int index = int.Parse(Contactindex.Value);
                    // Department "0" reads passive 21 from the full group row, "1" reads passive
                    // 22 from the broad group row and "2" reads passive 23 from the XPT row; any
                    // other department value sets nothing.
                    if (Departmentindex.Value == "0")
                    {
                        if (ContactBlock.Table.RowParams.Count > index)
                        {
                            RowItemParam ContactRow = ContactBlock.Table.RowParams[index];
                            PassivityParam SubscriberAliasID = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 21);
                            ParamBase SubscriberAliasIDPb = ContactRow.GetParamByParamId(SubscriberAliasID.ParamId);
                            ContactParam.Value = SubscriberAliasIDPb.Value;
                        }
                    }
                    else if (Departmentindex.Value == "1")
                    {
                        if (ApContactBlock.Table.RowParams.Count > index)
                        {
                            RowItemParam ContactRow = ApContactBlock.Table.RowParams[index];
                            PassivityParam SubscriberAliasID = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 22); ;
                            ParamBase SubscriberAliasIDPb = ContactRow.GetParamByParamId(SubscriberAliasID.ParamId);
                            ContactParam.Value = SubscriberAliasIDPb.Value;
                        }
                    }
                    else if (Departmentindex.Value == "2")
                    {
                        if (PocBlock.Table.RowParams.Count > index)
                        {
                            RowItemParam PocRow = PocBlock.Table.RowParams[index];
                            PassivityParam PocName = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 23); ;
                            ParamBase PocNamePb = PocRow.GetParamByParamId(PocName.ParamId);
                            ContactParam.Value = PocNamePb.Value;
                        }
                    }
                }
                resultRow.AddRange(rLst);
            }

            if (TrunkingdeparmentDic.Any())
            {
                // Trunking rows have the subgroup position as their department key and the row
                // position inside that subgroup's table as their contact key.
                rLst = GetAllRowList(TrunkingdeparmentDic, TrunkingContactList, initiativeTable.BlockID, relation, NetworkType.Trunking, dataTemplateRow);
                foreach (var row in rLst)
                {
                    ParamBase Departmentindex = row.GetParamByParamId(DepartmentindexConfig.ParamId);
                    ParamBase Contactindex = row.GetParamByParamId(ContactindexConfig.ParamId);
                    ParamBase ContactParam = row.GetParamByParamId(ContactConfig.ParamId);
                    ParamBase ApContactIdParam = row.GetParamByParamId(ApContactIdConfig.ParamId);
                    ParamBase ContactLabelParam = row.GetParamByParamId(ContactLabelConfig.ParamId);
                    
                    PassivityParam SubgroupAliasID = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 24);
                    BlockData SubgroupAliasIDBlock = BlockDataFactory.Instance.FindBlockData(SubgroupAliasID.BlockId, template);
                    // The department key selects the subgroup in the passive 24 block's Table2D.
                    // For example, department "2" with contact "5" reads TableParams[2] and its
                    // RowParams[5].
                    int index = int.Parse(Departmentindex.Value);
                    if (SubgroupAliasIDBlock.Table2D.TableParams.Count > index)
                    {
                        // The id field takes the AttachedData parameter whose Id is passive 24's
                        // ParamId for that subgroup.
                        ParamBase SubgroupAliasIDPb = SubgroupAliasIDBlock.Table2D.TableParams[index].AttachedData.FirstOrDefault(x => x.Id == SubgroupAliasID.ParamId);
                        ApContactIdParam.Value = SubgroupAliasIDPb.Value;
                    }
                    
                    PassivityParam ContactParamID = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 25);
                    PassivityParam ContactParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 26);
                    PassivityParam FromParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 27); ;
                    int paaindex = int.Parse(Contactindex.Value);
                    if (SubgroupAliasIDBlock.Table2D.TableParams.Count > index)
                    {
                        TableParam TableParam = SubgroupAliasIDBlock.Table2D.TableParams[index];
                        if (TableParam.RowParams.Count > paaindex)
                        {
                            // The contact value is composed by DialBaseHelper.GetContactVirtualId
                            // from three inputs: the row's passive 26 value, its passive 25 value
                            // and its passive 27 display value. The label shows passive 25's
                            // display value.
                            ContactParam.Value = DialBaseHelper.GetContactVirtualId(TableParam.RowParams[paaindex].GetParamByParamId(ContactParamConfig.ParamId).Value, TableParam.RowParams[paaindex].GetParamByParamId(ContactParamID.ParamId).Value, TableParam.RowParams[paaindex].GetParamByParamId(FromParamConfig.ParamId).UiValue);
                            ContactLabelParam.UiValue = TableParam.RowParams[paaindex].GetParamByParamId(ContactParamID.ParamId).UiValue;
                        }
                    }
                }
                resultRow.AddRange(rLst);
            }

            if (ApdeparmentDic.Any())
            {
                // Public phone rows carry the source row id as their contact key (see GetApData),
                // so the contact field copies that key. The id field copies the department key,
                // which GetApData only ever sets to "0".
                rLst = GetAllRowList(ApdeparmentDic, ApContactList, initiativeTable.BlockID, relation, NetworkType.PublicPhone, dataTemplateRow);
                foreach (var row in rLst)
                {
                    ParamBase Departmentindex = row.GetParamByParamId(DepartmentindexConfig.ParamId);
                    ParamBase Contactindex = row.GetParamByParamId(ContactindexConfig.ParamId);
                    ParamBase ContactParam = row.GetParamByParamId(ContactConfig.ParamId);
                    ParamBase ApContactIdParam = row.GetParamByParamId(ApContactIdConfig.ParamId);
                    ApContactIdParam.Value = Departmentindex.Value;
                    ContactParam.Value = Contactindex.Value;
                }
                resultRow.AddRange(rLst);
            }

            if (PocdeparmentDic.Any())
            {
                // Push-to-talk rows copy department and contact keys the same way as public phone
                // rows; the contact key is a row id taken from GetPocData.
                rLst = GetAllRowList(PocdeparmentDic, PocContactList, initiativeTable.BlockID, relation, NetworkType.MPTT, dataTemplateRow);
                foreach (var row in rLst)
                {
                    ParamBase Departmentindex = row.GetParamByParamId(DepartmentindexConfig.ParamId);
                    ParamBase Contactindex = row.GetParamByParamId(ContactindexConfig.ParamId);
                    ParamBase ContactParam = row.GetParamByParamId(ContactConfig.ParamId);
                    ParamBase ApContactIdParam = row.GetParamByParamId(ApContactIdConfig.ParamId);
                    ApContactIdParam.Value = Departmentindex.Value;
                    ContactParam.Value = Contactindex.Value;
                    ParamBase ContactLabelparam = row.GetParamByParamId(ContactLabelConfig.ParamId);
                    // The contact key is parsed and used as a row position in passive 15's block,
                    // and the label is set only when that position exists. int.Parse throws
                    // FormatException on a non-numeric key.
                    PassivityParam ApConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 15);
                    BlockData ApBlockData = BlockDataFactory.Instance.FindBlockData(ApConfig.BlockId, template);
                    int DepartmentIndexValue = int.Parse(Departmentindex.Value);
                    int ContactIndexValue = int.Parse(Contactindex.Value);
                    TableParam tab = ApBlockData.Table;
                    if (tab.RowParams.Count > ContactIndexValue)
                    {
                        ContactLabelparam.UiValue = tab.RowParams[ContactIndexValue].GetParamByParamId(ApConfig.ParamId).UiValue;
                    }
                }
                resultRow.AddRange(rLst);
            }
            // An empty list means every candidate of every type is already in the folder, or
            // push-to-talk is switched off and the other types have nothing left.
            return resultRow;
        }

        /// <summary>
        /// Builds a placeholder row from a deep copy of the template. It sets mode 1, restricts the
        /// department to the single key "255" labelled NoneChannel and restricts the contact to "0"
        /// labelled None.
        /// </summary>
        private RowItemParam GetNoneChannelRow(RowItemParam rowTemplate, ComplexLink relation)
        {
            RowItemParam newRow = rowTemplate.DeepClone<RowItemParam>(false);
            InitiativeParam ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            InitiativeParam ApContactIndexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            InitiativeParam ApContactIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);

            ParamBase ModeTypeParam = newRow.GetParamByParamId(ModeTypeConfig.ParamId);
            ModeTypeParam.SetRamValue(1.ToString());
            ParamBase DepartmentindexParam = newRow.GetParamByParamId(DepartmentindexConfig.ParamId);
            Dictionary<string, string> departmentDic = new Dictionary<string, string>() { { "255", LanguagePackage.FindKey("NoneChannel") } };
            DepartmentindexParam.SetRange(departmentDic);
            DepartmentindexParam.Value = departmentDic.FirstOrDefault().Key.ToString();
            ParamBase ContactindexParam = newRow.GetParamByParamId(ContactindexConfig.ParamId);
            Dictionary<string, string> contactDic = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };
            ContactindexParam.SetRange(contactDic);
            ContactindexParam.Value = contactDic.FirstOrDefault().Key.ToString();
            ParamBase ApContactIndexParam = newRow.GetParamByParamId(ApContactIndexConfig.ParamId);
            ParamBase ApContactIdParam = newRow.GetParamByParamId(ApContactIdConfig.ParamId);
            return newRow;
        }

        /// <summary>
        /// Produces one row per contact across all departments. Iteration follows contactList, so
        /// deparmentDic only supplies the department choice list. For example, contactList {0:
        /// {"2":"A","5":"B"}, 1: {"0":"C"}} gives three rows with departments 0, 0, 1 and contacts
        /// 2, 5, 0.
        /// </summary>
        private List<RowItemParam> GetAllRowList(Dictionary<string, string> deparmentDic, Dictionary<int, Dictionary<string, string>> contactList, int blockid, ComplexLink relation, NetworkType type, RowItemParam rowTemplate)
        {
            List<RowItemParam> resultlist = new List<RowItemParam>();
            foreach (var item in contactList)
            {
                foreach (var child in item.Value)
                {
                    RowItemParam newRow = new RowItemParam(blockid, rowTemplate);
                    // Initiative indexes 0, 1 and 2 are mode, department and contact; these
                    // lookups are repeated for each row.
                    ParamBase ModeTypeParam = newRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    ParamBase DepartmentindexParam = newRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                    ParamBase ContactindexParam = newRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                    // The mode is stored as the NetworkType's integer value, which is the code the
                    // Get*Data filters compare against existing folder rows.
                    ModeTypeParam.SetRamValue(((int)type).ToString());
                    DepartmentindexParam.SetRange(deparmentDic);
                    DepartmentindexParam.SetRamValue(item.Key.ToString());
                    // The contact choice list holds only this row's contact, so each generated row
                    // offers exactly one contact while every department of its type stays
                    // selectable.
                    ContactindexParam.SetRange(new Dictionary<string, string>() { { child.Key, child.Value } });
                    ContactindexParam.SetRamValue(child.Key.ToString());
                    resultlist.Add(newRow);
                }
            }
            return resultlist;
        }

        /// <summary>
        /// Reacts to edits. Mode or department changes on a folder row refresh that row's
        /// department and contact choices. Changes of the initiative index 5 switch turn
        /// push-to-talk candidates off, after user confirmation, or back on.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs, or a relation without passivity parameters, return null with
            // no state change.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any()
                || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // The switch is the initiative parameter whose Id equals the ParamId configured at
            // initiative index 5; its Value is read below, so it has to be among
            // initiativeParamBases.
            ParamBase poc = initiativeParamBases.FirstOrDefault(u=> u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).ParamId);
            // Without args only the stored switch value is read. "1" clears isContainPOC without
            // prompting and without removing folder rows, and "0" leaves the flag as it was.
            if (args == null)
            {
                if (poc.Value == "1")
                {
                    isContainPOC = false;
                }
                return null;
            }
            // In this mode only switch changes are handled; row edits trigger no refresh, and the
            // passivity parameters are returned as given.
            if (relation.TiggerWay == 0)    //如果是直接接受被动方数据，不判断触发源
            {
                if (args.Source == UpdateSource.ParamValueChange)
                {
                    ParamBase currentParam = (args as ValueChangedArgs).CurrentParamBase;
                    // Turning the switch to "1" prompts the user first. The flag is cleared and
                    // push-to-talk rows are removed only if the message comes back not cancelled,
                    // so a cancelled prompt keeps both the flag and the rows.
                    if (currentParam.Id == poc.Id && currentParam.Value == "1" )
                    {
                        string folder = LanguagePackage.CurrentLanguageType == "zh-CN" ? favouriteFolderCH : favouriteFolderEN;
                        MessageEventArgs message = new MessageEventArgs(string.Format(LanguagePackage.FindKey("ThirdPartyPTTKey"), folder), MessageTypeEnum.UserChoice);
                        OnMessageHandler(message);
                        if (!message.IsCancel)
                        {
                            isContainPOC = false;
                            ClearPOCDataInFolder(initiativeParamBases, relation, template);
                        }
                    }
                    else if(currentParam.Id == poc.Id && currentParam.Value == "0")
                    {
                        isContainPOC = true;
                    }
                }
                return passivityParamBases;
            }
            // From here TiggerWay is non-zero: row edits refresh the choice lists, and switch
            // edits repeat the prompt handling of the direct mode.
            InitiativeParam ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            if (args.Source == UpdateSource.RowValueChange)//一栏更改刷新
            {
                RowValueChangedArgs rowArgs = args as RowValueChangedArgs;
                ParamBase ModeTypeParam = rowArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                ParamBase DepartmentindexParam = rowArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                ParamBase ContactindexPb = rowArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                // Editing the contact itself needs no refresh, and without a table the row cannot
                // be checked against the folder; both cases return null.
                if (rowArgs.ParamId == ContactindexConfig.ParamId || rowArgs.CurrentTable == null)
                {
                    return null;
                }
                if (rowArgs.ParamId == ModeTypeConfig.ParamId)
                {
                    // The mode value is cast straight to NetworkType. An integer outside the enum
                    // still casts, matches no case in NetworkChanged_UpdateData and changes
                    // nothing.
                    NetworkType type = (NetworkType)int.Parse(ModeTypeParam.Value);
                    NetworkChanged_UpdateData(rowArgs.CurrentTable, rowArgs.CurrentRow, type, relation, template);
                }
                else if (rowArgs.ParamId == DepartmentindexConfig.ParamId)
                {
                    DepartentChanged_UpdateData(rowArgs.CurrentTable, rowArgs.CurrentRow, relation, template);
                }
            }
            else if (args.Source == UpdateSource.ParamValueChange)
            {
                // On this path too, confirming clears the flag and removes the push-to-talk rows
                // already in the folder, and a change back to "0" restores the flag.
                ValueChangedArgs valueChangeArgs = args as ValueChangedArgs;
                ParamBase currentParam = valueChangeArgs.CurrentParamBase;
                if (currentParam.Id == poc.Id && currentParam.Value == "1")
                {
                    string folder = LanguagePackage.CurrentLanguageType == "zh-CN" ? favouriteFolderCH : favouriteFolderEN;
                    MessageEventArgs message = new MessageEventArgs(string.Format(LanguagePackage.FindKey("ThirdPartyPTTKey"), folder), MessageTypeEnum.UserChoice);
                    OnMessageHandler(message);
                    if (!message.IsCancel)
                    {
                        isContainPOC = false;
                        ClearPOCDataInFolder(initiativeParamBases, relation, template);
                    }
                }
                else if (currentParam.Id == poc.Id && currentParam.Value == "0")
                {
                    isContainPOC = true;
                }
            }
            // Returns the initiative parameters, whereas the direct TiggerWay 0 mode returns the
            // passivity ones.
            return initiativeParamBases;
        }

        /// <summary>
        /// Rebuilds the candidate lists against the folder table and replaces the contact choice
        /// list with the chosen department's remaining contacts, selecting the first one. Only mode
        /// "0" (trunking) and "1" (conventional) are handled; any other mode leaves the row
        /// untouched. For example, for trunking department "2" whose contacts 0 and 1 of three are
        /// already in the folder, the range becomes {"2": name} and the value becomes "2".
        /// </summary>
        private void DepartentChanged_UpdateData(TableParam CurrentFolderTable, RowItemParam FolderDataTemplate, ComplexLink relation, TemplateBase template)
        {
            InitiativeParam ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            ParamBase ModeTypeParam = FolderDataTemplate.GetParamByParamId(ModeTypeConfig.ParamId);
            ParamBase DepartmentindexParam = FolderDataTemplate.GetParamByParamId(DepartmentindexConfig.ParamId);
            ParamBase ContactindexParam = FolderDataTemplate.GetParamByParamId(ContactindexConfig.ParamId);
            if (ModeTypeParam.Value.Equals("0"))
            {
                Dictionary<string, string> deparmentDic = new Dictionary<string, string>();
                Dictionary<int, Dictionary<string, string>> ContactList = new Dictionary<int, Dictionary<string, string>>();
                GetTrunkingData(deparmentDic, ContactList, relation, template, CurrentFolderTable);
                // If every contact of the chosen department is already in the folder, that
                // department has no key in ContactList, and the contact is left as it was.
                if (ContactList.ContainsKey(int.Parse(DepartmentindexParam.Value)))
                {
                    ContactindexParam.SetRange(ContactList[int.Parse(DepartmentindexParam.Value)]);
                    ContactindexParam.SetRamValue(ContactList[int.Parse(DepartmentindexParam.Value)].FirstOrDefault().Key.ToString());
                }
            }
            else if (ModeTypeParam.Value.Equals("1"))
            {
                Dictionary<string, string> deparmentDic = new Dictionary<string, string>();
                Dictionary<int, Dictionary<string, string>> ContactList = new Dictionary<int, Dictionary<string, string>>();
                GetConventionData(deparmentDic, ContactList, relation, template, CurrentFolderTable);
                if (ContactList.ContainsKey(int.Parse(DepartmentindexParam.Value)))
                {
                    ContactindexParam.SetRange(ContactList[int.Parse(DepartmentindexParam.Value)]);
                    ContactindexParam.SetRamValue(ContactList[int.Parse(DepartmentindexParam.Value)].FirstOrDefault().Key.ToString());
                }
            }
        }

        /// <summary>
        /// Rebuilds all four candidate sets against the current folder table, then sets department
        /// and contact to the first entries of the chosen type when it has any.
        /// </summary>
        private bool NetworkChanged_UpdateData(TableParam CurrentFolderTable, RowItemParam FolderDataTemplate, NetworkType ModeTypePbValue, ComplexLink relation, TemplateBase template, bool isInit = false)
        {
            InitiativeParam ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            ParamBase ModeTypeParam = FolderDataTemplate.GetParamByParamId(ModeTypeConfig.ParamId);
            ParamBase DepartmentindexParam = FolderDataTemplate.GetParamByParamId(DepartmentindexConfig.ParamId);
            ParamBase ContactindexParam = FolderDataTemplate.GetParamByParamId(ContactindexConfig.ParamId);
            Dictionary<string, string> ConventiondeparmentDic = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> ConventionContactList = new Dictionary<int, Dictionary<string, string>>();
            GetConventionData(ConventiondeparmentDic, ConventionContactList, relation, template, CurrentFolderTable);

            Dictionary<string, string> TrunkingdeparmentDic = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> TrunkingContactList = new Dictionary<int, Dictionary<string, string>>();
            GetTrunkingData(TrunkingdeparmentDic, TrunkingContactList, relation, template, CurrentFolderTable);

            Dictionary<string, string> ApdeparmentDic = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> ApContactList = new Dictionary<int, Dictionary<string, string>>();
            GetApData(ApdeparmentDic, ApContactList, relation, template, CurrentFolderTable);

            Dictionary<string, string> PocdeparmentDic = new Dictionary<string, string>();
            Dictionary<int, Dictionary<string, string>> PocContactList = new Dictionary<int, Dictionary<string, string>>();
            GetPocData(PocdeparmentDic, PocContactList, relation, template, CurrentFolderTable);

            // On initialisation the mode's own choice list is rebuilt from the types that still
            // have candidates.
            if (isInit)
            {
                // Type keys are the mode codes the filters use: "1" conventional, "0" trunking,
                // "3" public phone, "4" push-to-talk.
                Dictionary<string, string> typedic = new Dictionary<string, string>();
                if (ConventiondeparmentDic.Any())
                {
                    string convention = LanguagePackage.FindKey("FavouriteConvention");
                    typedic.Add(1.ToString(), convention);
                }
                if (TrunkingdeparmentDic.Any())
                {
                    string trunking = LanguagePackage.FindKey("FavouriteTrunking");
                    typedic.Add(0.ToString(), trunking);
                }
                if (ApdeparmentDic.Any())
                {
                    string ap = LanguagePackage.FindKey("PublicPhone");
                    typedic.Add(3.ToString(), ap);
                }
                if (PocdeparmentDic.Any())
                {
                    string poc = LanguagePackage.FindKey("MPTT");
                    typedic.Add(4.ToString(), poc);
                }
                if (typedic.Any())
                {
                    ModeTypeParam.SetRange(typedic);
                    ModeTypeParam.SetRamValue(typedic.Keys.FirstOrDefault().ToString());
                    // The chosen key also replaces ModeTypePbValue, so the switch below fills
                    // department and contact for that same type.
                    ModeTypePbValue = (NetworkType)int.Parse(typedic.Keys.FirstOrDefault());
                }
                else
                {
                    // No type has any candidate left, so false is returned with every parameter
                    // untouched.
                    return false;
                }
            }
            // For example, with trunking chosen and departments {"1": A, "3": B}, the department
            // becomes "1" with both entries offered, and the contact becomes the first key of
            // TrunkingContactList[1].
            switch (ModeTypePbValue)
            {
                case NetworkType.Convention:

                    // A type with no department left keeps its department and contact as they
                    // were.
                    if (ConventiondeparmentDic.Any())
                    {
                        DepartmentindexParam.SetRamValue(ConventiondeparmentDic.FirstOrDefault().Key.ToString());
                        DepartmentindexParam.SetRange(ConventiondeparmentDic);
                        // The contact list is taken for the first department key; that key is
                        // present because department keys are derived from contact-list keys.
                        ContactindexParam.SetRange(ConventionContactList[int.Parse(ConventiondeparmentDic.FirstOrDefault().Key)]);
                        ContactindexParam.SetRamValue(ConventionContactList[int.Parse(ConventiondeparmentDic.FirstOrDefault().Key)].FirstOrDefault().Key.ToString());
                    }
                    break;
                case NetworkType.Trunking:
                    if (TrunkingdeparmentDic.Any())
                    {
                        DepartmentindexParam.SetRamValue(TrunkingdeparmentDic.FirstOrDefault().Key.ToString());
                        DepartmentindexParam.SetRange(TrunkingdeparmentDic);
                        ContactindexParam.SetRange(TrunkingContactList[int.Parse(TrunkingdeparmentDic.FirstOrDefault().Key)]);
                        ContactindexParam.SetRamValue(TrunkingContactList[int.Parse(TrunkingdeparmentDic.FirstOrDefault().Key)].FirstOrDefault().Key.ToString());
                    }
                    break;
                case NetworkType.PublicPhone:
                    if (ApdeparmentDic.Any())
                    {
                        DepartmentindexParam.SetRamValue(ApdeparmentDic.FirstOrDefault().Key.ToString());
                        DepartmentindexParam.SetRange(ApdeparmentDic);
                        // Public phone and push-to-talk only ever have department "0", so the
                        // first contact-list entry belongs to that department.
                        ContactindexParam.SetRange(ApContactList.FirstOrDefault().Value);
                        ContactindexParam.SetRamValue(ApContactList.FirstOrDefault().Value.FirstOrDefault().Key.ToString());
                    }
                    break;
                case NetworkType.MPTT:
                    if (PocdeparmentDic.Any())
                    {
                        DepartmentindexParam.SetRamValue(PocdeparmentDic.FirstOrDefault().Key.ToString());
                        DepartmentindexParam.SetRange(PocdeparmentDic);
                        ContactindexParam.SetRange(PocContactList.FirstOrDefault().Value);
                        ContactindexParam.SetRamValue(PocContactList.FirstOrDefault().Value.FirstOrDefault().Key.ToString());
                    }
                    break;
            }
            // True is returned for any type, including one with nothing left to offer.
            return true;
        }

        /// <summary>
        /// Collects push-to-talk candidates into department 0. It returns early with both
        /// dictionaries untouched when the flag is off, the block is missing or it has no rows.
        /// </summary>
        private void GetPocData(Dictionary<string, string> deparmentdic, Dictionary<int, Dictionary<string, string>> ContactList, ComplexLink relation, TemplateBase template, TableParam CurrentFolderTable)
        {
            if (!isContainPOC)
            {
                return;
            }
            InitiativeParam ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            // Passive index 13 gives the row-id parameter and its block; index 12 gives the value
            // shown for each id.
            PassivityParam PocRowId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 13);
            PassivityParam PocIp = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 12);
            BlockData PocBlockData = BlockDataFactory.Instance.FindBlockData(PocRowId.BlockId, template);
            if (PocBlockData == null || PocBlockData.Table == null)
            {
                return;
            }
            if (!PocBlockData.Table.RowParams.Any())
            {
                return;
            }
            Dictionary<string, string> Rows = new Dictionary<string, string>();
            foreach (RowItemParam row in PocBlockData.Table.RowParams)
            {
                ParamBase PocRowIdPb = row.GetParamByParamId(PocRowId.ParamId);
                ParamBase PocIpPb = row.GetParamByParamId(PocIp.ParamId);
                // A source row is offered unless some folder row has mode "4" and a contact equal
                // to its id; the department is not compared. Rows lacking either parameter are
                // skipped.
                if(PocRowIdPb!=null && PocIpPb!=null && !CurrentFolderTable.RowParams.ToList().Exists(x => x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("4") && x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(PocRowIdPb.Value)))
                    Rows.Add(PocRowIdPb.Value, PocIpPb.Value);
            }
            if (Rows.Any())
            {
                // All push-to-talk contacts sit under department 0, so the department dictionary
                // gets at most one entry.
                ContactList.Add(0, Rows);
            }
            foreach (KeyValuePair<int, Dictionary<string, string>> ContactListItem in ContactList)
            {
                string deName = LanguagePackage.FindKey("MPTTContact");
                deparmentdic.Add(ContactListItem.Key.ToString(), deName);

            }
        }

        /// <summary>
        /// Sets the initial mode, department and contact on a template row. The starting type 0 is
        /// replaced by the first type that has candidates; false means no type has any.
        /// </summary>
        private bool InitQueryPbValue(RowItemParam dataTemplateRow, ComplexLink relation, TemplateBase template, TableParam CurrentFolderTable)
        {
            InitiativeParam ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            ParamBase ModeTypePb = dataTemplateRow.GetParamByParamId(ModeTypeConfig.ParamId);
            ParamBase DepartmentindexPb = dataTemplateRow.GetParamByParamId(DepartmentindexConfig.ParamId);
            ParamBase ContactindexPb = dataTemplateRow.GetParamByParamId(ContactindexConfig.ParamId);

            int pb = 0;

            if (!NetworkChanged_UpdateData(CurrentFolderTable, dataTemplateRow, (NetworkType)pb, relation, template, true))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collects conventional candidates from three group blocks into fixed department keys: 0
        /// full group, 1 broad group, 2 XPT.
        /// </summary>
        private void GetConventionData(Dictionary<string, string> deparmentDic, Dictionary<int, Dictionary<string, string>> contactList, ComplexLink relation, TemplateBase template, TableParam table)
        {
            InitiativeParam ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            PassivityParam FullGroupId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            PassivityParam FullGroupListIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9);
            BlockData FullGroupBlock = BlockDataFactory.Instance.FindBlockData(FullGroupId.BlockId, template);
            PassivityParam BroadGroupId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4);
            PassivityParam BroadGroupListIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 10);
            BlockData BroadGroupBlock = BlockDataFactory.Instance.FindBlockData(BroadGroupId.BlockId, template);
            PassivityParam XPTGroupId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5);
            PassivityParam XPTGroupListIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 11);
            BlockData XPTGroupBlock = BlockDataFactory.Instance.FindBlockData(XPTGroupId.BlockId, template);
            // Each group block's DataTemplate holds, at passive 9, 10 or 11, that block's position
            // in the display order; int.Parse throws if the stored value is not numeric.
            int index_FullGroupIndex = int.Parse(FullGroupBlock.Table.DataTemplate.GetParamByParamId(FullGroupListIndex.ParamId).Value);
            int index_BroadGroupIndex = int.Parse(BroadGroupBlock.Table.DataTemplate.GetParamByParamId(BroadGroupListIndex.ParamId).Value);
            int index_XPTGroupIndex = int.Parse(XPTGroupBlock.Table.DataTemplate.GetParamByParamId(XPTGroupListIndex.ParamId).Value);
            // Blocks are visited by display position 0, 1, 2. For example, with full at 2, broad
            // at 0 and XPT at 1, keys are added in the order 1, 2, 0. If two blocks share a
            // position, only the first matching branch runs, and a position outside 0..2 is never
            // visited.
            for (int i = 0; i < 3; i++)
            {
                if (i == index_FullGroupIndex)
                {
                    Dictionary<string, string> Rows = new Dictionary<string, string>();
                    for (int j = 0; j < FullGroupBlock.Table.RowParams.Count; j++)
                    {
                        // Row j is skipped when a conventional folder row (mode "1") already has
                        // department "0" and contact j. The full group also skips rows whose
                        // parameter 4019 holds "1".
                        if (!table.RowParams.ToList().Exists(x => x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("1") && x.GetParamByParamId(DepartmentindexConfig.ParamId).Value.Equals("0") && x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(j.ToString()))
                            && !FullGroupBlock.Table.RowParams[j].GetParamByParamId(4019).Value.Equals("1"))
                            Rows.Add(j.ToString(), FullGroupBlock.Table.RowParams[j].GetParamByParamId(FullGroupId.ParamId).Value);
                    }
                    // A group with nothing left gets no contact-list key and therefore no
                    // department.
                    if (Rows.Any())
                        contactList.Add(0, Rows);
                }
                else if (i == index_BroadGroupIndex)
                {
                    Dictionary<string, string> Rows = new Dictionary<string, string>();
                    for (int j = 0; j < BroadGroupBlock.Table.RowParams.Count; j++)
                    {
                        if (!table.RowParams.ToList().Exists(x => x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("1") && x.GetParamByParamId(DepartmentindexConfig.ParamId).Value.Equals("1") && x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(j.ToString())))
                            Rows.Add(j.ToString(), BroadGroupBlock.Table.RowParams[j].GetParamByParamId(BroadGroupId.ParamId).Value);
                    }
                    if (Rows.Any()) contactList.Add(1, Rows);
                }
                else if (i == index_XPTGroupIndex)
                {
                    Dictionary<string, string> Rows = new Dictionary<string, string>();
                    for (int j = 0; j < XPTGroupBlock.Table.RowParams.Count; j++)
                    {
                        if (!table.RowParams.ToList().Exists(x => x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("1") && x.GetParamByParamId(DepartmentindexConfig.ParamId).Value.Equals("2") && x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(j.ToString())))
                            Rows.Add(j.ToString(), XPTGroupBlock.Table.RowParams[j].GetParamByParamId(XPTGroupId.ParamId).Value);
                    }
                    if (Rows.Any()) contactList.Add(2, Rows);
                }
            }
            foreach (KeyValuePair<int, Dictionary<string, string>> ContactListItem in contactList)
            {
                // Department keys are the contact-list keys: 0 full group, 1 broad group, 2 XPT.
                if (ContactListItem.Key == 0) deparmentDic.Add(ContactListItem.Key.ToString(), LanguagePackage.FindKey("DigitalChannel"));
                if (ContactListItem.Key == 1) deparmentDic.Add(ContactListItem.Key.ToString(), LanguagePackage.FindKey("AnalogChannel"));
                if (ContactListItem.Key == 2) deparmentDic.Add(ContactListItem.Key.ToString(), LanguagePackage.FindKey("XPTChannel"));
            }

        }

        /// <summary>
        /// Collects trunking candidates with one department per offered subgroup, keyed by the
        /// subgroup's position in a two-dimensional table block.
        /// </summary>
        private void GetTrunkingData(Dictionary<string, string> deparmentdic, Dictionary<int, Dictionary<string, string>> ContactList, ComplexLink relation, TemplateBase template, TableParam CurrentFolderTable)
        {
            InitiativeParam ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            // Passive 6 names a block whose Table2D holds one contact table per subgroup; passive
            // 14 names a block whose rows list, by that parameter's value, the subgroup positions
            // to offer.
            PassivityParam SubgroupListIndexConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 14);
            PassivityParam TableConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6);
            BlockData TableBlock = BlockDataFactory.Instance.FindBlockData(TableConfig.BlockId, template);
            BlockData TableBlock2 = BlockDataFactory.Instance.FindBlockData(SubgroupListIndexConfig.BlockId, template);
            // If either block is empty, no trunking candidates are produced at all.
            if (!TableBlock.Table2D.TableParams.Any())
            {
                return;
            }
            if (!TableBlock2.Table.RowParams.Any())
            {
                return;
            }
            // Positions are kept as strings and matched with k.ToString(). For example, values "0"
            // and "2" with three subgroup tables mean only tables 0 and 2 are scanned.
            List<string> Agrouplist = TableBlock2.Table.RowParams.Select(x => x.GetParamByParamId(SubgroupListIndexConfig.ParamId).Value).ToList();
            for (int k = 0; k < TableBlock.Table2D.TableParams.Count; k++)
            {
                TableParam InitVTable = TableBlock.Table2D.TableParams[k];
                Dictionary<string, string> Rows = new Dictionary<string, string>();
                if (InitVTable.RowParams.Any() && Agrouplist.Contains(k.ToString()))
                {
                    for (int i = 0; i < InitVTable.RowParams.Count; i++)
                    {
                        // Contact i of subgroup k is skipped when a trunking folder row (mode "0")
                        // already has department k and contact i.
                        if (!CurrentFolderTable.RowParams.ToList().Exists(x => x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("0") && x.GetParamByParamId(DepartmentindexConfig.ParamId).Value.Equals(k.ToString()) && x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(i.ToString())))
                        {
                            // The display name is the Value of the row's first virtual parameter;
                            // the contact key is the row position i.
                            string name = ((ParamBase)InitVTable.RowParams[i].VirtualParams.FirstOrDefault()).Value;
                            Rows.Add(i.ToString(), name);
                        }
                    }
                    if (Rows.Any())
                    {
                        ContactList.Add(k, Rows);
                    }
                }
            }
            foreach (KeyValuePair<int, Dictionary<string, string>> ContactListItem in ContactList)
            {
                // Department keys are subgroup positions, and their names are those tables' own
                // Name values.
                string name = TableBlock.Table2D.TableParams[ContactListItem.Key].Name;
                deparmentdic.Add(ContactListItem.Key.ToString(), name);
            }
        }

        /// <summary>
        /// Collects public phone candidates into department 0, keyed by each source row's id value
        /// rather than its position.
        /// </summary>
        private void GetApData(Dictionary<string, string> deparmentdic, Dictionary<int, Dictionary<string, string>> ContactList, ComplexLink relation, TemplateBase template, TableParam CurrentFolderTable)
        {
            InitiativeParam ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam DepartmentindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ContactindexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            // Passive index 8 gives the id parameter and its block; index 7 gives the value shown
            // for each id.
            PassivityParam ApContactId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8);
            PassivityParam ApContact = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7);
            BlockData ApContactBlock = BlockDataFactory.Instance.FindBlockData(ApContactId.BlockId, template);
            if (!ApContactBlock.Table.RowParams.Any())
            {
                return;
            }
            Dictionary<string, string> Rows = new Dictionary<string, string>();
            foreach (RowItemParam row in ApContactBlock.Table.RowParams)
            {
                ParamBase ApRowIdPb = row.GetParamByParamId(ApContactId.ParamId);
                ParamBase ApIpPb = row.GetParamByParamId(ApContact.ParamId);
                // A row is offered unless a folder row has mode "3" and a contact equal to its id;
                // the department is not compared. A repeated id makes Dictionary.Add throw
                // ArgumentException.
                if (ApRowIdPb != null && ApIpPb != null && !CurrentFolderTable.RowParams.ToList().Exists(x => x.GetParamByParamId(ModeTypeConfig.ParamId).Value.Equals("3") && x.GetParamByParamId(ContactindexConfig.ParamId).Value.Equals(ApRowIdPb.Value)))
                    Rows.Add(ApRowIdPb.Value, ApIpPb.Value);
            }
            if (Rows.Any())
            {
                ContactList.Add(0, Rows);
            }
            foreach (KeyValuePair<int, Dictionary<string, string>> ContactListItem in ContactList)
            {
                // Every public phone contact shares the single PhoneContact department label.
                string deName = LanguagePackage.FindKey("PhoneContact");
                deparmentdic.Add(ContactListItem.Key.ToString(), deName);

            }
        }
        
        /// <summary>
        /// Removes every push-to-talk row from every folder table in the block that holds the mode
        /// parameter (initiative index 0).
        /// </summary>
        private void ClearPOCDataInFolder(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template)
        {
            var indexpb = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0);
            var ModeTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // The block's Table2D holds one table per folder, and each one is scanned.
            var FolderList = BlockDataFactory.Instance.FindBlockData(indexpb.BlockId, template).Table2D.TableParams;
            foreach (TableParam item in FolderList)
            {
                int i = 0;
                // The index advances only when a row is kept, because removing a row shifts the
                // next one into position i. For example, modes ["4","4","1"] lead to a removal at
                // 0, another removal at 0, a keep at 0, and the loop stops at 1.
                while (i < item.RowParams.Count)
                {
                    var row = item.RowParams[i];
                    // Rows are compared against typeOfPoc, the same "4" that GetPocData uses to
                    // spot push-to-talk entries.
                    if (row.GetParamByParamId(ModeTypeConfig.ParamId).Value == typeOfPoc)
                    {
                        item.RowParams.Remove(row);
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
