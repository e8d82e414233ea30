/*
 * Rebuilds the choice list and the selected value of one passive parameter from folder rows in one
 * block and, optionally, custom group rows in a second block. AppliedPassivityParamRule decides
 * which incoming event triggers a rebuild, and each rebuild goes through
 * InitAndUpdateTMODGNASpecifiedFloderParam, which fills a key-to-name dictionary and sets it as
 * the passive parameter's range. Rows are read through attached parameters whose ids come from the
 * relation's initiative entries at fixed indices. CheckParentVisibility follows parent links
 * through those rows so that folders with a hidden ancestor are dropped. The string "-1" serves as
 * both the None key and the no-parent marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class TMODGNAToFolderDGNASpecifiedFolderRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// Sentinel used as the None choice key and as the default key for rows without an id
        /// parameter; it is always compared in its string form "-1".
        /// </summary>
        private readonly int _noneValue = -1;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        public override int GetLinkType()
        {
            return 4253;
        }

        /// <summary>
        /// Returns null when input is missing or when a selection change is refused. Otherwise it
        /// returns the same passive collection, after a rebuild if one ran; the runtime type of
        /// args decides whether a rebuild runs.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (args == null)
            {
                InitAndUpdateTMODGNASpecifiedFloderParam(initiativeParamBases, passivityParamBases, relation, template);
            }
            else if (args is ValueChangedArgs)
            {
                ValueChangedArgs ss = args as ValueChangedArgs;
                // Only changes to the initiative parameters at indices 0, 1, 2, 110, 116, 120 or
                // 151 matter. Each lookup expects the relation to contain that index, because
                // ParamId is read straight from the FirstOrDefault result.
                if (ss.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId) ||
                    ss.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId) ||
                    ss.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId) ||
                    ss.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).ParamId) ||
                    ss.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 116 == x.Index).ParamId) ||
                    ss.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 120 == x.Index).ParamId) ||
                    ss.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 151 == x.Index).ParamId))
                {
                    // Changes at indices 2, 110 and 151 can hide the folder or group that is
                    // currently selected, so the selection is checked before the rebuild.
                    if (ss.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId) ||
                        ss.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).ParamId) ||
                        ss.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 151 == x.Index).ParamId))
                    {
                        // Folder rows live in the block of initiative index 1, custom group rows
                        // in the block of index 110, and the selection is the passive parameter at
                        // passive index 0.
                        BlockData tmodna = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template);
                        BlockData cpsfolder = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
                        ParamBase staticFolder = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

                        string temp = staticFolder.Value;
                        // Nothing is selected, so there is nothing to check; the method returns
                        // null without rebuilding.
                        if (temp == _noneValue.ToString())
                        {
                            return null;
                        }

                        // Rows are matched by name against the displayed value, not the stored
                        // key, so when two rows share a name the first one wins.
                        TableParam cur = GetCurTable(tmodna, staticFolder.UiValue);

                        if (cur != null)
                        {
                            ParamBase FatherID = (cur.AttachedData.Find(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 151).ParamId));
                            // The change is refused when the selected folder row's own index-67
                            // value is "0" or when any ancestor is hidden. A FatherID of "-1"
                            // counts as visible.
                            if (cur.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 67).ParamId).Value == "0" || ((FatherID != null) && !CheckParentVisibility(relation, tmodna, FatherID)))
                            {
                                string message = string.Format(LanguagePackage.FindKey("IsDynamicFolder"));
                                // Shows the localized "IsDynamicFolder" notice and writes
                                // ChangedValue into the changed parameter. It then returns null,
                                // so no rebuild runs for this event.
                                OnMessageHandler(new MessageEventArgs(message, MessageTypeEnum.INFORMATION));
                                (args as ValueChangedArgs).CurrentParamBase.Value = (args as ValueChangedArgs).ChangedValue;
                                return null;
                            }
                        }
                        else
                        {
                            // The selection matched no folder name, so it is looked up among the
                            // custom group rows instead.
                            cur = GetCurTable(cpsfolder, staticFolder.UiValue);
                            // A group row is refused when its attached value for the index-110
                            // parameter is "0". A name found in neither block falls through to the
                            // rebuild.
                            if (cur != null && cur.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 110).ParamId).Value == "0")
                            {
                                string message = string.Format(LanguagePackage.FindKey("IsDynamicFolder"));
                                OnMessageHandler(new MessageEventArgs(message, MessageTypeEnum.INFORMATION));
                                (args as ValueChangedArgs).CurrentParamBase.Value = (args as ValueChangedArgs).ChangedValue;
                                return null;
                            }
                        }
                    }
                    // Reached directly for indices 0, 1, 116 and 120, and for 2, 110 and 151 when
                    // the current selection stays visible.
                    InitAndUpdateTMODGNASpecifiedFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if ((args is RowChangedArgs))
            {
                var curArgs = args as RowChangedArgs;
                // Row changes matter only inside the folder block or the custom group block.
                if (curArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId) ||
                    curArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).BlockId))
                {
                    InitAndUpdateTMODGNASpecifiedFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if ((args is AddTableArgs) || (args is DeleteTableArgs) || (args is BatchDeleteTableArgs))
            {
                // The dynamic variable lets the three argument types share one member access. The
                // access is resolved at run time, so each of these types must expose
                // CurrentTable2dParam.BlockID.
                dynamic argsr = args;
                if (argsr.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId) ||
                    argsr.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    InitAndUpdateTMODGNASpecifiedFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            // Returned even when no rebuild ran, for example for an unrelated args type.
            return passivityParamBases;
        }
        
        private TableParam GetCurTable(BlockData folder, string foldername)
        {
            // Returns null when no row has that name; the folder argument must not be null.
            return folder.Table2D.TableParams.FirstOrDefault(tb => tb.Name== foldername);
        }

        /// <summary>
        /// Returns false when any ancestor of the row referenced by FatherID has its index-67 value
        /// set to "0". Example: FatherID "5" leads to the row whose index-152 value is "5". If that
        /// row's visibility is "1", the method recurses with the row's index-151 parameter; a value
        /// of "-1" ends the walk with true. An id that matches no row also ends with true.
        /// </summary>
        private bool CheckParentVisibility(ComplexLink relation, BlockData folderBlock, ParamBase FatherID)
        {
            if (FatherID.Value == "-1")
            {
                return true;
            }
            InitiativeParam visibility = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 67);
            InitiativeParam parentfolderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 151);
            InitiativeParam folderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 152);
            foreach (TableParam item in folderBlock.Table2D.TableParams)
            {
                // Only the first row with a matching folder id is followed; later rows with the
                // same id are ignored.
                if (item.AttachedData.FirstOrDefault(x => x.Id == folderid.ParamId).Value == FatherID.Value)
                {
                    if (item.AttachedData.FirstOrDefault(x => x.Id == visibility.ParamId).Value == "0")
                    {
                        return false;
                    }
                    else
                    {
                        // Recursion ends only when a parent id is "-1", matches no row, or reaches
                        // a hidden row.
                        return CheckParentVisibility(relation, folderBlock, item.AttachedData.FirstOrDefault(x => x.Id == parentfolderid.ParamId));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Folder rows are added first, so when keys clash the folder name wins over the custom
        /// group name. Example: folder keys "3" and "5" plus group keys "5" and "8" give
        /// {"3","5","8"}, with "5" labelled by the folder.
        /// </summary>
        private void InitAndUpdateTMODGNASpecifiedFloderParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            BlockData dranonoFolderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template);
            Table2dParam dranonoFolderBlockTable = dranonoFolderBlock.Table2D;
            // Id of the per-row attached parameter whose value becomes the dictionary key.
            int _StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            ParamBase initiativeParm = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase spfParm = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            Dictionary<string, string> d = new Dictionary<string, string>();
            // An initiative value of "0" or "1" reduces the list to the single None entry, selects
            // it, and skips all rows.
            if (initiativeParm.Value == "0" || initiativeParm.Value == "1")
            {
                d.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
                spfParm.SetRange(d, true);
                spfParm.SetRamValue(_noneValue.ToString());
                return;
            }
            for (int index = 0; index < dranonoFolderBlockTable.TableParams.Count; index++)
            {
                // A row is offered only when its index-2 attached value is not "0". The row must
                // carry that parameter, because Value is read without a null check.
                if (!dranonoFolderBlockTable.TableParams[index].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).ParamId).Value.Equals("0"))
                {
                    ParamBase FatherID = (dranonoFolderBlock.Table2D.TableParams[index].AttachedData.Find(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 151).ParamId));
                    // Rows with a hidden ancestor are dropped even when the row itself is visible.
                    if (FatherID != null && !CheckParentVisibility(relation, dranonoFolderBlock, FatherID)) continue;
                    ParamBase st = dranonoFolderBlockTable.TableParams[index].AttachedData.FirstOrDefault(x => x.Id == _StaticFolderID);
                    // A row without the key parameter gets "-1", the same key as None, so only the
                    // first such row is kept.
                    string Key = (st != null ? st.Value : _noneValue.ToString());
                    if (!d.ContainsKey(Key))
                    {
                        d.Add(Key, dranonoFolderBlockTable.TableParams[index].Name);
                    }
                }
            }

            int number;
            // The previous selection is kept as an integer; a non-numeric value falls back to -1.
            if (!int.TryParse(spfParm.Value, out number))
            {
                number = _noneValue;
            }
            InitiativeParam fs = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            if (initiativeParamBases.FirstOrDefault(pb => pb.Id == fs.ParamId).Value == "1") //#instance where the custom group function is available
            {
                BlockData group = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
                for (int index = 0; index < group.Table2D.TableParams.Count; index++)
                {
                    string CustomGroupName = group.Table2D.TableParams[index].Name;
                    // Group rows without a name are skipped.
                    if (!string.IsNullOrEmpty(CustomGroupName))
                    {
                        ParamBase vb = group.Table2D.TableParams[index].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 110).ParamId);
                        // Groups whose index-110 attached value is "0", or which lack that
                        // parameter, are left out.
                        if (vb != null && !vb.Value.Equals("0"))
                        {
                            ParamBase cgidpb = group.Table2D.TableParams[index].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                            // The key comes from the index-111 parameter, or "-1" when that
                            // parameter is missing.
                            string Key = (cgidpb != null ? cgidpb.Value : _noneValue.ToString());
                            if (!d.ContainsKey(Key))
                            {
                                d.Add(Key, CustomGroupName);
                            }
                        }
                    }
                }
            }

            // When the previous selection is no longer a key, the selection becomes 1. Example: an
            // old value "7" with keys {"3","5"} gives "1", and "1" is not checked against d.
            if (!d.ContainsKey(number.ToString()))
            {
                number = 1;
            }
            // The range is replaced before the value is written, the same order as in the None
            // branch above.
            spfParm.SetRange(d, true);
            spfParm.SetRamValue(number.ToString());
        }
    }
}
