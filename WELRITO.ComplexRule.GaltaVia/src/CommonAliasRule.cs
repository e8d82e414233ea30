/*
 * Keeps alias-like parameter values distinct across related configuration blocks, and adjusts call
 * IDs for rows of block 3. A nested table maps a block ID and one of its parameter IDs to the
 * block and parameter pairs whose existing values must be avoided. On a row query that includes
 * the current row, each mapped parameter of that row is rebuilt from its text prefix plus the
 * first free number. On a row value change, the changed parameter is only checked for duplicates,
 * and a validation state is left on it.
 */
namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using DialService = WELRITO.Data.DialService;
    using WELRITO.DataManager;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// _adjustRelations is keyed by block ID, then by a parameter ID in that block, then by a
    /// compared block ID mapped to a parameter ID. Blocks 1, 4 and 750 all compare against the same
    /// three pairs, so their aliases come from one shared pool. Blocks 3 and 913 to 916 compare
    /// each parameter only with itself in its own block. SpecialBlock lists the blocks that also
    /// get call ID processing.
    /// </summary>
    public class CommonAliasRule : ComlpexRuleBase
    {
        #region 数据初始化
        //1中心小交换:用户类(PTE_SET)
        //       4 station alias
        //       750 DN
        //4车站交换机:用户板类（LC_BOARD)
        //       77用户板别名
        //750用户类 （PTE_SET)
        //       3321 DN
        //3应用子系统:接入点类(CNTCTP)
        //       72呼叫标识符
        //913角色类(ATS_PROF_DSPTCHR_PST) 
        //       6318ATS用户别名
        //6449调度员DN(Tel Id)
        //914角色类 (ATS_PROF_OPER_POSTN)
        //       6311ATS用户别名
        //       6316ATS用户DN（Tel Id)
        //915角色类(ATS_PROF_TECH_POSTN) 
        //       6349ATS用户别名
        //       6451电话虚拟显示板0/通用
        //916角色类(ATS_PROF_INFO_POSTN)
        //       6392ATS用户别名
        //       6453电话虚拟显示板0/通用
        private Dictionary<int, Dictionary<int, Dictionary<int, int>>> _adjustRelations = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>()
        {          
            {1, new Dictionary<int, Dictionary<int, int>>(){  //中心小交换
                {1, new Dictionary<int, int>(){{1, 1},{4,77},{750, 3321}}}
            }},          
            {4, new Dictionary<int, Dictionary<int, int>>(){  //车站交换
               {77, new Dictionary<int, int>(){{1, 1},{4,77},{750, 3321}}}
            }},
            {750, new Dictionary<int, Dictionary<int, int>>(){  //用户关联
                {3321, new Dictionary<int, int>(){{1, 1},{4,77},{750, 3321}}}
            }},
            {3, new Dictionary<int, Dictionary<int, int>>(){  //接入点关联到呼叫信息
                {72, new Dictionary<int, int>(){{3,72}}}
            }},
            {913, new Dictionary<int, Dictionary<int, int>>(){  //调度台
                {6318, new Dictionary<int, int>(){{913,6318}}},
                {6449, new Dictionary<int, int>(){{913,6449}}}
            }},
            {914, new Dictionary<int, Dictionary<int, int>>(){  //行调台
                {6311, new Dictionary<int, int>(){{914,6311}}},
                {6316, new Dictionary<int, int>(){{914,6316}}}
            }},
            {915, new Dictionary<int, Dictionary<int, int>>(){  //维护台
                {6349, new Dictionary<int, int>(){{915,6349}}},
                {6451, new Dictionary<int, int>(){{915,6451 }}}
            }},
            {916, new Dictionary<int, Dictionary<int, int>>(){  //信息台
                {6392, new Dictionary<int, int>(){{916,6392}}},
                {6453, new Dictionary<int, int>(){{916,6453 }}}
            }}
        };

        //通讯录和通讯录-通讯录分组类中的电话号码需要用ID=74进行判断 如果等于2、3的话需要将ID=73的参数进行特殊处理进行赋值
        private List<int> SpecialBlock = new List<int>() { 3 };
        #endregion
        #region 类型
        public override int GetLinkType()
        {
            return 2008;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.CBTC;
        }
        #endregion

        public CommonAliasRule() : base()
        {

        }
        /// <summary>
        /// Every path returns null or an empty list, so the rule's effect shows only in the values
        /// and validation states it writes onto parameters. The branch taken depends on the runtime
        /// type of args.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //前提
            if (null == passivityParamBases || null == initiativeParamBases || null == relation
                || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            if (!(args is RowValueChangedArgs))
            {
                return null;
            }
            int BlockId = -1;
            // The query branch reads only the current row from args; the two parameter collections
            // matter only for the precondition above.
            if (args is QueryTableDataArgs)
            {
                try
                {
                    QueryTableDataArgs curArgs = args as QueryTableDataArgs;
                    // Without IncludeSelf there is no current row to rebuild, so nothing changes.
                    if (!curArgs.IncludeSelf)
                    {
                        return new List<ParamBase>();
                    }
                    BlockId = curArgs.GetBlockId();
                    if (!_adjustRelations.ContainsKey(BlockId))
                    {
                        return new List<ParamBase>();
                    }
                    // For block 1, parameter 1 must avoid the values already held in block 1
                    // parameter 1, block 4 parameter 77 and block 750 parameter 3321.
                    foreach (var passivityParam in _adjustRelations[BlockId])
                    {
                        int initiaitiveParamId = passivityParam.Key;    //1
                        // 获取该 passivityParamId在哪些被动块序号下的值      
                        List<BlockData> listBlock = passivityParam.Value.Select(x => x.Key).ToList()
                                                                        .Select(x => BlockDataFactory.Instance.FindBlockData(x, template, false)).ToList();
                        // 获取列表中 被动参数列在op类型、其他块不为空的情况下 所有passiveParam的值的IEnumerable
                        List<string> otherParamValues = GetBlockExistsValues(listBlock, passivityParam.Value, new List<RowItemParam>() { curArgs.CurrentRow }).ToList();
                        // The current row was left out when the existing values were gathered, so
                        // its own old value does not count as taken.
                        ParamBase passivityParamBase = curArgs.CurrentRow.GetParamByParamId(initiaitiveParamId);
                        AdjustValue(passivityParamBase, otherParamValues);

                    }
                    // Call ID handling runs after the alias adjustment.
                    SpecialParamProcess(curArgs.CurrentRow, template);
                }
                catch (Exception)
                {
                }
                // An exception in the loop or in call ID processing, such as a non-numeric call
                // ID, is swallowed. Values already written stay as they are.
                return new List<ParamBase>();
            }

            //设置关联
            if (args is RowValueChangedArgs)
            {
                RowValueChangedArgs curArgs = args as RowValueChangedArgs;
                if (null == curArgs.CurrentParamBase)
                {
                    return null;
                }
                // An unmapped block gives an empty list, while an unmapped parameter gives null.
                BlockId = curArgs.GetBlockId();
                if (!_adjustRelations.ContainsKey(BlockId))
                {
                    return new List<ParamBase>();
                }
                Dictionary<int, int> adjParams;
                if (!_adjustRelations[BlockId].TryGetValue(curArgs.CurrentParamBase.Id, out adjParams))
                {
                    return null;
                }
                // The loop stops at the first failed check, so later blocks are not examined and
                // the parameter keeps that failure's error state.
                foreach (var dict in adjParams)
                {
                    int adjBlocId = dict.Key;
                    int adjParamId = dict.Value;
                    BlockData blockData = BlockDataFactory.Instance.FindBlockData(adjBlocId, template, false);
                    if (!CheckValueAvailable(curArgs.CurrentParamBase, blockData, adjParamId, ControlType.ModifyRow))
                    {
                        break;
                    }
                }
                return null;
            }
            return null;
        }

        #region CheckValue

        
        /// <summary>
        /// A blank value that may not be blank gets GeneralError and false. Otherwise the parameter
        /// is marked OK, and the first row with the same trimmed value but a different UniqueId
        /// decides the result under ModifyRow: ValueDup and false if IsDuplication is set, true if
        /// not. In all other cases the result is true.
        /// </summary>
        private bool CheckValueAvailable(ParamBase paramBase, BlockData block, int paramId, ControlType cType)
        {
            if (string.IsNullOrWhiteSpace(paramBase.Value) && !paramBase.IsAllowValueEmpty)
            {
                paramBase.SetValidateResult(ErrorTypeEnum.GeneralError);
                return false;
            }
            // Setting OK before the scan clears an earlier error whenever the blank check passes.
            paramBase.SetValidateResult(ErrorTypeEnum.OK);
            if (null != block)
            {
                if (null != block.Table)
                {
                    if (null != block.Table.RowParams)
                    {
                        List<RowItemParam> rows = block.Table.RowParams.ToList();
                        for (int k = 0; k < rows.Count; k++)
                        {
                            ParamBase cmpParamBase = rows[k].GetParamByParamId(paramId);
                            // The UniqueId test stops the edited parameter from matching itself.
                            // Trimming makes " A1" and "A1" equal.
                            if (paramBase.Value.Trim() == cmpParamBase.Value.Trim()
                                && paramBase.UniqueId != cmpParamBase.UniqueId)
                            {
                                if (cType == ControlType.ModifyRow)
                                {
                                    if (paramBase.IsDuplication)
                                    {
                                        paramBase.SetValidateResult(ErrorTypeEnum.ValueDup);
                                        return false;
                                    }
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        #endregion
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            return null;
        }


        #region Special
        /// <summary>
        /// 交换机、用户分组线与调度台和用户的动别名是合并在一起共同生成
        /// </summary>
        /// <param name="listBlock"></param>
        /// <param name="newRows"></param>
        /// <returns></returns>
        private IEnumerable<string> GetBlockExistsValues(List<BlockData> listBlock, Dictionary<int, int> dic, ICollection<RowItemParam> newRows = null)
        {
            // Joins the existing values of every block, reading in each one the parameter ID that
            // dic pairs with that block's ID. A block ID missing from dic gets FirstOrDefault's
            // default pair, so parameter 0 is read.
            List<string> values = new List<string>();
            for (int i = 0; i < listBlock.Count; i++)
            {
                BlockData block = listBlock[i];
                int paramId = -1;
                paramId = dic.FirstOrDefault(x => x.Key == block.ID).Value;
                IEnumerable<string> blockResult = GetBlockExistsParamValues(block, paramId, newRows);
                values.AddRange(blockResult);
            }
            return values;
        }


        /// <summary>
        /// A null block or table gives an empty list. Otherwise the query is lazy: rows not in
        /// newRows are read only when the caller enumerates the result, as AddRange does.
        /// </summary>
        private IEnumerable<string> GetBlockExistsParamValues(BlockData block, int paramId, ICollection<RowItemParam> newRows = null)
        {
            if (null == block)
            {
                return new List<string>();
            }
            if (null == block.Table)
            {
                return new List<string>();
            }
            //获取rows
            return from x in block.Table.RowParams where !newRows.Contains(x) select x.GetParamByParamId(paramId) into p select p.Value;
        }

        /// <summary>
        /// Returns false only for a null parameter. A blank value is kept when blank is allowed and
        /// IsDuplication is off. A non-blank value is kept when neither IsDuplication nor
        /// IsIdentity is set. All other cases are rewritten and return true.
        /// </summary>
        private bool AdjustValue(ParamBase paramBase, IEnumerable<string> allExistsValues, bool isBatchAdd = false)
        {
            if (null == paramBase)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(paramBase.Value))
            {
                if (paramBase.IsAllowValueEmpty && !paramBase.IsDuplication)
                {
                    return true;
                }
            }
            else if (!paramBase.IsDuplication && !paramBase.IsIdentity)
            {
                return true;
            }

            // "Station12" gives endSeq 12 and prefix "Station". The prefix is cut by the digit
            // count of the parsed number, so "A007" gives 7 and "A00". A value with no trailing
            // digits, or whose suffix parses to 0, keeps its whole text as the prefix.
            int endSeq = ExtractSeqIndexFrom(paramBase.Value);
            string valueStart = 0 == endSeq ? paramBase.Value
                                            : paramBase.Value.Substring(0, paramBase.Value.Length - endSeq.ToString().Length);


            // Only a batch add resumes from the value's own number. Otherwise numbering restarts
            // at 1, so "Station12" is tried first as "Station1". Every call here passes false.
            if (isBatchAdd)
            {
                GetValidValue(allExistsValues, paramBase, valueStart, endSeq);
            }
            else
            {
                GetValidValue(allExistsValues, paramBase, valueStart);
            }
            return true;
        }

        /// <summary>
        /// Returns 0 when the text has no trailing digits or they overflow an int, since TryParse
        /// leaves index at 0 on failure.
        /// </summary>
        private int ExtractSeqIndexFrom(string title)
        {
            string pattern = @"\d+$";
            Match pMatch = Regex.Matches(title, pattern).Cast<Match>().Select(mac => mac).LastOrDefault();
            int index = 0;

            if (null != pMatch)
            {
                int.TryParse(pMatch.Value, out index);
            }
            return index;
        }

        /// <summary>
        /// The sequence is first moved into the regex range for hex-edited parameters, then moved
        /// past taken values. The result is stored through SetRamValue.
        /// </summary>
        private void GetValidValue(IEnumerable<string> allExistsValues, ParamBase paramBase, string valueStart, int endSeq = 1)
        {
            endSeq = AdjustSeq(paramBase, valueStart, endSeq);
            string newValue = GetValue(paramBase, allExistsValues, valueStart, endSeq);
            paramBase.SetRamValue(newValue, false);
        }

        /// <summary>
        /// Only HexEdit parameters are limited. The value is read as a decimal integer, and its
        /// uppercase hex form must match RegexString, so "15728640" is tested as "F00000". An
        /// unparseable value fails and a missing regex passes.
        /// </summary>
        private bool CheckValueRange(ParamBase paramBase, string value)
        {
            if (paramBase.UiType == ParamUiType.HexEdit)
            {
                int tempValue = -1;
                if (!int.TryParse(value, out tempValue))
                {
                    return false;
                }

                //F00000~FF1FFF（十六进制）交换机故障广播
                //E80000~E81FFF（十六进制）用户板故障广播
                if (string.IsNullOrWhiteSpace(paramBase.RegexString))
                {
                    return true;
                }
                if (!Regex.IsMatch(tempValue.ToString("X"), paramBase.RegexString))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For a HexEdit parameter with a regex whose prefix plus sequence parses as an integer,
        /// both the sequence and that integer are raised by one until the hex form matches. In all
        /// other cases seq is returned unchanged.
        /// </summary>
        private int AdjustSeq(ParamBase paramBase, string valueStart, int seq)
        {
            string newValue = valueStart + seq.ToString();
            if (paramBase.UiType == ParamUiType.HexEdit)
            {
                int tempValue = -1;
                if (!int.TryParse(newValue, out tempValue))
                {
                    return seq;
                }
                if (string.IsNullOrWhiteSpace(paramBase.RegexString))
                {
                    return seq;
                }
                string tempString = tempValue.ToString("X");
                while (!Regex.IsMatch(tempString, paramBase.RegexString))
                {
                    ++seq;
                    ++tempValue;
                    tempString = tempValue.ToString("X");
                }
                return seq;
            }
            return seq;
        }

        /// <summary>
        /// If the candidate is free, it is returned without a range check. Otherwise the number
        /// counts upward to the nearest free value. With existing {"Sta1","Sta2"}, prefix "Sta" and
        /// endSeq 1, the result is "Sta3".
        /// </summary>
        private string GetValue(ParamBase paramBase, IEnumerable<string> existsValues, string valueStart, int endSeq)
        {
            string newValue = valueStart + endSeq.ToString();
            if (!existsValues.Contains(newValue))
            {
                return newValue;
            }
            else
            {
                int startSeq = endSeq;
                newValue = valueStart + (++startSeq).ToString();
                //找到最近的可用值
                while (existsValues.Contains(newValue))
                {
                    newValue = valueStart + (++startSeq).ToString();
                }
                if (CheckValueRange(paramBase, newValue))
                {
                    return newValue;
                }
                else
                {
                    // If that value is out of range, the search restarts at 1 for a value that is
                    // both in range and free. When the counter reaches endSeq, the search stops
                    // and returns prefix plus endSeq, even though that value is taken.
                    startSeq = 1;
                    newValue = valueStart + startSeq.ToString();
                    while (!CheckValueRange(paramBase, newValue) || existsValues.Contains(newValue))
                    {
                        newValue = valueStart + (++startSeq).ToString();
                        if (startSeq >= endSeq)
                        {
                            return newValue = valueStart + endSeq.ToString();
                        }
                    }
                    return newValue;
                }

            }
        }
        #endregion

        #region 特殊处理
        /// <summary>
        /// Block 3 is the only block with a handler.
        /// </summary>
        private void SpecialParamProcess(RowItemParam row, TemplateBase template)
        {
            if (!SpecialBlock.Contains(row.BlockID))
                return;
            //通讯录对话类别为A类 2或3时候 又或者 通讯录分组类  对话类别为分机 2或3时候 ID=73也就是呼集ID需要跟着ID=74（即分机号变化）
            if (row.BlockID == 3)
            {
                ContactSpecialProcess(row, template);
                return;
            }
        }


        #region 针对通讯录与通讯录分组类的处理
        /// <summary>
        /// Parameter 74 is classified by DialService. Private and Group both run call ID
        /// adjustment; any other type leaves the row unchanged.
        /// </summary>
        private void ContactSpecialProcess(RowItemParam row, TemplateBase template)
        {
            //通用分机号范围：0～9000（0表示硬件分机，1～7000 非铃叫表示分机日常通话范围，1～9000 铃叫表示分机铃叫的范围）
            switch (WELRITO.Data.DialService.ConventionalDialExtend.AnalyzingDialIdType(row.GetParamByParamId(74).Value))
            {
                case DialService.DialIdType.Private:
                    //同一类对话下按1来累加
                    PrivateTypeProcess(row, template);
                    break;
                case DialService.DialIdType.Group:
                    GroupTypeProcess(row, template);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds parameter 73 so it is unique among rows that share this row's parameter 74
        /// value. If the result, read as a decimal integer, falls outside 1 to 0xFFFCDF (16776415),
        /// the old value is restored.
        /// </summary>
        private void PrivateTypeProcess(RowItemParam row, TemplateBase template)
        {
            //呼集ID=73
            ParamBase currentParam = row.GetParamByParamId(73);
            string backOldValue = currentParam.Value;
            ContactAdjustCallIDValues(row, template, 74, currentParam);
            // Convert.ToInt32 throws on non-numeric or oversized text. Called from the query
            // branch, the exception is swallowed by that branch's handler.
            int iCallId = Convert.ToInt32(currentParam.Value);
            //范围 1～ FFFCDF
            if (iCallId < 0x00000001 || iCallId > 0x00FFFCDF)
            {
                currentParam.Value = backOldValue;
            }
        }

        /// <summary>
        /// Applies the same adjustment and range restore as PrivateTypeProcess.
        /// </summary>
        private void GroupTypeProcess(RowItemParam row, TemplateBase template)
        {
            //呼集ID=73
            ParamBase currentParam = row.GetParamByParamId(73);
            string backOldValue = currentParam.Value;
            ContactAdjustCallIDValues(row, template, 74, currentParam);
            int iCallId = Convert.ToInt32(currentParam.Value);
            //范围 1～ FFFCDF
            if (iCallId < 0x00000001 || iCallId > 0x00FFFCDF)
            {
                currentParam.Value = backOldValue;
                return;
            }
        }

        /// <summary>
        /// Call IDs are compared only with other rows of this row's block that share its CallTypeID
        /// value. AdjustValue then rewrites the call ID only in the cases where it rewrites any
        /// other parameter.
        /// </summary>
        private void ContactAdjustCallIDValues(RowItemParam row, TemplateBase template, int CallTypeID, ParamBase callIdParam)
        {
            //获取当前块下其他行的呼集ID的值
            List<string> callIdValues = BlockDataFactory.Instance.FindBlockData(row.BlockID, template, false).Table.RowParams
                .Where(x => row != x && x.GetParamByParamId(CallTypeID).Value == row.GetParamByParamId(CallTypeID).Value)
                    .Select(x => x.GetParamByParamId(callIdParam.Id))
                        .Select(x1 => x1.Value).ToList();

            AdjustValue(callIdParam, callIdValues);

        }
        #endregion
        #endregion 特殊处理
    }
}
