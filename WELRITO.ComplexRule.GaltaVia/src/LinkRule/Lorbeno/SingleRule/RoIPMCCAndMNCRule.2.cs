/*
 * Keeps MCC/MNC pairs in a table unique. The table comes from the first block whose id appears in
 * the relation, and relation indexes 0 and 1 name the MCC and MNC parameters. A row add or edit
 * rescans every filled row and gives each later duplicate pair a free MNC number. A row value
 * change only validates: the changed cell is marked Error when the initiative MCC and MNC values
 * match another row, and both are cleared to NoError otherwise. InnerTableParam carries each row's
 * two parameters together with their parsed values and limits while duplicates are reassigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// mcc & mnc 联动规则
    /// </summary>
    public class RoIPMCCAndMNCRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4233;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.RoIP;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null ||
                !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }

            // Block ids are deduplicated, so a relation whose two parameters share one block loads
            // that block once.
            IEnumerable<int> blockIds = relation.InitiativeParamCollection.Select(x => x.BlockId).Distinct();
            ICollection<BlockData> passivityBlockDatas = new List<BlockData>();

            if (blockIds == null || !blockIds.Any())
            {
                return null;
            }
            blockIds.ToList().ForEach(x =>
                                passivityBlockDatas.Add(
                                    BlockDataFactory.Instance.FindBlockData(x, template))
            );
            if (passivityBlockDatas == null)
            {
                return null;
            }
            // Only the first found block is used; any further block ids are loaded but not read.
            var table = passivityBlockDatas.FirstOrDefault();
            if (table.Table == null)
            {
                return null;
            }

            //根据这些初始方的paramBase值确定要执行的规则
            var initiativeParamMCC = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.
                    FirstOrDefault(x => 0 == x.Index).ParamId);
            var initiativeParamMNC = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.
                    FirstOrDefault(x => 1 == x.Index).ParamId);
            var mccAlias = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiativeParamMCC.AliasCn : initiativeParamMCC.AliasEn;
            var mncAlias = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiativeParamMNC.AliasCn : initiativeParamMNC.AliasEn;
            // Add and edit repair the whole table and return the initiative params. A value change
            // only validates and always falls through to return null.
            if (args.Source == UpdateSource.RowAddButtonClicked || args.Source == UpdateSource.RowEditButtonClicked)
            {
                AdjustTableParam(table.Table, initiativeParamMCC.Id, initiativeParamMNC.Id);
                return initiativeParamBases;
            }
            else if (args.Source == UpdateSource.RowValueChanged)
            {
                Check_MCC_MNC_RowValueChanged(args, initiativeParamMCC, initiativeParamMNC, table.Table);
            }
            return null;
        }

        /// <summary>
        /// 添加mcc与mnc的同时检测
        /// </summary>
        /// <param name="args"></param>
        /// <param name="initiativeParamMCC"></param>
        /// <param name="initiativeParamMNC"></param>
        /// <param name="table"></param>
        private List<ParamBase> Check_MCC_MNC_RowValueChanged(BaseSourceArgs args, ParamBase initiativeParamMCC, ParamBase initiativeParamMNC, TableParam table)
        {
            var changeArg = args as RowValueChangedArgs;
            if (changeArg == null)
            {
                return null;
            }
            var changedParamBase = changeArg.CurrentRow.GetParamByParamId(changeArg.ParamId);
            // An empty changed cell is not validated, so a half-filled row raises no duplicate
            // error.
            if (changedParamBase == null || changedParamBase.Value == "")
            {
                return null;
            }
            // Compares the current initiative MCC and MNC values against every other row. Example:
            // initiative values 460/1 with another row holding 460/1 returns true, and the changed
            // cell is flagged.
            var result = AdjustTableParam(table, initiativeParamMCC, initiativeParamMNC, false, changeArg);
            if (result)
            {
                changedParamBase.SetValidateResult(Data.BusinessData.ErrorTypeEnum.Error);
            }
            else
            {
                initiativeParamMCC.SetValidateResult(Data.BusinessData.ErrorTypeEnum.NoError);
                initiativeParamMNC.SetValidateResult(Data.BusinessData.ErrorTypeEnum.NoError);
            }
            return null;
        }

        /// <summary>
        /// 检测是否重复
        /// </summary>
        /// <param name="table"></param>
        /// <param name="mcc"></param>
        /// <param name="mnc"></param>
        /// <param name="isUpdate"></param>
        private bool AdjustTableParam(TableParam table, ParamBase mcc, ParamBase mnc, bool isUpdate, RowValueChangedArgs rowValueChangedArgs)
        {
            var same = false;
            //排除掉当前行，检测其他列
            var otherRows = table.RowParams.Except(new List<RowItemParam> { rowValueChangedArgs.CurrentRow });
            same = otherRows.Any(row =>
            {
                var mccParam = row.GetParamByParamId(mcc.Id);
                var mncParam = row.GetParamByParamId(mnc.Id);
                // A row missing either parameter can never match.
                if (mccParam != null && mncParam != null &&
                    mcc.Value == mccParam.Value && mnc.Value == mncParam.Value)
                {
                    return true;
                }
                return false;
            });
            return same;
        }

        /// <summary>
        /// A row with an empty MCC or MNC is skipped. Every other row must hold both parameters with
        /// integer values, otherwise Find or Convert throws.
        /// </summary>
        private void AdjustTableParam(TableParam table, int mccId, int mncId)
        {
            //Table中的mcc和mnc值
            var mnccValue = new List<InnerTableParam>();
            table.RowParams.Where(u => u.GetParamList().Find(x => x.Id == mccId).Value != "" && u.GetParamList().Find(x => x.Id == mncId).Value != "").ToList().ForEach(u =>
            {
                mnccValue.Add(new InnerTableParam(table.GetIndex(u),
                    u.GetParamList().Find(x => x.Id == mccId),
                    u.GetParamList().Find(x => x.Id == mncId),
                    Convert.ToInt32(u.GetParamList().Find(x => x.Id == mccId).Value),
                    Convert.ToInt32(u.GetParamList().Find(x => x.Id == mncId).Value), u));
            });
            // Distinct keeps the first entry of each (MCCValue, MNCValue) pair in table order.
            // Except then uses InnerTableParam's reference equality, since the class does not
            // override Equals, so repeats holds only the later copies. Example: rows A 460/1, B
            // 460/1, C 460/2 keep A and C, and B alone is repaired.
            var distinct = mnccValue.Distinct(Equlaity<InnerTableParam>.CreateComparer(p => Tuple.Create(p.MCCValue, p.MNCValue)));
            var repeats = mnccValue.Except(distinct);
            if (repeats == null || !repeats.Any())
            {
                return;
            }
            repeats.ToList().ForEach(x =>
            {
                // Each repaired entry is the same object held in mnccValue. Its new MNCValue
                // therefore counts as busy when the next repeat is processed.
                UpdateParamData(mnccValue, x, false);
            });
        }

        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="mnccValue"></param>
        /// <param name="currentParam"></param>
        /// <param name="isEdited">是否编辑</param>
        private void UpdateParamData(List<InnerTableParam> mnccValue, InnerTableParam currentParam, bool isEdited)
        {
            // An MCC already above its maximum is left untouched.
            if (currentParam.MCCValue > currentParam.MCCMax)
            {
                return;
            }
            while (currentParam.MCCValue <= currentParam.MCCMax)
            {
                int number = 1;
                if (isEdited)
                {
                    // Takes the highest MNC in use under this MCC plus one. The sequence includes
                    // currentParam itself, so it is not empty when currentParam comes from
                    // mnccValue.
                    number = mnccValue.Where(u => u.MCCValue == currentParam.MCCValue).Select(u => u.MNCValue).Max();
                    number++;
                }
                else
                {
                    //根据当前的计数和参考计数列表生成一个新的计数器
                    var mncBusyList = mnccValue.Where(u => u.MCCValue == currentParam.MCCValue).Select(u => u.MNCValue);
                    // Example: busy MNCs {1, 1, 2} with MNCMin 1 and MNCMax 99 return 3. The
                    // duplicate 460/1 then becomes 460/3.
                    number = GetNumber(mncBusyList, currentParam.MNCMin, currentParam.MNCMax);
                }//end else
                // A number within MNCMax is written to both the helper and the parameter, which
                // ends the search.
                if (number <= currentParam.MNCMax)
                {
                    currentParam.MNCValue = number;
                    currentParam.MNC.SetRamValue(currentParam.MNCValue.ToString(), false);
                    return;
                }
                else
                {
                    //将计数向前移动一位
                    int x = currentParam.MCCValue++;
                    currentParam.MCCValue = x <= currentParam.MCCMax ? x : currentParam.MCCMin;
                    currentParam.MCC.SetRamValue(currentParam.MCCValue.ToString(), false); //如果这个系统参数是掩码类型的，必须先设置paramBase的DispValue,再设置Value(RamValue与Value已经作了联动)
                }//end else             
            }//end while  

            
        }

        /// <summary>
        /// Scans min through max upward and returns the first value not in existNumber. It returns
        /// 1 when every value in the range is taken, and also when min is greater than max.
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

        /// <summary>
        /// 内部表格参数
        /// </summary>
        public class InnerTableParam
        {
            /// <summary>
            /// Filled from table.GetIndex for the row.
            /// </summary>
            public int Index { get; set; }

            public ParamBase MCC { get; set; }

            public ParamBase MNC { get; set; }

            public int MCCValue { get; set; }

            public int MNCValue { get; set; }

            public RowItemParam CurrentRow { get; set; }

            public InnerTableParam() { }

            /// <summary>
            /// The fourth and fifth arguments are stored as MCCValue and MNCValue; the caller
            /// passes the parsed cell values, not ids.
            /// </summary>
            public InnerTableParam(int index, ParamBase mcc, ParamBase mnc, int mccId, int mncId, RowItemParam row)
            {
                Index = index;
                MCC = mcc;
                MNC = mnc;
                MCCValue = mccId;
                MNCValue = mncId;
                CurrentRow = row;
            }

            /// <summary>
            /// Limits come from the parameter's Max and Min through Convert.ToInt32, and a missing
            /// parameter yields 0. These four bounds drive the search loop in UpdateParamData.
            /// </summary>
            public int MCCMax
            {
                get
                {
                    if (MCC == null) return 0;
                    return Convert.ToInt32(MCC.Max);
                }
            }

            public int MCCMin
            {
                get
                {
                    if (MCC == null) return 0;
                    return Convert.ToInt32(MCC.Min);
                }
            }

            public int MNCMax
            {
                get
                {
                    if (MNC == null) return 0;
                    return Convert.ToInt32(MNC.Max);
                }
            }

            public int MNCMin
            {
                get
                {
                    if (MNC == null) return 0;
                    return Convert.ToInt32(MNC.Min);
                }
            }
        }
    }
}
