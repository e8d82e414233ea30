/*
 * Keeps a passive folder-choice parameter in step with a product's static and dynamic folder
 * tables. AppliedPassivityParamRule looks at the kind of event args: first opening (null args),
 * value changes of chosen initiative parameters, row changes, and row adds or deletes in either
 * folder block. Most paths end in InitAndUpdateTMODGNASpecifiedFloderParam. That method rebuilds
 * the key-to-name range and re-picks the selection. Before rebuilding on some value changes, the
 * currently chosen folder is checked for visibility, up through its parent chain via
 * CheckParentVisibility, and a hidden folder aborts with an error message. The only shared state
 * is the readonly -1 "none" value.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Utility;
using CommonBase.BaseDefine;

#endregion

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class TMODGNAToFolderDGNASpecifiedFolderRelationRule : ComlpexRuleBase
    {
        #region Override Methods

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TMODGNA;
        }

        public override int GetLinkType()
        {
            return 4253;
        }

        /// <summary>
        /// Returns null when the input is unusable or a value change is rejected; otherwise returns
        /// passivityParamBases, whose folder parameter is rebuilt in place.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs return null before any index lookup is attempted.
            if (null == initiativeParamBases || null == passivityParamBases || null == relation || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            //第一次进入弹出窗口
            if (null == args)
            {
                //初始化和更新被动参数
                InitAndUpdateTMODGNASpecifiedFloderParam(initiativeParamBases, passivityParamBases, relation, template);
            }
            // Null args never match these type tests, so after the first-open build above
            // execution goes straight to the final return.
            if (args is ValueChangedArgs)//主动参数颜色变化
            {
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;

                // Only changes to the initiative parameters at indexes 0, 1, 2, 110, 116, 120 or
                // 151 trigger work; any other change returns the list untouched.
                if (valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId) || valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId) || valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId) || valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).ParamId) || valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 116).ParamId) || valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 120).ParamId) || valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 151).ParamId))
                {
                    // Changes at indexes 2, 110 and 151 skip validation and rebuild at once;
                    // changes at 0, 1, 116 and 120 first validate the currently chosen folder.
                    if (!(valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId) || valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).ParamId) || valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 151).ParamId)))
                    {
                        TableParam curTable = null;
                        // folder is the static block owning index 1 and dynfolder the block owning
                        // index 110, both resolved through the same template.
                        BlockData folder = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template);
                        BlockData dynfolder = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
                        // The passive parameter at index 0 is the folder choice; its UiValue is
                        // matched against row names, while its Value is compared with the none
                        // key.
                        ParamBase foldername = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                        // With nothing chosen (-1) there is no folder to validate, so the list is
                        // rebuilt at once.
                        if (foldername.Value == _noneValue.ToString())
                        {
                            InitAndUpdateTMODGNASpecifiedFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                            return passivityParamBases;
                        }
                        curTable = GetCurTable(folder, foldername.UiValue);
                        if (null != curTable)
                        {
                            // Index 151 is read as the row's parent id, the same column
                            // CheckParentVisibility follows upward.
                            ParamBase linkType = curTable.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 151).ParamId);
                            ParamBase dynvisibility = curTable.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 67).ParamId);
                            // Rejected if the row's own index-67 flag is "0" or any ancestor's is.
                            // Example: row's parent id is 5 and the row with id 5 has flag "0", so
                            // the change fails.
                            if (dynvisibility.Value == "0" || ((null != linkType) && !CheckParentVisibility(relation, folder, linkType)))
                            {
                                string msgInfor = string.Format(LanguagePackage.FindKey("IsDynamicFolder"));
                                OnMessageHandler(new MessageEventArgs(msgInfor, MessageTypeEnum.ErrorMessage));
                                // The early null return leaves the passive list unrebuilt after
                                // the message is raised.
                                valueChangedArgs.CurrentParamBase.Value = valueChangedArgs.ChangedValue;
                                return null;
                            }
                        }
                        else
                        {

                            // Reached when no static folder row matches the chosen name, so the
                            // name is looked up among the dynamic folders of block 110. A name
                            // found in neither block has nothing to validate.
                            curTable = GetCurTable(dynfolder, foldername.UiValue);
                            // Dynamic rows carry their visibility in the index-110 column, not
                            // index 67 as static rows do.
                            ParamBase dynvisibility = null == curTable ? null : curTable.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 110).ParamId);
                            if (null != dynvisibility && dynvisibility.Value == "0")
                            {
                                string msgInfor = string.Format(LanguagePackage.FindKey("IsDynamicFolder"));
                                OnMessageHandler(new MessageEventArgs(msgInfor, MessageTypeEnum.ErrorMessage));
                                valueChangedArgs.CurrentParamBase.Value = valueChangedArgs.ChangedValue;
                                return null;
                            }
                        }
                    }
                    //初始化和更新被动参数
                    InitAndUpdateTMODGNASpecifiedFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if (args is RowChangedArgs)
            {//TableName,显示动态备选框
                // Row changes in either folder block rebuild the list; rows of other blocks are
                // ignored.
                RowChangedArgs rowChangedArgs = args as RowChangedArgs;
                if (rowChangedArgs.CurrentTable.BlockID == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId || rowChangedArgs.CurrentTable.BlockID == relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId)
                {
                    //初始化和更新被动参数
                    InitAndUpdateTMODGNASpecifiedFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if (args is AddTableArgs || args is DeleteTableArgs || args is BatchDeleteTableArgs)
            {
                // dynamic lets the three args types be read through one CurrentTable2dParam
                // access, bound at run time rather than through a shared declared type.
                dynamic m = args;
                //当添加或删除一行时，如果所在块为制作静态/动态文件夹块,则刷新
                if (m.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId) || m.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(y => 110 == y.Index).BlockId))
                {
                    InitAndUpdateTMODGNASpecifiedFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                }

            }
            // Also reached after the first-open build when args is null.
            return passivityParamBases;
        }
        #endregion

        #region Private Methods

        //找到关系表关联块A对应的关联表
        private TableParam GetCurTable(BlockData folder, string foldername)
        {
            // First row whose Name equals foldername, or null; with duplicate names the earliest
            // row wins.
            TableParam curTable = folder.Table2D.TableParams.FirstOrDefault(tb => tb.Name == foldername);

            return curTable;
        }

        /// <summary>
        /// Walks up the parent chain: finds the row whose index-152 id equals FatherID, fails if
        /// its index-67 flag is "0", else recurses on that row's index-151 parent. Example: chain 7
        /// → 3 → -1 with both flags "1" returns true.
        /// </summary>
        private bool CheckParentVisibility(ComplexLink relation, BlockData folderBlock, ParamBase FatherID)
        {
            // "-1" marks the top of the chain and ends the walk as visible.
            if (FatherID.Value == "-1")
            {
                return true;
            }
            InitiativeParam visibility = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 67);
            InitiativeParam parentfolderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 151);
            InitiativeParam folderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 152);

            foreach (TableParam folderTable in folderBlock.Table2D.TableParams)
            {
                ParamBase CurFolderId = folderTable.AttachedData.FirstOrDefault(x => x.Id == folderid.ParamId);
                // Only the first row with a matching id decides; later rows with the same id are
                // never examined.
                if (CurFolderId.Value == FatherID.Value)
                {
                    ParamBase CurFolderVisibility = folderTable.AttachedData.FirstOrDefault(x => x.Id == visibility.ParamId);
                    if (CurFolderVisibility.Value == "0")
                    {
                        return false;
                    }
                    bool pareantfoldervisible = CheckParentVisibility(relation, folderBlock, folderTable.AttachedData.FirstOrDefault(x => x.Id == parentfolderid.ParamId));
                    return pareantfoldervisible;
                }
            }
            // An id matching no row is treated as visible.
            return true;

        }
        /// <summary>
        /// 初始化和更新被动参数
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void InitAndUpdateTMODGNASpecifiedFloderParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            // Rebuilds the passive folder range from the static block and, when the index-120
            // switch is on, the dynamic block, then re-selects a key present in the new range.
            BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template);
            // geo2dParam is folderBlock.Table2D, so the two reads of row i below address the same
            // row.
            Table2dParam geo2dParam = folderBlock.Table2D;          
            // Parameter id of the index-3 column, whose value becomes each static row's dictionary
            // key.
            int _StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            ParamBase foldertype = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);            
            ParamBase folderlist = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            Dictionary<string, string> floderList = new Dictionary<string, string>();

            ///文件夹类型等于copy to static和move to static
            if (foldertype.Value == "0" || foldertype.Value == "1")
            {
                // Folder types "0" and "1" offer only the none entry and force the selection to
                // -1; no folder rows are read.
                floderList.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
                folderlist.SetRange(floderList, true);
                folderlist.SetRamValue(_noneValue.ToString());
                return;
            }

            //默认加载全部的文件夹
            for (int i = 0; i < geo2dParam.TableParams.Count; i++)
            {
                // A row is listed when its index-2 value isn't "0" and its parent chain is
                // visible; rows lacking the index-151 column pass the parent test.
                List<ParamBase> istempAttDa = geo2dParam.TableParams[i].AttachedData;
                ParamBase istempType = istempAttDa.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).ParamId);
                List<ParamBase> istempAttbd = folderBlock.Table2D.TableParams[i].AttachedData;
                ParamBase istempparentid = istempAttbd.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 151).ParamId);
                if (!istempType.Value.Equals("0") && (null == istempparentid || CheckParentVisibility(relation, folderBlock, istempparentid)))
                {
                    List<ParamBase> istemp = geo2dParam.TableParams[i].AttachedData;
                    ParamBase tempType = istemp.FirstOrDefault(x => x.Id == _StaticFolderID);
                    // A row without the index-3 column is keyed "-1". The first row to claim a key
                    // keeps it, so rows A and B both keyed "4" give only "4"→A.
                    string tmpkey = tempType == null ? _noneValue.ToString() : tempType.Value;
                    if (!floderList.ContainsKey(tmpkey))
                    {
                        floderList.Add(tmpkey, geo2dParam.TableParams[i].Name);
                    }
                }
            }
            int folderoutindex = _noneValue;
            //优化自动选择当前文件夹名字对应的ID,避免先前的ID已经被删除
            if (!int.TryParse(folderlist.Value, out folderoutindex))
            {
                folderoutindex = _noneValue;
            }
            InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            ParamBase favouriteFolderSwitch = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            // Dynamic folders are merged in only when the index-120 parameter's value is exactly
            // "1".
            if (favouriteFolderSwitch.Value == "1")
            {
                //去除收藏夹（动态/静态）下已经被删除的部分
                BlockData dynfolderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
                for (int i = 0; i < dynfolderBlock.Table2D.TableParams.Count; i++)
                {
                    string Name = dynfolderBlock.Table2D.TableParams[i].Name;                    
                    // Unnamed dynamic rows are skipped.
                    if (!string.IsNullOrEmpty(Name))
                    {                                          
                        List<ParamBase> istempAttbd = dynfolderBlock.Table2D.TableParams[i].AttachedData;
                        ParamBase istempdynFolder = istempAttbd.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 110).ParamId);
                        // A dynamic row counts when its index-110 value exists and isn't "0"; its
                        // key comes from the index-111 column.
                        if (null != istempdynFolder && !istempdynFolder.Value.Equals("0"))
                        {
                            List<ParamBase> istempfatherId = dynfolderBlock.Table2D.TableParams[i].AttachedData;
                            ParamBase istempnodeId = istempfatherId.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                            string tmpkey = istempnodeId == null ? _noneValue.ToString() : istempnodeId.Value;
                            // Static rows were added first, so a dynamic row whose key collides
                            // with a static one is dropped.
                            if (!floderList.ContainsKey(tmpkey))
                            {
                                floderList.Add(tmpkey, Name);
                            }
                        }
                    }
                }                
            }
            // A previous selection missing from the new keys becomes "1". Example: the chosen
            // folder with id 9 was deleted, so selection "9" falls back to "1"; -1 survives only
            // if some row produced key "-1".
            if (!floderList.ContainsKey(folderoutindex.ToString()))
            {
                folderoutindex = 1;
            }
            // The range is replaced before the selection is written.
            folderlist.SetRange(floderList, true);
            folderlist.SetRamValue(folderoutindex.ToString());
        }
        #endregion

        #region Private Memenbers

        /// <summary>
        /// -1 stands for "no folder"; its string form is both a dictionary key and the value
        /// compared against the folder choice.
        /// </summary>
        private readonly int _noneValue = -1;

        #endregion
    }
}
