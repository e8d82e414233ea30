/*
 * Rebuilds the option lists of two signaling-system parameters in a channel row when that row's
 * signaling-mode parameter changes. AppliedPassivityParamRule acts only on a RowValueChangedArgs
 * whose ParamId is the initiative parameter at Index 0. It reads the target ids and the alias and
 * name column ids from the relation's Index 0 to 5 entries, and loads two source tables through
 * BlockDataFactory for the given template. The new mode value decides which table feeds each
 * target. SetSignalingSystem then turns that table's rows into a key-to-alias range and resets the
 * target's value to "0".
 */
using DotNet.Language;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 模拟信道-信令方式规则
    /// </summary>
    public class AnalogChannelSignalingRule : ComlpexRuleBase
    {
        /// <summary>
        /// 类型ID
        /// </summary>
        public override int GetLinkType()
        {
            return 20118;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MESLinkType;
        }

        /// <summary>
        /// 模拟信道-信令方式规则
        /// </summary>
        /// <param name="initiativeParamBases">rule relation link initiative params</param>
        /// <param name="passivityParamBases">rule relation link passivity params</param>
        /// <param name="relation">rule relation link</param>
        /// <param name="args">base source args</param>
        /// <param name="template">templeate</param>
        /// <returns>rule rsult</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            // Only row edits are handled; any other args type returns null.
            var rowArgs = args as RowValueChangedArgs;
            if (rowArgs == null)
            {
                return null;
            }

            int initiativeCurrentPatternId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // Changes to parameters other than the initiative Index 0 parameter are ignored.
            if (rowArgs.ParamId != initiativeCurrentPatternId)
            {
                return null;
            }
            // Index 0 and 1 name the two target parameters in the edited row; Index 2 and 3 give
            // the alias and name columns of the signaling-system table, and Index 4 and 5 those of
            // the CTCSS/DCS table.
            int passivitySignalingSystemIdId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            int passivityCTCSSDCSSignalingSystemIdId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int initiativeSupportChannelsBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockDataFactory.Instance.FindBlockData(initiativeSupportChannelsBlockId, template);
            int passivitySignalingSystemAliasId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int passivitySignalingSystemNameId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;

            // The BlockId of the Index 2 and Index 4 entries selects the table each column pair is
            // read from.
            int passivitySignalingSystemBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;

            var passivitySignalingSystemBlock = BlockDataFactory.Instance.FindBlockData(passivitySignalingSystemBlockId, template);
            // The rows are copied into a new list, so SetSignalingSystem iterates a snapshot of
            // the table.
            var passivitySignalingSystemRows = new List<RowItemParam>(passivitySignalingSystemBlock.Table.RowParams);

            int passivityCTCSSDCSSignalingSystemAliasId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            int passivityCTCSSDCSSignalingSystemNameId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;

            int passivityCTCSSDCSSignalingSystemBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).BlockId;
            var passivityCTCSSDCSSignalingSystemBlock = BlockDataFactory.Instance.FindBlockData(passivityCTCSSDCSSignalingSystemBlockId, template);
            var passivityCTCSSDCSSignalingSystemRows = new List<RowItemParam>(passivityCTCSSDCSSignalingSystemBlock.Table.RowParams);


            // Mode "0" leaves both targets with only the None option, since an empty row list adds
            // nothing to the range.
            if (rowArgs.CurrentParamBase.Value == "0")
            {
                SetSignalingSystem(rowArgs, passivitySignalingSystemIdId, 0, 0, new List<RowItemParam>());
                SetSignalingSystem(rowArgs, passivityCTCSSDCSSignalingSystemIdId, 0, 0, new List<RowItemParam>());
            }
            else if (rowArgs.CurrentParamBase.Value == "1")
            {
                // Mode "1" fills only the first target, from the CTCSS/DCS table; the second
                // target keeps its current range and value.
                SetSignalingSystem(rowArgs, passivitySignalingSystemIdId, passivityCTCSSDCSSignalingSystemAliasId, passivityCTCSSDCSSignalingSystemNameId, passivityCTCSSDCSSignalingSystemRows);
            }
            else if (rowArgs.CurrentParamBase.Value == "4")
            {
                // Mode "4" gives both targets the same options from the signaling-system table.
                // Any other mode changes nothing but still returns the passivity parameters.
                SetSignalingSystem(rowArgs, passivitySignalingSystemIdId, passivitySignalingSystemAliasId, passivitySignalingSystemNameId, passivitySignalingSystemRows);
                SetSignalingSystem(rowArgs, passivityCTCSSDCSSignalingSystemIdId, passivitySignalingSystemAliasId, passivitySignalingSystemNameId, passivitySignalingSystemRows);
            }

            return passivityParamBases;
        }

        /// <summary>
        /// Set Signaling System
        /// </summary>
        /// <param name="rowArgs">row value changed args</param>
        /// <param name="passivityParamId">passivity param id</param>
        /// <param name="systemAliasId">system alias id</param>
        /// <param name="systemIdId">system id</param>
        /// <param name="rows">row datas</param>
        private void SetSignalingSystem(RowValueChangedArgs rowArgs, int passivityParamId, int systemAliasId, int systemIdId, List<RowItemParam> rows)
        {
            // Every range starts with "0" mapped to the localized None text.
            var passivitySystemDict = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };
            foreach (var item in rows)
            {
                var systemAliasPb = item.GetParamByParamId(systemAliasId);
                var systemIdPb = item.GetParamByParamId(systemIdId);
                // Keys come from the column passed as systemIdId and display text from
                // systemAliasId; Dictionary.Add throws if two rows share a key or a row's key is
                // "0". Example: rows with keys "5" and "7" and aliases "A" and "B" give {"0":
                // None, "5": A, "7": B}.
                passivitySystemDict.Add(systemIdPb.Value, systemAliasPb.Value);
            }

            // The target is looked up in the edited row, not in passivityParamBases.
            var paramBase = rowArgs.CurrentRow.GetParamByParamId(passivityParamId);
            paramBase.SetRange(passivitySystemDict, true);
            // The value is reset to "0" after the range changes, so an earlier selection is not
            // carried into the new list.
            paramBase.Value = "0";
        }
    }
}
