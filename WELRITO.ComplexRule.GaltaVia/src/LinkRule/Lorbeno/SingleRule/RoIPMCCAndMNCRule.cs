/*
 * Keeps each MCC and MNC pair unique across the rows of a table block, with the link's first two
 * initiative params acting as MCC and MNC. On data loading or timed updates it snapshots every
 * row's pair as an InnerTableParam, finds the rows whose pair repeats an earlier row, and writes a
 * free MNC into each of them. On a row value edit it changes no values: it checks the two params'
 * values against the other rows and either marks the edited param as Repeat or clears the errors
 * on both. GetNumber supplies the lowest unused MNC under one MCC within the MNC param's Min and
 * Max.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    public class RoIPMCCAndMNCRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4233;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        /// <summary>
        /// Needs non-empty param lists, a relation, a template and args, and returns null
        /// otherwise. Only the first distinct block named by the initiative entries is used, and
        /// its table is the one searched and repaired. Returns the initiative params after a load
        /// or timed repair and null in every other case, including a row edit.
        /// </summary>
        protected override System.Collections.Generic.ICollection<ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //通过序号调用主参以及被参的数据  
            //通过对应的主被参的block块拿到block下对应的模板数据
            //调用不同的函数做不同的逻辑计算
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }
            if (args == null)
            {
                return null;
            }
            //通过块id调用相应的数据
            var blockIdList = relation.InitiativeParamCollection.Select(x => x.BlockId).Distinct();
            ICollection<BlockData> passivityBlockDatas = new List<BlockData>();
            if (blockIdList == null || !blockIdList.Any())
            {
                return null;
            }

            blockIdList.ToList().ForEach(x =>
            {
                passivityBlockDatas.Add(BlockDataFactory.Instance.FindBlockData(x, template));
            });

            if (passivityBlockDatas == null)
            {
                return null;
            }
            //获取对应的被参块的data数据
            var passivityBlockData = passivityBlockDatas.FirstOrDefault();//拿到第一个数据即可

            if (passivityBlockData.Table == null)
            {
                return null;
            }
            //所有主参
            var par1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var par2 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);


            string alisp1 = LanguagePackage.CurrentLanguageType == "zh-CN" ? par1.AliasCn : par1.AliasEn;
            string alisp2 = LanguagePackage.CurrentLanguageType == "zh-CN" ? par2.AliasCn : par2.AliasEn;

            // Load and timed updates repair every duplicate in the whole table. Only the param ids
            // are passed, so the int overload builds fresh snapshots from the rows themselves.
            if (args.Source == UpdateSource.DataLoading || args.Source == UpdateSource.TimeToTime)
            {
                AdjustTableParam(passivityBlockData.Table, par1.Id, par2.Id);
                return initiativeParamBases;
            }
            else if (args.Source == UpdateSource.TableRowValueChanged)
            {
                // A row edit only validates, and the method still returns null afterwards.
                Check_MCC_MNC_RowValueChanged(args, par1, par2, passivityBlockData.Table);
            }

            return null;
        }

        /// <summary>
        /// Returns null on every path; its only effect is the validate result it sets. An empty
        /// changed value skips the check, so clearing a cell never reports a repeat. Example: if
        /// the MCC and MNC params hold 460 and 1 and another row also holds 460 and 1, the edited
        /// param gets Repeat; otherwise the errors on both params are cleared, including one left
        /// by an earlier edit.
        /// </summary>
        private List<ParamBase> Check_MCC_MNC_RowValueChanged(BaseSourceArgs args, ParamBase initiativeParamMCC
            , ParamBase initiativeParamMNC, TableParam table)
        {
            var rowValueChangedArgs = args as RowValueChangedArgs;
            if (rowValueChangedArgs == null)
            {
                return null;
            }
            var param = rowValueChangedArgs.CurrentRow.GetParamByParamId(rowValueChangedArgs.ParamId);
            if (param == null || param.Value == "")
            {
                return null;
            }
            if (AdjustTableParam(table, initiativeParamMCC, initiativeParamMNC, false, rowValueChangedArgs))
            {

                // Only the param that was edited is marked, not both of the pair.
                param.SetValidateResult(ErrorTypeEnum.Repeat);

            }
            else
            {
                initiativeParamMCC.SetValidateResult(ErrorTypeEnum.None);
                initiativeParamMNC.SetValidateResult(ErrorTypeEnum.None);

            }
            return null;
        }

        private bool AdjustTableParam(TableParam table, ParamBase mcc, ParamBase mnc, bool isUpdate, RowValueChangedArgs rowValueChangedArgs)
        {
            // True when any row other than the edited one holds both params with text equal to
            // mcc.Value and mnc.Value; rows lacking either param are skipped. The match is on
            // string text, so "01" and "1" count as different.
            return (from row in table.RowParams.Except(new List<RowItemParam>() { rowValueChangedArgs.CurrentRow })
                    where (row.GetParamByParamId(mcc.Id) != null && row.GetParamByParamId(mnc.Id) != null && mcc.Value == row.GetParamByParamId(mcc.Id).Value && mnc.Value == row.GetParamByParamId(mnc.Id).Value)
                    select row).Any();
        }

        /// <summary>
        /// Per-row snapshot used by the repair pass: the row, its table index, its MCC and MNC
        /// param objects, and their values parsed to int. A repair writes to both the snapshot and
        /// the param, so later checks in the same pass see the new pair.
        /// </summary>
        public class InnerTableParam
        {
            public InnerTableParam()
            {

            }

            public InnerTableParam(int index, ParamBase mcc, ParamBase mnc, int mccId, int mncId, RowItemParam row)
            {
                Index = index;
                MCC = mcc;
                MNC = mnc;
                MCCValue = mccId;
                MNCValue = mncId;
                CurrentRow = row;
            }
            public int Index
            {
                get;
                set;
            }
            public ParamBase MCC
            {
                get;
                set;
            }
            public ParamBase MNC
            {
                get;
                set;
            }
            public int MCCValue
            {
                get;
                set;
            }
            public int MNCValue
            {
                get;
                set;
            }
            public RowItemParam CurrentRow
            {
                get;
                set;
            }
            /// <summary>
            /// Limits come from the params' Min and Max through Convert.ToInt32 and fall back to 0
            /// when the param is missing; the three limits below work the same way.
            /// </summary>
            public int MCCMax
            {
                get
                {
                    if (MCC == null)
                    {
                        return 0;
                    }
                    return Convert.ToInt32(MCC.Max);
                }
            }
            public int MCCMin
            {
                get
                {
                    if (MCC == null)
                    {
                        return 0;
                    }
                    return Convert.ToInt32(MCC.Min);
                }
            }
            public int MNCMax
            {
                get
                {
                    if (MNC == null)
                    {
                        return 0;
                    }
                    return Convert.ToInt32(MNC.Max);
                }
            }
            public int MNCMin
            {
                get
                {
                    if (MNC == null)
                    {
                        return 0;
                    }
                    return Convert.ToInt32(MNC.Min);
                }
            }
        }

        /// <summary>
        /// A row with an empty MCC or MNC is left out. Every other row must hold both params with
        /// numeric text, or building the snapshot throws before any repair starts.
        /// </summary>
        private void AdjustTableParam(TableParam table, int mccId, int mncId)
        {

            // Each snapshot keeps the row's param objects, so a repair can write straight back
            // into that row.
            List<InnerTableParam> mnccValue = new List<InnerTableParam>();
            table.RowParams.Where(u => u.GetParamList().Find(x => x.Id == mccId).Value != "" && u.GetParamList().Find(x => x.Id == mncId).Value != "").ToList().ForEach(u =>
            {
                mnccValue.Add(new InnerTableParam(table.GetIndex(u),
                    u.GetParamList().Find(x => x.Id == mccId),
                    u.GetParamList().Find(x => x.Id == mncId),
                    Convert.ToInt32(u.GetParamList().Find(x => x.Id == mccId).Value),
                    Convert.ToInt32(u.GetParamList().Find(x => x.Id == mncId).Value), u));
            });
            // Distinct keeps the first snapshot of each (MCC, MNC) pair in table order. Example:
            // rows holding 460/1, 460/1 and 460/2 keep the first and third.
            var distinctedValue = mnccValue.Distinct(
                             CommonBase.BaseDefine.Equlaity<InnerTableParam>.CreateComparer(p => new Tuple<int, int>(p.MCCValue, p.MNCValue)));
            // InnerTableParam does not override Equals, so Except compares snapshots by reference
            // and leaves exactly the later rows of each repeated pair, the second row in the
            // example above.
            var repeatValue = mnccValue.Except(distinctedValue);

            if (repeatValue == null || !repeatValue.Any())
            {
                return;
            }
            // ToList fixes the set of repeats before any repair runs, so changing MNCValue inside
            // UpdateParamData cannot alter which rows get repaired. Repairs run in table order,
            // and each one sees the MNCs given to earlier ones.
            repeatValue.ToList().ForEach(x =>
            {
                UpdateParamData(mnccValue, x, false);
            });
        }
        /// <summary>
        /// Gives currentParam a new MNC under its current MCC and writes it to both the snapshot
        /// and the MNC param. Nothing changes when MCCValue is already above MCCMax.
        /// </summary>
        private void UpdateParamData(List<InnerTableParam> mnccValue, InnerTableParam currentParam, bool isEdited)
        {
            if (currentParam.MCCValue <= currentParam.MCCMax)
            {
                while (currentParam.MCCValue <= currentParam.MCCMax)
                {
                    int value = 1;
                    if (isEdited)
                    {
                        // With isEdited set, the new MNC is one past the largest MNC under the
                        // same MCC, so MNCs 1 and 4 give 5.
                        value = mnccValue.Where(u => u.MCCValue == currentParam.MCCValue).Select(u => u.MNCValue).Max();
                        value++;
                    }
                    else
                    {
                        // Otherwise the lowest free MNC is taken, and the list still holds
                        // currentParam's own duplicated value. Example: MCC 460 holding MNCs 1, 1
                        // and 2 with MNCMin 1 and MNCMax 9 gives 3.
                        var existNumber = mnccValue.Where(u => u.MCCValue == currentParam.MCCValue).Select(u => u.MNCValue);
                        value = GetNumber(existNumber, currentParam.MNCMin, currentParam.MNCMax);
                    }
                    if (value <= currentParam.MNCMax)
                    {
                        // Updating the snapshot as well makes the new pair visible to the repeats
                        // repaired after this one.
                        currentParam.MNCValue = value;
                        currentParam.MNC.SetRamValue(currentParam.MNCValue.ToString(), false);
                        return;
                    }
                    else
                    {
                        int mcc = currentParam.MCCValue++;
                        if (mcc > currentParam.MCCMax)
                        {
                            mcc = currentParam.MCCMin;
                        }
                        currentParam.MCCValue = mcc;
                        currentParam.MCC.SetRamValue(currentParam.MCCValue.ToString(), false);

                    }
                }
            }
        }
        /// <summary>
        /// Scans from min up to max and returns the first number not in existNumber, so {0, 1, 3}
        /// with a range of 0 to 5 gives 2. When every number is taken, or min is above max, it
        /// returns 1.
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
            return 1;
        }

    }
}
