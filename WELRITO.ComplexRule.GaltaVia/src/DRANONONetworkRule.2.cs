/*
 * Keeps the pairs of MCC and MNC numbers unique across the rows of a table param for G2 link type
 * 4007. Both rule paths build one InnerTableParam per table row, holding that row's mcc and mnc
 * params and their int values. They then pick out the rows whose pair repeats the pair of an
 * earlier row. The param path only checks the edited pair and marks the mnc param Error with the
 * Duplicate text when it repeats. The block path moves each repeating row to the lowest free MNC
 * under the same MCC, stepping the MCC when the MNC range is full, and writes the new values back
 * through SetRamValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Data;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class DRANONONetworkRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        public override int GetLinkType()
        {
            return 4007;
        }

        /// <summary>
        /// Returns null on every path; its effect is the validation result left on the mnc param.
        /// It needs a template, because the passive block is found through BlockDataFactory by the
        /// distinct block ids of relation.PassivityBlockCollection.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;
            if (template == null)
                return null;
            var blockIds = relation.PassivityBlockCollection.Select(x => x.BlockId).Distinct();
            ICollection<BlockData> passivityBlockDatas = new List<BlockData>();
            if (blockIds == null || !blockIds.Any())
                return null;
            // One block data is looked up per distinct id, but only the first in the list is
            // checked below.
            blockIds.ToList().ForEach(x => passivityBlockDatas.Add(BlockDataFactory.Instance.FindBlockData(x, template, false)));

            var passivityBlockData = passivityBlockDatas.FirstOrDefault();
            if (passivityBlockData == null || passivityBlockData.Table == null)
                return null;
            // mcc is the initiative param named by the relation entry with Index 0, and mnc the
            // one with Index 1; AppliedPassivityBlockRule uses the same pairing.
            var mcc = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            var mnc = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            // Setting Right first means an Error left by an earlier check is cleared once the pair
            // no longer repeats.
            mnc.SetValidateResult(ErrorTypeEnum.Right);
            // Passing false only reports the duplicate and leaves the table values as they are.
            var isDuplicate = AdjustTableParam(passivityBlockData.Table, mcc, mnc, false);
            if (isDuplicate)
            {
                mnc.SetValidateResult(ErrorTypeEnum.Error);
                mnc.ValidationResult.ErrorTypeString = LanguagePackage.FindKey("Duplicate");
            }
            return null;

        }

        /// <summary>
        /// Unlike the param path, this one changes the table: every repeated pair is renumbered
        /// through the id-based overload, and the given block list is returned.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
                return null;
            var passivityBlockData = passivityBlockDatas.FirstOrDefault();
            if (passivityBlockData == null || passivityBlockData.Table == null)
                return null;
            var mcc = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            var mnc = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            AdjustTableParam(passivityBlockData.Table, mcc.Id, mnc.Id);

            return passivityBlockDatas;
        }

        /// <summary>
        /// Returns true when the edited row's pair repeats in the table, but only if the edited
        /// mcc/mnc params belong to one of its rows; otherwise it returns false without checking.
        /// </summary>
        private bool AdjustTableParam(TableParam table, ParamBase mcc, ParamBase mnc, bool isUpdate)
        {
            bool isDuplicate = false;
            var mnccValue = new List<InnerTableParam>();
            // Each row gives its own mcc and mnc params, matched by the ids of the edited ones,
            // with their values read as int; the row's index and the row itself are kept along.
            table.RowParams.ToList().ForEach(u => mnccValue.Add(new InnerTableParam(table.GetIndex(u), u.GetParamList().Find(x => x.Id == mcc.Id),
                                                                                    u.GetParamList().Find(x => x.Id == mnc.Id),
                                                                                    Convert.ToInt32(u.GetParamList().Find(x => x.Id == mcc.Id).Value),
                                                                                    Convert.ToInt32(u.GetParamList().Find(x => x.Id == mnc.Id).Value), u)));
            // The edited row is the one whose params equal the given mcc and mnc; without such a
            // row no check is made.
            var currentParam = mnccValue.FirstOrDefault(x => x.MCC.Equals(mcc) && x.MNC.Equals(mnc));
            if (currentParam == null)
                return isDuplicate;

            // Distinct keeps the first row for each (MCCValue, MNCValue) pair. Except compares the
            // InnerTableParam objects themselves and leaves the later rows that repeat a pair. For
            // rows (460,1), (460,2), (460,1) that leaves the third row, so editing the first row's
            // pair is also reported as a duplicate.
            var distinctInformation = mnccValue.Distinct(Equlaity<InnerTableParam>.CreateComparer(p => Tuple.Create(p.MCCValue, p.MNCValue)));
            var disctinctInformations = mnccValue.Except(distinctInformation);
            if (disctinctInformations != null && disctinctInformations.Any(x => x.MCCValue == currentParam.MCCValue && x.MNCValue == currentParam.MNCValue))
            {
                if (isUpdate)
                    UpdateParamData(mnccValue, currentParam, true);
                isDuplicate = true;
            }
            return isDuplicate;

        }

        private void AdjustTableParam(TableParam table, int mccId, int mncId)
        {
            var mnccValue = new List<InnerTableParam>();
            table.RowParams.ToList().ForEach(u => mnccValue.Add(new InnerTableParam(table.GetIndex(u), u.GetParamList().Find(x => x.Id == mccId),
                                                                                    u.GetParamList().Find(x => x.Id == mncId),
                                                                                    Convert.ToInt32(u.GetParamList().Find(x => x.Id == mccId).Value),
                                                                                    Convert.ToInt32(u.GetParamList().Find(x => x.Id == mncId).Value), u)));

            // As in the overload above, this leaves every row that repeats the pair of an earlier
            // row, and the first row of each pair keeps its numbers.
            var distinctInformation = mnccValue.Distinct(Equlaity<InnerTableParam>.CreateComparer(p => Tuple.Create(p.MCCValue, p.MNCValue)));
            var disctinctInformations = mnccValue.Except(distinctInformation);
            if (disctinctInformations == null || !disctinctInformations.Any())
                return;

            // ToList fixes the set before any change. Each update writes into the shared mnccValue
            // entry, so later rows see the numbers taken by earlier ones. With three rows at
            // (460,1) and an MNC range of 1..3, the second row gets 2 and the third gets 3.
            disctinctInformations.ToList().ForEach(x => UpdateParamData(mnccValue, x, false));
        }

        /// <summary>
        /// Moves one row's pair to a free MNC and writes the new values into both the entry and its
        /// params. If MCCValue already exceeds MCCMax the loop does not run and nothing changes.
        /// </summary>
        private void UpdateParamData(List<InnerTableParam> mnccValue, InnerTableParam currentParam, bool isEdited)
        {
            int nextValue;
            while (currentParam.MCCValue <= currentParam.MCCMax)
            {
                nextValue = 1;
                if (isEdited)
                {
                    // For an edited row the next MNC is one above the largest under the same MCC,
                    // counting the row itself: with MNCs 1 and 3 under its MCC it gets 4.
                    nextValue = mnccValue.Where(u => u.MCCValue == currentParam.MCCValue).Select(u => u.MNCValue).Max();
                    nextValue++;
                }
                else
                {
                    var existMNCValues = mnccValue.Where(u => u.MCCValue == currentParam.MCCValue).Select(u => u.MNCValue);
                    // Otherwise the lowest unused MNC in MNCMin..MNCMax is taken, so gaps are
                    // filled first.
                    nextValue = this.GetNumber(existMNCValues, currentParam.MNCMin, currentParam.MNCMax);
                }

                // GetNumber returns MNCMax + 1 when the range is full, and the edited path can go
                // past MNCMax, so both cases land in the else branch.
                if (nextValue <= currentParam.MNCMax)
                {
                    currentParam.MNCValue = nextValue;
                    currentParam.MNC.SetRamValue(currentParam.MNCValue.ToString(), false);
                    return;
                }
                else
                {
                    //update mcc + 1 auto action
                    currentParam.MCCValue++;
                    // Past MCCMax the MCC wraps to MCCMin. The new MCC is written to its param
                    // before the MNC search is repeated under it.
                    var currentMccValue = currentParam.MCCValue;
                    if (currentMccValue > currentParam.MCCMax)
                        currentMccValue = currentParam.MCCMin;
                    currentParam.MCCValue = currentMccValue;
                    currentParam.MCC.SetRamValue(currentParam.MCCValue.ToString(), false);

                }
            }
        }

        /// <summary>
        /// Lowest number in min..max that is not in existNumber. When all are taken it returns
        /// max + 1, which the caller rejects.
        /// </summary>
        private int GetNumber(IEnumerable<int> existNumber, int min, int max)
        {
            for (int i = min; i <= max; i++)
            {
                if (!existNumber.Contains(i))
                {
                    return i;
                }
            }
            return max + 1;
        }

        /// <summary>
        /// Working copy of one table row: the row's mcc and mnc params, their int values, and the
        /// limits read from those params. Each min and max comes back as 0 when its param is null.
        /// </summary>
        public class InnerTableParam
        {
            public int Index { get; set; }
            public ParamBase MCC { get; set; }
            public ParamBase MNC { get; set; }
            public int MCCValue { get; set; }
            public int MNCValue { get; set; }
            public RowItemParam CurrentRow { get; set; }

            public InnerTableParam() { }
            /// <summary>
            /// The numbers passed as mccId and mncId become MCCValue and MNCValue; both callers
            /// pass the params' current values.
            /// </summary>
            public InnerTableParam(int index, ParamBase mcc, ParamBase mnc, int mccId, int mncId, RowItemParam row)
            {
                this.Index = index;
                this.MCC = mcc;
                this.MNC = mnc;
                this.MCCValue = mccId;
                this.MNCValue = mncId;
                this.CurrentRow = row;
            }

            public int MCCMax
            {
                get
                {
                    if (this.MCC == null)
                        return 0;
                    return Convert.ToInt32(this.MCC.Max);
                }
            }
            public int MCCMin
            {
                get
                {
                    if (this.MCC == null)
                        return 0;
                    return Convert.ToInt32(this.MCC.Min);
                }
            }
            public int MNCMax
            {
                get
                {
                    if (this.MNC == null)
                        return 0;
                    return Convert.ToInt32(this.MNC.Max);
                }
            }
            public int MNCMin
            {
                get
                {
                    if (this.MNC == null)
                        return 0;
                    return Convert.ToInt32(this.MNC.Min);
                }
            }
        }

    }
}
