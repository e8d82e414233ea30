/*
 * Keeps a favourites-folder table in step with the contact tables it draws from: IAID and
 * talk-group rows (type "0"), DMO channels (type "1") and POC call IDs (type "5"). A switch
 * parameter locks or unlocks the folder. When it is unlocked, Init and the query-block rule build
 * a number-to-name dictionary for each offered type. They use it to narrow each folder row's
 * contact range, or to create rows for contacts not yet listed. Edits and deletions in a source
 * table reach the folder by renaming or removing rows of that type. isContainPOC and DefaultDic
 * keep state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DBService;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// Every block and parameter is found on each call by looking up a FvtLink index in the
    /// relation's initiative or passivity collection. Only the isContainPOC and DefaultDic fields
    /// persist between calls.
    /// </summary>
    public class FavouriteFolderRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// Set to false when the POC SOS handle flag is "1". That happens at first load, or on a
        /// later change once the user confirms. While false, GetPOCContact yields an empty
        /// dictionary, so no POC contacts are offered.
        /// </summary>
        private bool isContainPOC = true;
        /// <summary>
        /// Label placed into the ThirdPartyPTTKey message when the current language is zh-CN;
        /// favouriteFolderEN is used for any other language.
        /// </summary>
        private string favouriteFolderCH = "收藏夹";
        private string favouriteFolderEN = "FavouriteFolder";
        /// <summary>
        /// Number-type value that marks POC rows; ClearPOCDataInFolder removes folder rows carrying
        /// it. Elsewhere the same type is written as the literal "5".
        /// </summary>
        private string typeOfPoc = "5";
        /// <summary>
        /// Number types offered by the type parameter, filled by Init from that parameter's own
        /// range minus key "4". It is never cleared, so keys only accumulate across Init calls.
        /// SetNumberTypeRange copies it before pruning types whose source table is empty.
        /// </summary>
        private Dictionary<string, string> DefaultDic = new Dictionary<string, string>();

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Tetra;
        }

        public override int GetLinkType()
        {
            return 4249;
        }

        //获取TMO通讯录
        private Dictionary<string, string> GetDRANONOContact(ComplexLink relation, TemplateBase template)
        {
            // Keyed by the number as re-printed by int.ToString, so "007" becomes "7"; values are
            // display names. Both the IAID loop and the talk-group loop write here, and
            // Dictionary.Add throws if a number already present appears again.
            Dictionary<string, string> DRANONODic = new Dictionary<string, string>();

            BlockData IAIDlistBlock = BlockDataFactory.Instance.FindBlockData(
                (from e in relation.InitiativeParamCollection
                 where e.Index == (int)FvtLink.IAIDlist
                 select e).FirstOrDefault().BlockId, template, false);

            // Rows of this block list IAIDs to leave out of the contacts.
            BlockData nuisanceListBlock = BlockDataFactory.Instance.FindBlockData(
                (from e in relation.InitiativeParamCollection
                 where e.Index == (int)FvtLink.NuisanceCallList
                 select e).FirstOrDefault().BlockId, template, false);

            // Each IAID row yields one entry unless its IAID appears in the nuisance list.
            foreach (RowItemParam rowitem in IAIDlistBlock.Table.RowParams)
            {
                ParamBase iaidnamepb = rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                                  where e.Index == (int)FvtLink.IAIDName
                                                                  select e).FirstOrDefault().ParamId);
                ParamBase iaidpb = rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                              where e.Index == (int)FvtLink.IAID
                                                              select e).FirstOrDefault().ParamId);
                int result = 0;
                // Rows without an IAID cell, or with a non-numeric value, are skipped.
                if (iaidpb != null && int.TryParse(iaidpb.Value, out result))
                {
                    // The nuisance match compares raw strings before any parsing. So "07" in the
                    // nuisance list does not exclude IAID "7", while the IAID itself is stored as
                    // "7".
                    Boolean isNuisanceCall = nuisanceListBlock.Table.RowParams.Any(
                        r => r.GetParamByParamId(
                            (from e in relation.InitiativeParamCollection
                             where e.Index == (int)FvtLink.NuisanceCallList
                             select e).FirstOrDefault().ParamId).Value.Equals(iaidpb.Value));

                    if (!isNuisanceCall)
                    {
                        DRANONODic.Add(result.ToString(), iaidnamepb.Value);
                    }
                }
            }

            // Talk groups go into the same dictionary, so type "0" offers IAIDs and talk groups
            // together.
            foreach (RowItemParam rowitem in BlockDataFactory.Instance.FindBlockData(
                (from e in relation.InitiativeParamCollection
                 where e.Index == (int)FvtLink.TalkGroupList
                 select e).FirstOrDefault().BlockId, template, false).Table.RowParams)
            {
                // The block and its number column are both found through the same TalkGroupList
                // index.
                ParamBase number = rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                              where e.Index == (int)FvtLink.TalkGroupList
                                                              select e).FirstOrDefault().ParamId);
                ParamBase value = rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                             where e.Index == (int)FvtLink.TalkGroupName
                                                             select e).FirstOrDefault().ParamId);
                ParamBase calltype = rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                                where e.Index == (int)FvtLink.TalkGroupCallType
                                                                select e).FirstOrDefault().ParamId);
                // Rows whose call type is "7" are left out; a row with no call-type cell is kept.
                if (calltype == null || !calltype.Value.Equals("7"))
                {
                    int result = 0;
                    if (number != null && int.TryParse(number.Value, out result))
                    {
                        DRANONODic.Add(result.ToString(), value.Value);
                    }
                }
            }
            return DRANONODic;
        }

        //获取DMO通讯录
        private Dictionary<string, string> GetDMOContact(ComplexLink relation, TemplateBase template)
        {
            // Maps each numeric DMO channel number, normalized by int.ToString, to its channel
            // name. Rows with a missing or non-numeric number are skipped.
            Dictionary<string, string> DMODic = new Dictionary<string, string>();
            BlockData DMOchanneltableBlock = BlockDataFactory.Instance.FindBlockData(
                (from e in relation.InitiativeParamCollection
                 where e.Index == (int)FvtLink.DMOChannelList
                 select e).FirstOrDefault().BlockId, template, false);
            foreach (RowItemParam rowitem in DMOchanneltableBlock.Table.RowParams)
            {
                ParamBase number = rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                              where e.Index == (int)FvtLink.DMOChannelNumber
                                                              select e).FirstOrDefault().ParamId);
                ParamBase value = rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                             where e.Index == (int)FvtLink.DMOChannelName
                                                             select e).FirstOrDefault().ParamId);
                int result = 0;
                if (number != null && int.TryParse(number.Value, out result))
                {
                    DMODic.Add(result.ToString(), value.Value);
                }
            }
            return DMODic;
        }

        //获取POC通讯录
        private Dictionary<string, string> GetPOCContact(ComplexLink relation, TemplateBase template)
        {
            Dictionary<string, string> POCDic = new Dictionary<string, string>();
            // With POC excluded, type "5" has no contacts. Init then leaves POC rows' ranges
            // untouched, and a change in the POC table removes every type-"5" folder row.
            if (!isContainPOC)
            {
                return POCDic;
            }
            BlockData POCGroupListBlock = BlockDataFactory.Instance.FindBlockData(
                (from e in relation.InitiativeParamCollection
                 where e.Index == (int)FvtLink.POCCallIDTable
                 select e).FirstOrDefault().BlockId, template, false);
            // As with talk groups, the table and its number column share the POCCallIDTable index.
            foreach (RowItemParam rowitem in POCGroupListBlock.Table.RowParams)
            {
                ParamBase number = rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                              where e.Index == (int)FvtLink.POCCallIDTable
                                                              select e).FirstOrDefault().ParamId);
                ParamBase value = rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                             where e.Index == (int)FvtLink.POCGroupName
                                                             select e).FirstOrDefault().ParamId);
                int result = 0;
                if (number != null && int.TryParse(number.Value, out result))
                {
                    POCDic.Add(result.ToString(), value.Value);
                }
            }
            return POCDic;
        }

        //设置表关联关系时，获取联系类型可选值
        private Dictionary<string, string> SetNumberTypeRange(ComplexLink relation, TemplateBase template)
        {
            // Works on a copy so DefaultDic keeps every type. Example: with DefaultDic
            // {"0","1","5"} and an empty DMO channel list, the result is {"0","5"}. Key "5"
            // depends only on the POC table having rows, not on isContainPOC.
            Dictionary<string, string> avaiableDic = new Dictionary<string, string>(DefaultDic);

            if (BlockDataFactory.Instance.FindBlockData(
            (from e in relation.InitiativeParamCollection
             where e.Index == (int)FvtLink.IAIDlist
             select e).FirstOrDefault().BlockId, template, false).Table.RowParams.Count == 0)
            {
                // Type "0" is dropped when the IAID list is empty, even if talk groups exist.
                avaiableDic.Remove("0");
            }

            if (BlockDataFactory.Instance.FindBlockData(
            (from e in relation.InitiativeParamCollection
             where e.Index == (int)FvtLink.DMOChannelList
             select e).FirstOrDefault().BlockId, template, false).Table.RowParams.Count == 0)
            {
                avaiableDic.Remove("1");
            }

            if (BlockDataFactory.Instance.FindBlockData(
            (from e in relation.InitiativeParamCollection
             where e.Index == (int)FvtLink.POCCallIDTable
             select e).FirstOrDefault().BlockId, template, false).Table.RowParams.Count == 0)
            {
                avaiableDic.Remove("5");
            }
            return avaiableDic;
        }

        //删除单对收藏夹
        private void DeleteFavouriteFolder(ComplexLink relation, TemplateBase template, ParamBase deletedpb, String type)
        {
            // Walks every page of the folder table and removes each row that points at the deleted
            // number under the given type. Rows of other types holding the same number are kept.
            foreach (TableParam table in BlockDataFactory.Instance.FindBlockData(
            (from e in relation.PassivityParamCollection
             where e.Index == (int)FvtLink.FavouriteFolderID
             select e).FirstOrDefault().BlockId, template, false).Table2D.TableParams)
            {
                // The index advances only when no row was removed, because Remove shifts the next
                // row into position i.
                for (int i = 0; i < table.RowParams.Count;)
                {
                    RowItemParam rowitem = table.RowParams[i];
                    ParamBase pb = rowitem.GetParamByParamId((from e in relation.PassivityParamCollection
                                                              where e.Index == (int)FvtLink.FavouriteFolderID
                                                              select e).FirstOrDefault().ParamId);
                    // The type cell is resolved through the initiative collection and the contact
                    // cell through the passivity collection; both are cells of the same folder
                    // row.
                    ParamBase numbertype = rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                                      where e.Index == (int)FvtLink.NumberTypeForFavouriteFolder
                                                                      select e).FirstOrDefault().ParamId);
                    // String == compares text, so the match is on the value as stored, not its
                    // numeric meaning.
                    if (pb.Value == deletedpb.Value && numbertype.Value == type)
                    {
                        table.RowParams.Remove(rowitem);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Each call rebuilds the dictionary from the current blocks; nothing is cached.
        /// </summary>
        private Dictionary<string, string> GetCurContact(string curtype, ComplexLink relation, TemplateBase template)
        {
            // Any type other than "0", "1" or "5" falls back to the DRANONO contacts.
            switch (curtype)
            {
                case "0":
                    return GetDRANONOContact(relation, template);
                case "1":
                    return GetDMOContact(relation, template);
                case "5":
                    return GetPOCContact(relation, template);
            }
            return GetDRANONOContact(relation, template);
        }

        //设置表格状态
        private void SetFavouriteFolderStatus(BlockData favouriteFolderListBlock, bool statusflag = false)
        {
            // false clears every edit, move, add and delete flag on the 2D table and on each of
            // its pages; true sets them all. Callers pass the switch state, so the folder is
            // read-only while the switch is "0".
            Table2dParam table2d = favouriteFolderListBlock.Table2D;
            table2d.IsAllowEdit = statusflag;
            table2d.CanMove = statusflag;
            table2d.CanAddPage = statusflag;
            table2d.CanDeletePage = statusflag;
            foreach (var tableparam in table2d.TableParams)
            {
                tableparam.CanUpdateRow = statusflag;
                tableparam.CanMove = statusflag;
                tableparam.CanAdd = statusflag;
                tableparam.CanBatchAdd = statusflag;
                tableparam.CanCustomAdd = statusflag;
                tableparam.CanDelete = statusflag;
            }
        }

        //设置表格状态
        private void SetCurrentFolderPTTContactStatus(BlockData favouriteswitchListBlock, ComplexLink relation, bool statusflag = false)
        {
            // Enables or disables the ContactIAID and ContactName parameters in the switch's
            // block, in step with the folder table's lock.
            favouriteswitchListBlock.Params.FirstOrDefault(p => p.Id == (from x in relation.PassivityParamCollection where (int)FvtLink.ContactIAID == x.Index select x).FirstOrDefault().ParamId).Enable = statusflag;
            favouriteswitchListBlock.Params.FirstOrDefault(p => p.Id == (from x in relation.PassivityParamCollection where (int)FvtLink.ContactName == x.Index select x).FirstOrDefault().ParamId).Enable = statusflag;

        }

        //初始化收藏夹
        private void Init(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            // Runs at first load and on every change of the favourite switch.
            PassivityParam favouriteidpassivity = (from x in relation.PassivityParamCollection where x.Index == (int)FvtLink.FavouriteFolderID select x).FirstOrDefault();
            ParamBase favouriteidpb = passivityParamBases.FirstOrDefault(pb => pb.Id == favouriteidpassivity.ParamId);
            InitiativeParam numbertype = (from e in relation.InitiativeParamCollection where e.Index == (int)FvtLink.NumberTypeForFavouriteFolder select e).FirstOrDefault();
            ParamBase numbertypepb = initiativeParamBases.FirstOrDefault(pb => pb.Id == numbertype.ParamId);
            InitiativeParam favouriteswitch = (from e in relation.InitiativeParamCollection where e.Index == (int)FvtLink.FavouriteSwitch select e).FirstOrDefault();
            ParamBase favouriteswitchpb = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            // Nothing changes when the contact, number-type or switch parameter is missing from
            // the passed collections.
            if (favouriteidpb == null || numbertypepb == null || favouriteswitchpb == null)
            {
                return;
            }
            PassivityParam favouriteFolderList = (from x in relation.PassivityParamCollection where x.Index == (int)FvtLink.FavouriteFolderList select x).FirstOrDefault();
            BlockData favouriteFolderListBlock = BlockDataFactory.Instance.FindBlockData(favouriteFolderList.BlockId, template, false);
            BlockData favouriteswitchBlock = BlockDataFactory.Instance.FindBlockData(favouriteswitch.BlockId, template, false);
            // Switch "0" locks the folder and the contact parameters and stops there, leaving all
            // ranges as they are.
            if (favouriteswitchpb.Value == "0")
            {
                SetFavouriteFolderStatus(favouriteFolderListBlock, false);
                SetCurrentFolderPTTContactStatus(favouriteswitchBlock, relation, false);
            }
            else
            {
                SetFavouriteFolderStatus(favouriteFolderListBlock, true);
                SetCurrentFolderPTTContactStatus(favouriteswitchBlock, relation, true);
                if (numbertypepb.CollectionRange != null)
                {
                    // Takes the types from the type parameter's own range, skipping "4" and keys
                    // already stored, so type "4" is never offered. With no range, DefaultDic
                    // keeps what earlier calls stored.
                    numbertypepb.CollectionRange.Values.ToList().ForEach(pair =>
                                                                         {
                                                                             if (!DefaultDic.ContainsKey(pair.Key) && pair.Key != "4")
                                                                             {
                                                                                 DefaultDic.Add(pair.Key, pair.Value);
                                                                             }
                                                                         });
                }
                Dictionary<string, string> avaiableNumberTypeDic = SetNumberTypeRange(relation, template);

                // Maps each offered type to its contacts, built once here and reused for every row
                // below.
                Dictionary<string, Dictionary<string, string>> curNumberTypeValueChooseRangeDic = new Dictionary<string, Dictionary<string, string>>();

                foreach (KeyValuePair<string, string> keyvalue in avaiableNumberTypeDic)
                {
                    curNumberTypeValueChooseRangeDic.Add(keyvalue.Key, GetCurContact(keyvalue.Key.ToString(), relation, template));
                }
                // The type parameter's choices shrink to the types whose source table has rows.
                numbertypepb.SetRange(avaiableNumberTypeDic);
                // The folder list parameter is hidden here in the passed collection and again in
                // each row below.
                passivityParamBases.FirstOrDefault(pb => pb.Id == favouriteFolderList.ParamId).Visiable = false;

                foreach (TableParam table in favouriteFolderListBlock.Table2D.TableParams)
                {
                    // Custom batch add is turned off on every page, as it is for pages added later
                    // through AddTable.
                    table.CanCustomBatchAdd = false;
                    InitiativeParam favouriteid = (from e in relation.InitiativeParamCollection where e.Index == (int)FvtLink.FavouriteID select e).FirstOrDefault();
                    table.AttachedData.FirstOrDefault(x => x.Id == favouriteid.ParamId);

                    foreach (RowItemParam rowitem in table.RowParams)
                    {
                        rowitem.GetParamByParamId(favouriteFolderList.ParamId).Visiable = false;
                        ParamBase contactpb = rowitem.GetParamByParamId(favouriteidpassivity.ParamId);

                        ParamBase channeltypepb = rowitem.GetParamByParamId(numbertype.ParamId);

                        // A row whose type is not among the offered types, or whose contact is no
                        // longer in that type's list, keeps its current range.
                        Dictionary<string, string> avalibleDic;

                        string contactValue = contactpb.Value;
                        if (!curNumberTypeValueChooseRangeDic.TryGetValue(channeltypepb.Value, out avalibleDic)
                            || !avalibleDic.ContainsKey(contactValue))
                        {
                            continue;
                        }

                        // A one-entry range keeps the row's contact while picking up its current
                        // name. Example: if contact "12" was renamed to "Ops", the row now shows
                        // "Ops".
                        contactpb.SetRange(new Dictionary<string, string> { { contactValue, avalibleDic[contactValue] } });

                        // Re-applies the existing value against the new one-entry range.
                        contactpb.SetRamValue(contactpb.Value, false);
                    }
                }
            }
        }

        //获取rowid最大值+1
        private uint GetRowId(TableParam tb, int ParamId)
        {
            // Next row id from the largest parsed UiValue of the given cell. Ids {1,2,3} give 4,
            // an empty table gives 1, and a single row holding 0 gives 0. uint.Parse throws if any
            // UiValue is not a non-negative integer.
            uint id = 0;

            IEnumerable<uint> idEnumerable = from x in (from x in tb.RowParams select x.GetParamByParamId(ParamId)) select uint.Parse(x.UiValue);
            if (idEnumerable.ToList().Count > 0)
            {
                id = idEnumerable.Max<uint>();
                if (idEnumerable.ToList().Count == 1 && id == 0)
                {
                    return 0;
                }
            }
            return id + 1;
        }

        //清除表POC数据
        private void ClearPOCDataInFolder(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template)
        {
            // Removes every type-"5" row from all pages of the block that holds the number-type
            // parameter.
            foreach (TableParam table in BlockDataFactory.Instance.FindBlockData(
          (from e in relation.InitiativeParamCollection
           where e.Index == (int)FvtLink.NumberTypeForFavouriteFolder
           select e).FirstOrDefault().BlockId, template, false).Table2D.TableParams)
            {
                // Same remove-or-advance index pattern as DeleteFavouriteFolder.
                for (int i = 0; i < table.RowParams.Count;)
                {
                    RowItemParam rowitem = table.RowParams[i];

                    ParamBase channeltypepb = rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                                         where e.Index == (int)FvtLink.NumberTypeForFavouriteFolder
                                                                         select e).FirstOrDefault().ParamId);
                    if (channeltypepb.Value == typeOfPoc)
                    {
                        table.RowParams.Remove(rowitem);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the argument: null means first load, followed by value changes, row
        /// changes, deletions and added pages. ValueChangedArgs and RowChangedArgs are tested
        /// before any Source check, so the deletion and AddTable branches only see other argument
        /// types. Effects are made in place on blocks and parameters. The passed passivity
        /// collection is returned unchanged, or null when inputs are missing.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            //安全性检查
            if (initiativeParamBases == null
                || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any()
                || relation == null
                || template == null)
            {
                return null;
            }

            //获取被动参数
            PassivityParam favouriteidpassivity = (from x in relation.PassivityParamCollection where x.Index == (int)FvtLink.FavouriteFolderID select x).FirstOrDefault();

            ParamBase favouriteidpb = passivityParamBases.FirstOrDefault(pb => pb.Id == favouriteidpassivity.ParamId);

            //获取收藏夹类型主动参数
            InitiativeParam numbertype = (from e in relation.InitiativeParamCollection where e.Index == (int)FvtLink.NumberTypeForFavouriteFolder select e).FirstOrDefault();

            //获取收藏夹类型主动参数
            ParamBase numbertypepb = initiativeParamBases.FirstOrDefault(pb => pb.Id == numbertype.ParamId);

            InitiativeParam favouriteswitch = (from e in relation.InitiativeParamCollection
                                               where e.Index == (int)FvtLink.FavouriteSwitch
                                               select e).FirstOrDefault();
            ParamBase favouriteswitchpb = initiativeParamBases.FirstOrDefault(
                pb => pb.Id == favouriteswitch.ParamId);

            // The POC SOS handle parameter acts as the flag that excludes POC contacts when it is
            // "1".
            ParamBase reserveFalg = initiativeParamBases.FirstOrDefault(u => u.Id == (from e in relation.InitiativeParamCollection
                                                                                      where (int)FvtLink.POCSOSHandle == e.Index
                                                                                      select e).FirstOrDefault().ParamId);

            // A missing contact, type or switch parameter ends the rule with null before any state
            // changes.
            if (favouriteidpb == null || numbertypepb == null || favouriteswitchpb == null)
            {
                return null;
            }

            // On first load the stored flag is applied before Init, so POC contacts are left out
            // from the start. A flag other than "1" leaves isContainPOC as it already was.
            if (args == null)
            {
                if (reserveFalg.Value == "1")
                {
                    isContainPOC = false;
                }
                //第一次加载表数据
                Init(initiativeParamBases, passivityParamBases, relation, template);
            }
            else if (args is ValueChangedArgs)
            {
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                // Toggling the switch re-runs Init, which locks or unlocks the folder and rebuilds
                // the type and contact ranges.
                if (valueChangedArgs.CurrentParamBase.Id.Equals(favouriteswitch.ParamId))
                {
                    Init(initiativeParamBases, passivityParamBases, relation, template);
                }
                else if (valueChangedArgs.CurrentParamBase.Id.Equals((from e in relation.InitiativeParamCollection
                                                                      where (int)FvtLink.FavouriteFolderType == e.Index
                                                                      select e).FirstOrDefault().ParamId))
                {

                }
                else
                {
                    //当预留标志位配置为0检测第三方业务的情况.
                    if (valueChangedArgs.CurrentParamBase.Id == reserveFalg.Id)
                    {
                        // Setting the flag to "1" asks the user to confirm. Only a confirmed
                        // answer drops POC and deletes the POC rows; on cancel, isContainPOC and
                        // the folder stay as they were.
                        if (valueChangedArgs.CurrentParamBase.Value == "1")
                        {
                            //判断POC参数是否启用
                            string text = LanguagePackage.CurrentLanguageType == "zh-CN" ? favouriteFolderCH : favouriteFolderEN;
                            MessageEventArgs mea = new MessageEventArgs(string.Format(LanguagePackage.FindKey("ThirdPartyPTTKey"), text), MessageTypeEnum.YesNo);
                            OnMessageHandler(mea);

                            // IsCancel is read after OnMessageHandler returns, so the answer has
                            // to be set on mea during that call.
                            if (mea.IsCancel == false)
                            {
                                isContainPOC = false;
                                //清除数据
                                ClearPOCDataInFolder(initiativeParamBases, relation, template);
                            }
                        }
                        else if (valueChangedArgs.CurrentParamBase.Id == reserveFalg.Id
                            && valueChangedArgs.CurrentParamBase.Value == "0")
                        {
                            // Setting the flag back to "0" re-allows POC contacts at once, with no
                            // message. Rows removed earlier are not restored.
                            isContainPOC = true;
                        }
                    }
                }
            }
            else if (args is RowChangedArgs)
            {
                // A row change in one of the three source tables is pushed into the folder. The
                // block decides the type ("0" IAID list, "1" DMO channels, "5" POC call IDs), and
                // every folder row of that type is renamed or removed.
                RowChangedArgs rowChangedArgs = args as RowChangedArgs;
                if (rowChangedArgs.GetBlockId() == (from e in relation.InitiativeParamCollection
                                                    where (int)FvtLink.IAIDlist == e.Index
                                                    select e).FirstOrDefault().BlockId ||
                    rowChangedArgs.GetBlockId() == (from e in relation.InitiativeParamCollection
                                                    where (int)FvtLink.DMOChannelList == e.Index
                                                    select e).FirstOrDefault().BlockId ||
                    rowChangedArgs.GetBlockId() == (from e in relation.InitiativeParamCollection
                                                    where (int)FvtLink.POCCallIDTable == e.Index
                                                    select e).FirstOrDefault().BlockId)
                {

                    string curtype = "0";
                    if (rowChangedArgs.GetBlockId() == (from e in relation.InitiativeParamCollection
                                                        where (int)FvtLink.IAIDlist == e.Index
                                                        select e).FirstOrDefault().BlockId)
                    {
                        curtype = "0";
                    }
                    else if (rowChangedArgs.GetBlockId() == (from e in relation.InitiativeParamCollection
                                                             where (int)FvtLink.DMOChannelList == e.Index
                                                             select e).FirstOrDefault().BlockId)
                    {
                        curtype = "1";
                    }
                    else if (rowChangedArgs.GetBlockId() == (from e in relation.InitiativeParamCollection
                                                             where (int)FvtLink.POCCallIDTable == e.Index
                                                             select e).FirstOrDefault().BlockId)
                    {
                        curtype = "5";
                    }
                    foreach (TableParam table in BlockDataFactory.Instance.FindBlockData(
                         (from e in relation.PassivityParamCollection
                          where e.Index == (int)FvtLink.FavouriteFolderID
                          select e).FirstOrDefault().BlockId, template, false).Table2D.TableParams)
                    {
                        // The index moves only when the row stays. The continue after Remove skips
                        // i++ because the next row now sits at i.
                        for (int i = 0; i < table.RowParams.Count;)
                        {
                            RowItemParam rowitem = table.RowParams[i];
                            ParamBase pb = rowitem.GetParamByParamId((from e in relation.PassivityParamCollection
                                                                      where e.Index == (int)FvtLink.FavouriteFolderID
                                                                      select e).FirstOrDefault().ParamId);
                            if (rowitem.GetParamByParamId((from e in relation.InitiativeParamCollection
                                                           where e.Index == (int)FvtLink.NumberTypeForFavouriteFolder
                                                           select e).FirstOrDefault().ParamId).Value == curtype)
                            {
                                // The contact dictionary is rebuilt for each matching row.
                                // Example: DMO channel "12" renamed to "B" gives type-"1" rows
                                // with contact "12" the range {"12": "B"}. Deleting channel 12
                                // removes those rows.
                                Dictionary<string, string> curdic = GetCurContact(curtype, relation, template);
                                if (curdic.ContainsKey(pb.Value))
                                {
                                    pb.SetRange(new Dictionary<string, string> { { pb.Value, curdic[pb.Value] } });
                                }
                                else
                                {
                                    table.RowParams.Remove(rowitem);
                                    continue;
                                }
                            }
                            i++;
                        }
                    }
                }
            }
            else if (args.Source == UpdateSource.DeleteRow || args.Source == UpdateSource.BatchDelete || args.Source == UpdateSource.Delete || args.Source == UpdateSource.Batch)
            {
                // CurrentTable, DeletedRow and DeletedRows are read through dynamic from whichever
                // argument type arrived. Reading a member that type lacks fails at run time.
                dynamic dynamicArgs = args;
                TableParam tableCurrent = dynamicArgs.CurrentTable;
                // Deletions inside the folder table itself are ignored; only deletions in other
                // tables are mapped back to the folder.
                if (tableCurrent.BlockID != (from e in relation.InitiativeParamCollection
                                             where (int)FvtLink.NumberTypeForFavouriteFolder == e.Index
                                             select e).FirstOrDefault().BlockId)
                {
                    // Only Delete and Batch sources act. DeleteRow and BatchDelete pass the outer
                    // check but change nothing here.
                    if (args.Source == UpdateSource.Delete || args.Source == UpdateSource.Batch)
                    {
                        List<RowItemParam> deletedRowItemParams = null;
                        // A single deleted row is wrapped in a list, so both argument kinds share
                        // one loop.
                        if (args is DeleteRowArgs)
                        {
                            List<RowItemParam> deletedRows = new List<RowItemParam>();
                            deletedRows.Add(dynamicArgs.DeletedRow);
                            deletedRowItemParams = deletedRows;
                        }
                        if (args is BatchDeleteRowArgs)
                        {
                            deletedRowItemParams = dynamicArgs.DeletedRows;
                        }
                        foreach (RowItemParam rowitem in deletedRowItemParams)
                        {
                            // The deleted number is read from the first initiative parameter
                            // registered on the table's block. The relation's parameter order
                            // therefore decides which column is matched.
                            InitiativeParam ip = (from ip2 in relation.InitiativeParamCollection
                                                  where ip2.BlockId == tableCurrent.BlockID
                                                  select ip2).FirstOrDefault();
                            ParamBase pb = rowitem.GetParamByParamId(ip.ParamId);
                            // The type follows the block, as in the row-change branch; a block
                            // that is none of the three keeps "0".
                            string key = "0";
                            if (ip.BlockId == (from e in relation.InitiativeParamCollection
                                               where (int)FvtLink.IAIDlist == e.Index
                                               select e).FirstOrDefault().BlockId)
                            {
                                key = "0";
                            }
                            else if (ip.BlockId == (from e in relation.InitiativeParamCollection
                                                    where (int)FvtLink.DMOChannelList == e.Index
                                                    select e).FirstOrDefault().BlockId)
                            {
                                key = "1";
                            }
                            else if (ip.BlockId == (from e in relation.InitiativeParamCollection
                                                    where (int)FvtLink.POCCallIDTable == e.Index
                                                    select e).FirstOrDefault().BlockId)
                            {
                                key = "5";
                            }

                            // Removes every folder row that points at this number under this type.
                            DeleteFavouriteFolder(relation, template, pb, key);
                        }
                    }
                }
            }
            else if (args.Source == UpdateSource.AddTable)
            {
                (args as AddTableArgs).AddTable.CanCustomBatchAdd = false;
            }
            return passivityParamBases;
        }

        /// <summary>
        /// Answers a query for rows of the folder table. With a current row, it locks that row's
        /// contact and type cells and returns just that row. Without one, it returns newly built
        /// rows for every contact the folder lacks. It returns null when the switch is "0" or the
        /// query is for another table. Built rows are returned, not added to args.CurrentTable.
        /// </summary>
        protected override ICollection<RowItemParam> AppliedPassivityQueryBlockRule(ICollection<ParamBase> initiativeParamBases, //主动参数集合
                                                                                    ICollection<BlockData> passivityBlockDatas, //被动数据块集合
                                                                                    ComplexLink relation,//关联关系
                                                                                    QueryTableDataArgs args = null, //入参，引起关联的入参
                                                                                    TemplateBase template = null) //模版
        {
            //安全性检查
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityBlockDatas == null
                || !passivityBlockDatas.Any() || relation == null || template == null)
            {
                return null;
            }

            PassivityBlock favouriteFolderListPassivityBlock = (from x in relation.PassivityBlockCollection
                                                                where (int)FvtLink.FavouriteFolderID == x.Index
                                                                select x).FirstOrDefault();

            // Queries for any table other than the folder get null.
            if (favouriteFolderListPassivityBlock.BlockId != args.CurrentTable.BlockID)
            {
                return null;
            }

            InitiativeParam numbertype = (from e in relation.InitiativeParamCollection where e.Index == (int)FvtLink.NumberTypeForFavouriteFolder select e).FirstOrDefault();

            InitiativeParam iaidlistkeyPara = (from e in relation.InitiativeParamCollection where (int)FvtLink.IAIDlistKey == e.Index select e).FirstOrDefault();

            if (args.CurrentRow != null)
            {
                // An existing row's contact and type cells are made read-only.
                args.CurrentRow.GetParamByParamId(favouriteFolderListPassivityBlock.ParamId).Enable = false;

                ParamBase numbertypepb = args.CurrentRow.GetParamByParamId(numbertype.ParamId);
                numbertypepb.Enable = false;

                // For types "4" and "5" the IAID list key cell is locked as well.
                if (numbertypepb.Value == "4" || numbertypepb.Value == "5")
                {
                    args.CurrentRow.GetParamByParamId(iaidlistkeyPara.ParamId).Enable = false;
                }
                List<RowItemParam> list = new List<RowItemParam>();
                list.Add(args.CurrentRow);
                return list;
            }

            InitiativeParam favouriteswitch = (from e in relation.InitiativeParamCollection
                                               where e.Index == (int)FvtLink.FavouriteSwitch
                                               select e).FirstOrDefault();
            ParamBase favouriteswitchpb = initiativeParamBases.FirstOrDefault(
                pb => pb.Id == favouriteswitch.ParamId);

            BlockData favouriteFolderListBlock = BlockDataFactory.Instance.FindBlockData(favouriteFolderListPassivityBlock.BlockId, template, false);
            BlockData favouriteswitchBlock = BlockDataFactory.Instance.FindBlockData(favouriteswitch.BlockId, template, false);

            // Same lock logic as Init: switch "0" locks the folder and contact parameters, and the
            // method ends with null.
            if (favouriteswitchpb.Value == "0")
            {
                SetFavouriteFolderStatus(favouriteFolderListBlock, false);
                SetCurrentFolderPTTContactStatus(favouriteswitchBlock, relation, false);
            }
            else
            {
                SetFavouriteFolderStatus(favouriteFolderListBlock, true);
                SetCurrentFolderPTTContactStatus(favouriteswitchBlock, relation, true);

                //获取收藏夹类型下不为空的通讯录
                List<RowItemParam> rowq = new List<RowItemParam>();
                // Types whose source table is empty are absent here, so no rows are built for
                // them.
                Dictionary<string, string> typeDic = SetNumberTypeRange(relation, template);
                if (typeDic.Count > 0)
                {
                    foreach (KeyValuePair<string, string> item in typeDic)
                    {
                        Dictionary<string, string> dic = GetCurContact(item.Key.ToString(), relation, template);
                        // A contact already in the table under the same type is skipped. The built
                        // rows need no such check among themselves, since keys in one dictionary
                        // are distinct and each dictionary has its own type.
                        foreach (KeyValuePair<string, string> keyvalue in dic)
                        {
                            //如果表中没有，则需要新建行条目
                            if (!args.CurrentTable.RowParams.Any(r => r.GetParamByParamId(numbertype.ParamId).Value == item.Key.ToString() &&
                                                                     r.GetParamByParamId(favouriteFolderListPassivityBlock.ParamId).Value == keyvalue.Key.ToString()))
                            {
                                // New rows are built from the table's data template, so they carry
                                // the same cells as existing rows.
                                RowItemParam newrow = new RowItemParam(args.CurrentTable.DataTemplate);

                                //设置行id，不允许编辑

                                InitiativeParam channelid = (from e in relation.InitiativeParamCollection
                                                             where e.Index == (int)FvtLink.ChannelListID
                                                             select e).FirstOrDefault();
                                ParamBase channelIdByPb = newrow.GetParamByParamId(channelid.ParamId);
                                channelIdByPb.Visiable = false;
                                // Rows queued in rowq are not yet in the table, so their count is
                                // added to the next id. With ids {1,2,3} present, the first new
                                // row gets 4 and the second 5.
                                channelIdByPb.Value = (GetRowId(args.CurrentTable, channelid.ParamId) + rowq.Count).ToString();

                                //设置值,不允许编辑

                                ParamBase contactpb = newrow.GetParamByParamId(favouriteFolderListPassivityBlock.ParamId);
                                // The contact is fixed to its single entry, while the type cell
                                // below gets the full list of offered types.
                                contactpb.SetRange(new Dictionary<string, string> { { keyvalue.Key, keyvalue.Value } });
                                contactpb.SetRamValue(keyvalue.Key.ToString(), false);
                                //设置类型，允许编辑

                                ParamBase channeltypepb = newrow.GetParamByParamId(numbertype.ParamId);
                                channeltypepb.SetRange(typeDic);
                                channeltypepb.SetRamValue(item.Key.ToString(), false);

                                rowq.Add(newrow);
                            }
                        }
                    }
                }
                // Returns only the newly built rows, which may be an empty list.
                return rowq;
            }
            return null;
        }
    }
}
