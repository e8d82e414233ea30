/*
 * Keeps the passive folder and scan selector parameters in step with the initiative tables they
 * draw from, and copies a GPS value across rows that share a passive key.
 * AppliedPassivityParamRule dispatches on the argument type. Null args rebuild both lists, a value
 * change or a table add/delete rebuilds only the list its indices or block touch, and row events
 * run SetGPSAction. SetFolderList and SetScanList follow one pattern: they build a value-to-name
 * map from named, flagged initiative entries, apply it as the range of the passive parameter and
 * of each row's matching parameter, and reset values outside it to -1. The relation's parameter
 * collections are addressed by Index throughout.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational {
    /// <summary>
    /// Registered as link type 4244 for the EngineerNT product; it keeps no state of its own, so
    /// each call works only on the parameters, relation and template passed in.
    /// </summary>
    public class DRANONOFixedLAApplicationRelationRule : ComlpexRuleBase {
        /// <summary>
        /// Sentinel stored as the text "-1" for nothing selected; it is always the first key of
        /// each map built below and maps to the localized "None" label.
        /// </summary>
        private const int DefaultValue = -1;

        public override LinkProductType GetProdcutType() {
            return LinkProductType.EngineerNT;
        }

        public override int GetLinkType() {
            return 4244;
        }

        /// <summary>
        /// Initiative Index 0 gives the block and the attached-data id of each entry's folder
        /// value, and Index 1 gives the attached-data id of the flag that decides whether the entry
        /// is listed. Passive Index 0 names the parameter and block that receive the list.
        /// </summary>
        private void SetFolderList(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template) {
            var intiativeLAId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0);
            var staticFolderID = intiativeLAId.ParamId;
            // Because the sentinel is seeded first, the ContainsKey check skips a later entry
            // whose folder value is -1 or missing, so it cannot rename None.
            var valueNameDic = new Dictionary<string, string> { { DefaultValue.ToString(), LanguagePackage.FindKey("None") } };
            var initiativeParamBlockData = BlockDataFactory.Instance.FindBlockData(intiativeLAId.BlockId, template);

            for (var i = 0; i < initiativeParamBlockData.Table2D.TableParams.Count; i++) {
                var name = initiativeParamBlockData.Table2D.TableParams[i].Name;
                // Unnamed entries are left out, so a table slot that has not been filled adds
                // nothing to the list.
                if (string.IsNullOrEmpty(name)) continue;
                var faFlag = initiativeParamBlockData.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u=>u.Index == 1).ParamId);
                // An entry is listed when its flag exists and is anything other than "0"; a
                // missing flag excludes it. Example: flag "1" with folder value "7" adds key "7"
                // mapped to the entry's name.
                if (faFlag != null && !faFlag.Value.Equals("0")) {
                    var folderParamValue = initiativeParamBlockData.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == staticFolderID);

                    var forderValue = folderParamValue == null ? DefaultValue.ToString() : folderParamValue.Value;
                    // On duplicate folder values, the first entry in table order keeps the name.
                    if (!valueNameDic.ContainsKey(forderValue)) {
                        valueNameDic.Add(forderValue, name);
                    }
                }
            }
            // Dynamic folder names from the template are appended after the static entries.
            var dynamicFolderDic = DgnaFloderHelper.Instance.GetDgnaFloderTableNameDic(template);
            foreach (var pair in dynamicFolderDic) {
                valueNameDic.Add(pair.Key, pair.Value);
            }
            var folderParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            // The standalone passive parameter gets the full range and is reset to -1 on every
            // rebuild, whatever it held before.
            folderParam.SetRange(valueNameDic, host: true);
            folderParam.SetRamValue(DefaultValue.ToString());
            var passvityParamBlockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).BlockId, template);
            // Each row of the passive table keeps its value when that value is still a key of the
            // map. Otherwise it falls back to -1, so a row that pointed at a removed or unflagged
            // folder ends up as None.
            foreach (var tableRow in passvityParamBlockData.Table.RowParams) {
                var folderParamRow = tableRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                folderParamRow.SetRange(valueNameDic, host: true);
                var forderValue = folderParamRow.Value == DefaultValue.ToString() ? DefaultValue.ToString() : folderParamRow.Value;
                if (!valueNameDic.ContainsKey(forderValue)) {
                    folderParamRow.SetRamValue(DefaultValue.ToString());
                    continue;
                }
                folderParamRow.SetRamValue(forderValue);
            }
        }

        /// <summary>
        /// Same scheme as SetFolderList, with initiative Index 3 for the block and value id, Index
        /// 4 for the flag, and passive Index 1 as the target parameter and block. No dynamic
        /// entries are added here.
        /// </summary>
        private void SetScanList(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template) {
            var intiativeLAId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3);
            var scanID = intiativeLAId.ParamId;
            var valueNameDic = new Dictionary<string, string> { { DefaultValue.ToString(), LanguagePackage.FindKey("None") } };
            var initiativeParamBlockData = BlockDataFactory.Instance.FindBlockData(intiativeLAId.BlockId, template);
            for (var i = 0; i < initiativeParamBlockData.Table2D.TableParams.Count; i++) {
                var name = initiativeParamBlockData.Table2D.TableParams[i].Name;
                if (string.IsNullOrEmpty(name)) continue;
                var faFlag = initiativeParamBlockData.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 4).ParamId);
                if (faFlag != null && !faFlag.Value.Equals("0")) {
                    var scanValue = initiativeParamBlockData.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == scanID);
                    var scanForderValue = scanValue == null ? DefaultValue.ToString() : scanValue.Value;
                    if (!valueNameDic.ContainsKey(scanForderValue)) {
                        valueNameDic.Add(scanForderValue, name);
                    }
                }
            }
            var fixedlaId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1);
            var fixedLaParam = passivityParamBases.FirstOrDefault(u => u.Id == fixedlaId.ParamId);
            fixedLaParam.SetRange(valueNameDic, host: true);
            fixedLaParam.SetRamValue(DefaultValue.ToString());
            var fixedlaParamBlockData = BlockDataFactory.Instance.FindBlockData(fixedlaId.BlockId, template);
            foreach (var tableRow in fixedlaParamBlockData.Table.RowParams) {
                var rowParam = tableRow.GetParamByParamId(fixedlaId.ParamId);
                rowParam.SetRange(valueNameDic, host: true);
                var fixedlaRowValue = rowParam.Value == DefaultValue.ToString() ? DefaultValue.ToString() : rowParam.Value;
                // Example: a row holding "5" when only "-1" and "2" are keys is set to -1, while a
                // row holding "2" is written back unchanged.
                if (!valueNameDic.ContainsKey(fixedlaRowValue)) {
                    rowParam.SetRamValue(DefaultValue.ToString());
                    continue;
                }
                rowParam.SetRamValue(fixedlaRowValue);
            }
        }

        /// <summary>
        /// Copies the given row's Index 6 value to every row in the passive Index 2 block whose
        /// Index 2 value equals the given row's, so rows sharing that key end up with one value.
        /// The initiative Index 6 parameter id is looked up inside the passive table's rows.
        /// </summary>
        private void SetGPSAction(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, RowItemParam row, TemplateBase template) {
            var passvityParamBlockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).BlockId, template);
            var rowValue = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);
            var rowGpsValue = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId);
            // Returns without changes when the block or either parameter of the source row cannot
            // be found.
            if (passvityParamBlockData == null || rowValue == null || rowGpsValue == null) return;

            foreach (var tableRow in passvityParamBlockData.Table.RowParams) {
                var rowParam = tableRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);
                var rowGps = tableRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId);
                // Only differing values are written, so rows that already agree are left
                // untouched.
                if (rowParam.Value == rowValue.Value && rowGpsValue.Value != rowGps.Value) {
                    rowGps.Value = rowGpsValue.Value;
                }
            }
        }

        /// <summary>
        /// Returns null without doing anything when any input other than args is null or empty.
        /// Otherwise it updates the passive collection in place and returns that same collection.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null) {
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
                return null;
            // A null args stands for a full refresh, so both lists are rebuilt.
            if (args == null) {
                SetFolderList(initiativeParamBases, passivityParamBases, relation, args, template);
                SetScanList(initiativeParamBases, passivityParamBases, relation, args, template);
            }
            if (args is ValueChangedArgs) {
                var changedArgs = args as ValueChangedArgs;
                // Initiative indices below 3 feed the folder list and indices from 3 upward feed
                // the scan list, so the changed parameter's id picks which list to rebuild.
                if (relation.InitiativeParamCollection.Where(x => x.Index < 3).Any(y => changedArgs.CurrentParamBase.Id.Equals(y.ParamId))) {
                    SetFolderList(initiativeParamBases, passivityParamBases, relation, args, template);
                } else if (relation.InitiativeParamCollection.Where(x => x.Index >= 3).Any(y => changedArgs.CurrentParamBase.Id.Equals(y.ParamId))) {
                    SetScanList(initiativeParamBases, passivityParamBases, relation, args, template);
                }
            } else if (args is RowValueChangedArgs) {
                var changedArgs = args as RowValueChangedArgs;
                // Only an edit to the initiative Index 6 parameter triggers the copy.
                if (changedArgs.ParamId == relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId) {
                    SetGPSAction(initiativeParamBases, passivityParamBases, relation, changedArgs.CurrentRow, template);
                }
            } else if (args is AddRowArgs) {
                // A single added row is its own copy source.
                SetGPSAction(initiativeParamBases, passivityParamBases, relation, (args as AddRowArgs).CurrentRow, template);
            } else if (args is BatchAddRowArgs || args is AddRowArgs) {
                var tableParam = (args as BatchAddRowArgs).CurrentTable;
                var count = (args as BatchAddRowArgs).AddCount;
                // After a batch add the new rows sit at the end, so the first of them is at Count
                // minus AddCount. With 10 rows after adding 3, the source row is index 7.
                var startIndex = tableParam.RowParams.Count;
                SetGPSAction(initiativeParamBases, passivityParamBases, relation, tableParam.RowParams[startIndex - count], template);
            }

            // Adding or deleting a table changes the set of named entries, so the list fed by the
            // affected block is rebuilt: Index 2's block for folders, Index 5's block for scans.
            // GetBlockId is reached through dynamic for both argument types.
            if (args is AddTableArgs || args is DeleteTableArgs) {
                if ((args as dynamic).GetBlockId().Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId)) {
                    SetFolderList(initiativeParamBases, passivityParamBases, relation, args, template);
                } else if ((args as dynamic).GetBlockId().Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).BlockId)) {
                    SetScanList(initiativeParamBases, passivityParamBases, relation, args, template);
                }
            }
            return passivityParamBases;
        }
    }
}
