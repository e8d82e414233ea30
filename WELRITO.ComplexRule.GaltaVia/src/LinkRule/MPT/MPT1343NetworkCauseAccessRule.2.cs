/*
 * Keeps the allowed range of cause values in one block in step with an edited row of another
 * block. AppliedPassivityParamRule accepts only link-sourced row changes in the block of
 * initiative param 0. It loads both blocks from the template and passes their rows to
 * EditNetSetIdentityRange. That method picks the cause rows tied to the edited row, derives an
 * upper bound, sets the range string, and lowers the stored value in place when it exceeds the
 * bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    class MPT1343NetworkCauseAccessRule : ComlpexRuleBase
    {
        #region                     -- 枚举类型
        /// <summary>
        /// Range-kind codes, matched as exact strings against each cause row's range field.
        /// </summary>
        public const string Province = "0";
        public const string Land = "1";
        public const string Whole = "2";

        /// <summary>
        /// Network-type codes read from the edited row; they choose 0..511 or 0..15 for Whole rows.
        /// </summary>
        public const string RegionNet = "0";
        public const string NationalNet = "1";
        #endregion


        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override int GetLinkType()
        {
            return 8016;
        }

        /// <summary>
        /// Returns null for missing inputs or template, a non-link source, non-row-change args, or
        /// a change outside initiative param 0's block. Otherwise it returns passivityParamBases as
        /// received, because the edits are made on the row parameters themselves.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            CommonBase.BaseDefine.BaseSourceArgs args,
            TemplateBase template = null)
        {

            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                template == null)
            {
                return null;
            }

            if (args.Source != CommonBase.BaseDefine.UpdateSource.Link)
            {
                return null;
            }

            // FirstOrDefault results are dereferenced directly, so the relation must define
            // initiative index 0 and passivity index 2.
            InitiativeParam initiativeParm0 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            BlockData currPorxyBlockData = BlockDataFactory.Instance.FindBlockData(initiativeParm0.BlockId, template, false);
            List<RowItemParam> currAccessRows = currPorxyBlockData.Table.RowParams.ToList();

            PassivityParam passivityParm1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            BlockData currNetWork = BlockDataFactory.Instance.FindBlockData(passivityParm1.BlockId, template, false);
            List<RowItemParam> currNetWorkRows = currNetWork.Table.RowParams.ToList();

            if (args.Source == CommonBase.BaseDefine.UpdateSource.Link)
            {
                var dataArgs = args as CommonBase.BaseDefine.RowChangedArgs;
                if (dataArgs == null)
                {
                    return null;
                }

                if (dataArgs.GetBlockId() != initiativeParm0.BlockId)
                {
                    return null;
                }

                ParamBase eleSetParam0 = dataArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId); 
                ParamBase eleSetParam1 = dataArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                ParamBase networkTypeParam = dataArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                if (networkTypeParam != null)
                {              
                    if(currNetWorkRows == null)
                    {
                        return null;
                    }
                    // The cause block's rows go first and the edited block's rows second; the
                    // callee iterates the first list and finds the edited row's position in the
                    // second.
                    EditNetSetIdentityRange(currNetWorkRows, currAccessRows, dataArgs.CurrentRow, networkTypeParam, relation);
                }
            }
            return passivityParamBases;
        }
        private void EditNetSetIdentityRange(
            List<RowItemParam> currAccessRows,
            List<RowItemParam> currNetWorkRows,
            RowItemParam CurrentRow, 
            ParamBase NetworkType, 
            ComplexLink relation
            )
        {
            // Passivity index 2 is the cause value. Initiative indexes 3 and 4 are read on each
            // cause row as the network reference and range kind, while indexes 0 and 1 are bit
            // widths read on the edited row.
            int NetworkCauseIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            int NetworkIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            int NetworkRangeIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;

            ParamBase CellularIdentity = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase LocalAreaIndentity = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            foreach (RowItemParam NetworkCauseRow in currAccessRows)
            {
                ParamBase NetworkCauseParam = NetworkCauseRow.GetParamByParamId(NetworkCauseIndex);
                // int.Parse throws on an empty or non-numeric cause value.
                int NetworkCauseValue = int.Parse(NetworkCauseParam.Value);
                // Matches on the edited row's 1-based position: for the third row the reference
                // must be "3". If the row is absent, IndexOf gives -1 and the text compared is
                // "0".
                if (NetworkCauseRow.GetParamByParamId(NetworkIndex).Value.Equals((currNetWorkRows.IndexOf(CurrentRow) + 1).ToString()))
                {
                    if (NetworkCauseRow.GetParamByParamId(NetworkRangeIndex).Value.Equals(Whole))
                    {
                        // A network type matching neither code leaves the row untouched.
                        if(NetworkType.Value.Equals(NationalNet))
                        {
                            SetParamBaseRangeService(NetworkCauseParam, GetRangeString(0,511));
                            // Any value outside 0..511, negative ones included, becomes 511.
                            if (NetworkCauseValue > 511 || NetworkCauseValue < 0)
                            {
                                NetworkCauseParam.Value = "511";
                            }
                        }else if(NetworkType.Value.Equals(RegionNet))
                        {
                            SetParamBaseRangeService(NetworkCauseParam, GetRangeString(0,15));
                            if (NetworkCauseValue > 15 || NetworkCauseValue < 0)
                            {
                                NetworkCauseParam.Value = "15";
                            }
                        }
                    }
                    else if (NetworkCauseRow.GetParamByParamId(NetworkRangeIndex).Value.Equals(Province))
                    {
                        // A first identity value of 4 gives 2^4 = 16, so the range is 0..15 and a
                        // stored cause of 20 is lowered to 15; only the upper bound is enforced.
                        int tempValue = (int)Math.Pow(2, int.Parse(CellularIdentity.Value));
                        SetParamBaseRangeService(NetworkCauseParam, GetRangeString(0,  tempValue - 1));
                        if (NetworkCauseValue >= tempValue)
                        {
                            NetworkCauseParam.Value = (tempValue - 1).ToString();
                        }
                    }
                    else if (NetworkCauseRow.GetParamByParamId(NetworkRangeIndex).Value.Equals(Land))
                    {
                        // Same as Province, but the bit count comes from the second identity
                        // field.
                        int tempValue = (int)Math.Pow(2, int.Parse(LocalAreaIndentity.Value));
                        SetParamBaseRangeService(NetworkCauseParam, GetRangeString(0, tempValue - 1));
                        if (NetworkCauseValue >= tempValue)
                        {
                            NetworkCauseParam.Value = (tempValue - 1).ToString();
                        }
                    }
                }
            }
        }

        private void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            if (paramBase == null || range == null)
            {
                return;
            }
            paramBase.SetRange(range, true);
        }
        /// <summary>
        /// GetRangeString(0, 15) yields "RAM:[0,15],UI:[0,15],Step:1".
        /// </summary>
        private string GetRangeString(int min, int max, string  uiMin = null, string uiMax = null)
        {
            if (uiMin == null || uiMax == null)
            {
                // If either UI bound is missing, both UI bounds fall back to min and max.
                return "RAM:[" + min + "," + max + "],UI:[" + min + "," + max + "],Step:1";
            }
            return "RAM:[" + min + "," + max + "],UI:[" + uiMin + "," + uiMax + "],Step:1";
        }
    }
}
