/*
 * Keeps the status-message code column of a table block, and one related parameter, within a code
 * range chosen by the template's protocol standard and the value of a driving parameter.
 * CalculateRulePattern runs first and records the change event, which sets the shared flags that
 * both rule overrides read. The parameter rule either fixes codes to 32–126 for the SZ standard or
 * asks the user to confirm a status message change. The block rule acts only for the ZGYD
 * standard: it widens codes to 0–126, or deletes rows outside 0–99 and narrows to 0–99. Both paths
 * end in SetCode, which replaces duplicate or out-of-range codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.Config;
using WELRITO.Data.Language;
using WELRITO.ComplexRule.LinkRuleBase;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using G2CPS.DataManager.Operator;
using DBService.Common.EnumsDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 单位站状态消息添加删除
    /// </summary>
    public class StatusMessageVersionRule : ComlpexRuleBase
    {
        /// <summary>
        /// When false, AppliedPassivityParamRule skips the confirmation prompt;
        /// CalculateRulePattern sets it false when called with a null event.
        /// </summary>
        bool _isNeedSure = true;
        /// <summary>
        /// True when the last change event carried a value different from the parameter's current
        /// one; it lets the block rule run and triggers the confirmation prompt.
        /// </summary>
        bool _modifyStatusMessageList = false;
        /// <summary>
        /// Set true whenever the template's hash code differs from the one seen last, so the block
        /// rule runs on a newly loaded template even without a pending change.
        /// </summary>
        bool _isFirstLoadTemplate = true;
        /// <summary>
        /// Hash code of the template seen on the previous block-rule call, as a string, compared on
        /// each call to detect a different template.
        /// </summary>
        string _oldHashCode = string.Empty;
        /// <summary>
        /// The last non-null change event; its ChangedValue is written back to the parameter when
        /// the user cancels.
        /// </summary>
        ValueChangedArgs eventArg;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.NB;
        }
        public override int GetLinkType()
        {
            return 3005;
        }
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            // A null event turns confirmation off and leaves the previous eventArg and
            // modification flag as they were.
            if (e == null)
            {
                _isNeedSure = false;
                return;
            }
            _isNeedSure = true;
            eventArg = e;
            // Flags a modification only when the proposed value differs from the parameter's
            // present value; an equal value clears the flag.
            _modifyStatusMessageList = e.ChangedValue == e.CurrentParamBase.Value ? false : true;
        }
        private bool IsCancel(ParamBase pb)
        {
            // A null parameter counts as cancelled without showing any message.
            if (pb == null)
            {
                return true;
            }
            // The localized "MessageInfoChanged" text is formatted with the parameter's Chinese or
            // English alias, matching the current UI language.
            string message = string.Format(DotNet.Language.LanguagePackage.FindKey("MessageInfoChanged"), LanguageSetting.CurrentLanguage==Language.CN?pb.AliasCn:pb.AliasEn);
            MessageEventArgs me = new MessageEventArgs(message, MessageTypeEnum.YesNo);
            OnMessageHandler(me);
            // The Yes/No message goes out through OnMessageHandler, and the result is whatever
            // IsCancel the handlers leave on the args.
            return me.IsCancel;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,ICollection<ParamBase> passivityParamBases, ComplexLink relation,CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template=null)
        {
            // Null or empty inputs return null rather than the unchanged collection.
            if (initiativeParamBases==null||passivityParamBases==null||relation==null||!initiativeParamBases.Any()||!passivityParamBases.Any())
            { 
                return null;
            }
            ParamBase pb = initiativeParamBases.FirstOrDefault();
            if (pb == null)
            {
                return initiativeParamBases;
            }
            string NbProtocolStandard = string.Empty;
            if (template!=null)
            {
                // The protocol standard is found from the template's model number; with no
                // template the string stays empty and the else branch is taken.
                NbProtocolStandard = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber).ToString();
            }
            if (template!=null && NbProtocolStandard==SubProductType.SZ.ToString()) 
            {
                ParamBase ref_pb = passivityParamBases.FirstOrDefault();
                if (ref_pb == null)
                {
                    return initiativeParamBases;
                }
                // Limits the first passive parameter to codes 32–126 before the table's codes are
                // checked against the same bounds.
                ref_pb.SetRange("RAM:[32,126],UI:[32,126],Step:1", true);
                ref_pb.ReSetRange();

                int bkId = 0;
                if (relation.PassivityParamCollection.Any())
                {
                    // Uses the block id of the first passive parameter, or 0 when there is none,
                    // to look up the table block.
                    bkId = relation.PassivityParamCollection.FirstOrDefault().BlockId;
                }

                BlockData blockData = BlockDataFactory.Instance.FindBlockData(bkId, template);
                // Caps the table at 95 addable rows, which is the number of codes from 32 to 126
                // inclusive.
                blockData.Table.SetCanAddRowsCount(95);
                int paramId = relation.PassivityBlockCollection[0].ParamId;
                SetCode(32, 126, blockData, paramId);
            }
            else 
            {
                // The prompt is shown only when a real change is pending and confirmation is
                // enabled; the flag is cleared only when the user cancels.
                if (_modifyStatusMessageList && _isNeedSure)
                {
                    if (IsCancel(pb) && eventArg!=null)
                    {
                        _modifyStatusMessageList = false;
                        pb.Value = eventArg.ChangedValue;
                    }
                }
            }
            return initiativeParamBases;
        }

        #region SetCode
        /// <summary>
        /// Walks the column given by paramId in every row and gives each code that is duplicated or
        /// outside [min, max] the lowest code in range not yet used. Example with min 0, max 99 and
        /// codes 5, 5, 200: the first 5 is a duplicate and becomes 0, the second 5 is then unique
        /// and stays, and 200 becomes 1.
        /// </summary>
        private void SetCode(int min, int max, BlockData block, int paramId)
        {
            // Rows without the column yield null entries, which are kept so indexes still match
            // rows but skipped below.
            List<ParamBase> pbList = block.Table.RowParams.Select(p => p.GetParamByParamId(paramId)).ToList();
            List<int> RepeatedCodes = GetCodeList(pbList);
            for (int i = 0; i < pbList.Count; i++)
            {
                ParamBase target = pbList[i];
                {
                    if (target != null)
                    {
                        // Codes are parsed from CurrentValue, so a value that is not an integer
                        // throws here.
                        int pbValue = int.Parse(target.CurrentValue.ToString());

                        if(RepeatedCodes.Count(x => x == pbValue) > 1 || pbValue > max || pbValue < min)
                        {
                            // If every code in range is already used, the loop finds nothing and
                            // the code falls back to min.
                            int newValue = min;
                            for (int k = min; k <= max; k++)
                            {
                                if(!RepeatedCodes.Contains(k))
                                {
                                    newValue = k;
                                    break;
                                }
                            }
                            target.SetUIValue(newValue.ToString());
                        }
                        // The list is read again after each row so later rows are checked against
                        // values as they now stand.
                        RepeatedCodes = GetCodeList(pbList);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the parsed codes of all non-null entries, in row order, duplicates kept so
        /// SetCode can count them.
        /// </summary>
        private List<int> GetCodeList(List<ParamBase> pbList)
        {
            List<int> list = new List<int>();
            foreach (ParamBase target in pbList)
            {
                if (target != null)
                {
                    int pbValue = int.Parse(target.CurrentValue.ToString());
                    list.Add(pbValue);
                }
            }
            return list;
        }

        /// <summary>
        /// 从三期的range更改为二期的，从0至99和从0至126, like this.GroupAddressRange_16_1
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template=null)
        {
            // Unlike the parameter rule, this one also needs a template, since all lookups and the
            // protocol check go through it.
            if (initiativeParamBases==null||passivityBlockDatas==null||relation==null||template==null||!initiativeParamBases.Any()||!passivityBlockDatas.Any())
            {
                return null;
            }

            string s = template.GetHashCode().ToString();
            if (s != _oldHashCode)
            {
                _isFirstLoadTemplate = true;
            }
            _oldHashCode = template.GetHashCode().ToString();

            // With no new template and no pending modification, nothing is changed and null is
            // returned.
            if (!_isFirstLoadTemplate && !_modifyStatusMessageList)
            {
                _isFirstLoadTemplate = false;
                return null;
            }

            BlockData blockData = passivityBlockDatas.FirstOrDefault();
            if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null)
            {
                return null;
            }

            ParamBase ref_pb = initiativeParamBases.FirstOrDefault();
            SubProductType nbPortocolStandrd = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber);
            //单位站状态消息--描述:协议标准,只在中国移动的情况下有联动
            if (nbPortocolStandrd == SubProductType.ZGYD)
            {
                // Value "0" widens both the single parameter and the code column to 0–126 and
                // keeps every existing row.
                if (ref_pb.Value == "0")
                {
                    int paramId = relation.PassivityBlockCollection[0].ParamId;
                    string range = "RAM:[0,126],UI:[0,126],Step:1";
                    int dixierbaoliuParamId = relation.PassivityParamCollection.FirstOrDefault().ParamId;
                    ParamBase dixieParam = TemplateExtension.FindParamBase(template, new List<int>() { dixierbaoliuParamId }).FirstOrDefault();
                    if (dixieParam == null)
                    {
                        return passivityBlockDatas;
                    }
                    dixieParam.SetRange(range, true);
                    // A current value that fails the new range check is reset to 0 through the UI
                    // value.
                    if (!dixieParam.CheckRamValue(dixieParam.Value))
                    {
                        dixieParam.UiValue = "0";
                    }
                    dixieParam.ReSetRange();
                    //对单位站状态信息进行更改重新设定范围
                    foreach (RowItemParam rowparam in blockData.Table.RowParams)
                    {
                        ParamBase itemPb = rowparam.GetParamByParamId(paramId);
                        if (itemPb != null)
                        {
                            itemPb.SetRange(range, true);
                            itemPb.ReSetRange();
                        }
                    }
                    BlockData tableBlockData = BlockDataFactory.Instance.FindBlockData(blockData.ID, template);
                    // Passes null rather than a row count, unlike the caps of 95 and 100 set
                    // elsewhere.
                    tableBlockData.Table.SetCanAddRowsCount(null);
                    SetCode(0, 126, tableBlockData, paramId);
                }
                else if (ref_pb.Value == "1")
                {
                    try
                    {
                        int statusMsgCodeParamId = relation.PassivityBlockCollection[0].ParamId;

                        // Rows to drop are gathered first and deleted afterwards, so the row list
                        // is not changed while it is being enumerated.
                        List<RowItemParam> deleted_rows = new List<RowItemParam>();
                        foreach (RowItemParam rowparam in blockData.Table.RowParams)
                        {
                            ParamBase deleteStatusMessageParam = rowparam.GetParamByParamId(statusMsgCodeParamId);
                            if (deleteStatusMessageParam != null)
                            {
                                int statusMessageCode = int.Parse(deleteStatusMessageParam.CurrentValue.ToString());
                                // Codes outside 0–99 cannot fit the narrower range, so their rows
                                // are removed instead of being renumbered.
                                if (statusMessageCode < 0 || statusMessageCode > 99)
                                {
                                    deleted_rows.Add(rowparam);
                                }
                            }
                        }

                        foreach (RowItemParam rowparam in deleted_rows)
                        {
                            // The index is looked up again for each row because every deletion
                            // shifts the rows that follow it.
                            int rowIndex = blockData.Table.RowParams.IndexOf(rowparam);
                            // Related list blocks are updated with the index before the row itself
                            // is deleted from the table.
                            DeleteComplexData(template, blockData.Table, rowIndex);
                            blockData.Table.DeleteRow(rowIndex);
                        }

                        string range = "RAM:[0,99],UI:[0,99],Step:1";

                        int dixierbaoliuParamId = relation.PassivityParamCollection.FirstOrDefault().ParamId;
                        ParamBase dixieParam = TemplateExtension.FindParamBase(template, new List<int>() { dixierbaoliuParamId }).FirstOrDefault();
                        if (dixieParam == null)
                        {
                            return passivityBlockDatas;
                        }
                        dixieParam.SetRange(range, true);
                        if (!dixieParam.CheckRamValue(dixieParam.Value))
                        {
                            dixieParam.UiValue = "0";
                        }
                        dixieParam.ReSetRange();

                        int paramId = relation.PassivityBlockCollection[0].ParamId;


                        //对单位站状态信息进行更改重新设定范围
                        foreach (RowItemParam rowparam in blockData.Table.RowParams)
                        {
                            ParamBase itemPb = rowparam.GetParamByParamId(paramId);
                            if (itemPb != null)
                            {
                                itemPb.SetRange(range, true);
                                itemPb.ReSetRange();
                            }
                        }
                        BlockData tableBlockData = BlockDataFactory.Instance.FindBlockData(blockData.ID, template);
                        // Caps the table at 100 rows, one for each code from 0 to 99.
                        tableBlockData.Table.SetCanAddRowsCount(100);
                        SetCode(0, 99, tableBlockData, paramId);
                    }
                    catch (Exception e)
                    {
                        DotNet.Log4Net.LogBuilder.Logger.Error("Link Error " + e.ToString());
                        return passivityBlockDatas;
                    }
                }
                else if (ref_pb.Value == "2")
                {
                    int statusMsgCodeParamId = relation.PassivityBlockCollection[0].ParamId;

                    List<RowItemParam> deleted_rows = new List<RowItemParam>();
                    foreach (RowItemParam rowparam in blockData.Table.RowParams)
                    {
                        ParamBase deleteStatusMessageParam = rowparam.GetParamByParamId(statusMsgCodeParamId);
                        if (deleteStatusMessageParam != null)
                        {
                            // An unparsable code here throws to the caller, since this branch has
                            // no try block.
                            int statusMessageCode = int.Parse(deleteStatusMessageParam.CurrentValue.ToString());
                            if (statusMessageCode < 0 || statusMessageCode > 99)
                            {
                                deleted_rows.Add(rowparam);
                            }
                        }
                    }

                    foreach (RowItemParam rowparam in deleted_rows)
                    {
                        int rowIndex = blockData.Table.RowParams.IndexOf(rowparam);
                        DeleteComplexData(template, blockData.Table, rowIndex);
                        blockData.Table.DeleteRow(rowIndex);
                    }

                    string range = "RAM:[0,99],UI:[0,99],Step:1";

                    int dixierbaoliuParamId = relation.PassivityParamCollection.FirstOrDefault().ParamId;
                    ParamBase dixieParam = TemplateExtension.FindParamBase(template, new List<int>() { dixierbaoliuParamId }).FirstOrDefault();
                    if (dixieParam == null)
                    {
                        return passivityBlockDatas;
                    }
                    dixieParam.SetRange(range, true);
                    if (!dixieParam.CheckRamValue(dixieParam.Value))
                    {
                        dixieParam.UiValue = "0";
                    }
                    dixieParam.ReSetRange();

                    int paramId = relation.PassivityBlockCollection[0].ParamId;

                    foreach (RowItemParam rowparam in blockData.Table.RowParams)
                    {
                        ParamBase itemPb = rowparam.GetParamByParamId(paramId);
                        if (itemPb != null)
                        {
                            itemPb.SetRange(range, true);
                            itemPb.ReSetRange();
                        }
                    }

                    BlockData tableBlockData = BlockDataFactory.Instance.FindBlockData(blockData.ID, template);
                    tableBlockData.Table.SetCanAddRowsCount(100);
                    SetCode(0, 99, tableBlockData, paramId);
                }
            }
            // Any other protocol standard, or a driving value other than 0, 1 or 2, returns the
            // blocks unchanged.
            return passivityBlockDatas;
        }
        private void DeleteComplexData(TemplateBase CurrentTemplate, TableParam CurrentTableParam, int deleteRowIndex)
        {
            // Finds the one-dimensional blocks related to this table; only list and list-row
            // blocks are adjusted.
            List<int> parent_blockList = ComplexRelateAdapter.Instance.GetRelated1D_BlockId(CurrentTableParam.BlockID);
            foreach (int blockId in parent_blockList)
            {
                BlockData parent_block = BlockDataFactory.Instance.FindBlockData(blockId, CurrentTemplate);
                if (parent_block != null)
                {
                    if (parent_block.BlockType == BlockType.ListBlock || parent_block.BlockType == BlockType.ListRowBlock)
                    {
                        DeleteOneDimenComplexLink(parent_block, deleteRowIndex);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Each row of the list block holds a row index into the deleted-from table; entries equal
        /// to the deleted index are removed and larger ones are lowered by one. Example, deleting
        /// row 2: 1 stays, 2 is removed, 3 becomes 2 and 5 becomes 4.
        /// </summary>
        private void DeleteOneDimenComplexLink(BlockData block, int deleteRowIndex)
        {
            if (block.Table == null || block.Table.RowParams == null || block.Table.RowParams.Count <= 0)
            {
                return;
            }

            int paramId = ComplexRelateAdapter.Instance.Get2DBlockIndex_ParamId(block.ID);
            // A result of -1 means the block has no index column, and nothing is changed.
            if (paramId == -1)
            {
                return;
            }

            for (int i = 0; i < block.Table.RowParams.Count; i++)
            {
                RowItemParam row = block.Table.RowParams[i];
                if (row != null)
                {
                    ParamBase param2d = row.GetParamByParamId(paramId);
                    if (param2d != null)
                    {
                        if (param2d.Value == deleteRowIndex.ToString())
                        {
                            block.Table.RowParams.RemoveAt(i);
                            // Steps back after RemoveAt so the row that moved into position i is
                            // not skipped.
                            i--;
                        }

                        else if (int.Parse(param2d.Value) > deleteRowIndex)
                        {
                            param2d.SetRamValue((int.Parse(param2d.Value) - 1).ToString());
                        }
                    }
                }
            }
        }
        #endregion
    }
}
