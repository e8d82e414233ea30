/*
 * Writes row positions into assist parameters, so that each row carries its own zero-based index
 * as a value. The rule looks up the initiative configs with Index 3, 5, 7 and 9 and resolves each
 * one's block through BlockDataFactory with the given template. It then numbers that block's rows
 * with InitRowId, or its 2D sub-tables with InitAttachId. Every write goes through SetRamValue on
 * the parameters in place, and the method always returns null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using CommonBase.BaseDefine;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// AAI PB References Contents 与 PGTT PB Storex 之间复杂规则
    /// </summary>
    public class AssistActualIDPbInit : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2066;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2_MSC_BSC;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing or empty input, including an empty passivity collection on the relation,
            // ends the rule with nothing numbered.
            if ((null == initiativeParamBases) || (null == passivityParamBases) || (null == relation) || (!initiativeParamBases.Any()) || (!passivityParamBases.Any()) ||
                         (null == relation.PassivityParamCollection) || (!relation.PassivityParamCollection.Any()))
            {
                return null;
            }

            // Numbering runs only when args is null; a call carrying update-source args returns
            // before any block is touched.
            if (null != args)
            {
                return null;
            }

            // Indexes 3 and 5 are numbered through their block's one-dimensional row list.
            InitiativeParam iniConfig = relation.InitiativeParamCollection.FirstOrDefault(x => (x.Index == 3));
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(iniConfig.BlockId, template);
            InitRowId(blockData.Table.RowParams, iniConfig);

            InitiativeParam iniConfigLow = relation.InitiativeParamCollection.FirstOrDefault(x => (x.Index == 5));
            BlockData blockDataLow = BlockDataFactory.Instance.FindBlockData(iniConfigLow.BlockId, template);
            InitRowId(blockDataLow.Table.RowParams, iniConfigLow);

            InitiativeParam iniConfigOffset = relation.InitiativeParamCollection.FirstOrDefault(x => (x.Index == 7));
            BlockData blockDataOffset = BlockDataFactory.Instance.FindBlockData(iniConfigOffset.BlockId, template);
            // For Index 7, a block without a Table is skipped rather than numbered.
            if (null != blockDataOffset.Table)
            {
                InitRowId(blockDataOffset.Table.RowParams, iniConfigOffset);
            }

            InitiativeParam iniConfigLowOffset = relation.InitiativeParamCollection.FirstOrDefault(x => (x.Index == 9));
            BlockData blockDataLowOffset = BlockDataFactory.Instance.FindBlockData(iniConfigLowOffset.BlockId, template);
            // Index 9 is numbered across the 2D table, so the value written is the sub-table
            // position, not a row position.
            InitAttachId(blockDataLowOffset.Table2D, iniConfigLowOffset);
            return null;
        }

        private void InitAttachId(Table2dParam table2D, InitiativeParam Config)
        {
            if ((null == table2D) || (null == table2D.TableParams))
            {
                return;
            }

            for (int j = 0; j < table2D.TableParams.Count; j++)
            {
                ParamBase paramBase = table2D.TableParams[j].AttachedData.FirstOrDefault(x => (x.Id == Config.ParamId));
                if ((null != paramBase) && (paramBase.IsAssistParam))
                {
                    // With three sub-tables, the matching attached parameters get "0", "1" and
                    // "2".
                    paramBase.SetRamValue(j.ToString());
                }
            }
        }

        private void InitRowId(ObservableCollection<RowItemParam> rows, InitiativeParam Config)
        {
            if (null == rows || null == Config)
            {
                return;
            }

            for (int i = 0; i < rows.Count; i ++)
            {
                ParamBase param = rows[i].GetParamByParamId(Config.ParamId);
                // Rows whose parameter is missing or not an assist parameter keep their value but
                // still use up their index, so if only rows 0 and 2 hold assist parameters they
                // get "0" and "2".
                if ((null != param) && (param.IsAssistParam))
                {
                    param.SetRamValue(i.ToString());
                }
            }
        }
    }
}
