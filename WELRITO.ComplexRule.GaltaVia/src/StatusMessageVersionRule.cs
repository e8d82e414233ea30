/*
 * Keeps a status-message code table consistent with a version parameter: it adjusts the allowed
 * code range and the row limit, and it renumbers codes that are duplicated or out of range.
 * CalculateRulePattern stores the change event and whether the value really changed.
 * AppliedPassivityParamRule then either fixes the range to 32..126 for Milefen_Edu templates, or
 * asks the user to confirm the change through the base message handler. AppliedPassivityBlockRule
 * handles OPU1D templates by version value "0", "1" or "2": it sets ranges and row limits, deletes
 * rows with codes above 99 along with the linked 1D rows, and renumbers the codes. The flags set
 * in CalculateRulePattern are read by both applied rules, so it needs to run before them for a
 * change to be seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using WELRITO.Data.Language;
using DotNet.Language;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 状态消息版本联动类
    /// 
    ///     根据状态消息版本修改编码范围：
    ///             Ram是[0-126],UI[0-126]
    ///             Ram是[0-99],UI[0-99]（删除超出范围的行）
    ///     重复或超出范围的编码改为未使用的编码
    /// </summary>
    public class StatusMessageVersionRule : ComlpexRuleBase
    {
        /// <summary>
        /// Cleared when CalculateRulePattern receives a null event, which stops
        /// AppliedPassivityParamRule from prompting the user.
        /// </summary>
        bool _isNeedSure = true;
        /// <summary>
        /// Set to true whenever a new template hash is seen; together with _modifyStatusMessageList
        /// it decides whether AppliedPassivityBlockRule does any work.
        /// </summary>
        bool _isFirstLoadTemplate = true;
        /// <summary>
        /// Hash string of the template seen on the previous AppliedPassivityBlockRule call, used to
        /// detect that a different template is now being processed.
        /// </summary>
        string _oldHashCode = string.Empty;

        /// <summary>
        /// 修改状态消息列表
        /// </summary>
        bool _modifyStatusMessageList;

        /// <summary>
        /// Last event kept from CalculateRulePattern; when the user cancels, its ChangedValue is
        /// written back into the initiating parameter.
        /// </summary>
        CommonBase.BaseDefine.ValueChangedArgs eventArg;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        public override int GetLinkType()
        {
            return 3005;
        }

        /// <summary>
        /// 判断修改的参数是否是状态消息列表
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="e"></param>
        public override void CalculateRulePattern(WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.ValueChangedArgs e)
        {
            // With no event there is nothing to confirm, so the prompt is disabled and the
            // previous modify flag is left as it was.
            if (e == null)
            {
                _isNeedSure = false;
                return;
            }
            _isNeedSure = true;
            this.eventArg = e;
            // True only when the reported changed value differs from the parameter's stored Value;
            // for example, ChangedValue "1" against Value "0" gives true, and "0" against "0"
            // gives false.
            this._modifyStatusMessageList = e.ChangedValue == e.CurrentParamBase.Value ? false : true;
        }

        /// <summary>
        /// Builds a localized prompt naming the parameter, raises it through the base message
        /// handler and returns whatever IsCancel the handler left on the args; a null parameter
        /// counts as cancelled.
        /// </summary>
        private bool IsCancel(ParamBase pb)
        {
            if (pb==null)
            {
                return true;
            }
            // The alias is chosen to match the current UI language, and the format string comes
            // from the "MessageInfoChanged" language key.
            string info = string.Format(LanguagePackage.FindKey("MessageInfoChanged"),
                LanguageSetting.CurrentLanguage == LanguageCN.CN ? pb.AliasCn : pb.AliasEn);
                
            var ma = new MessageEventArgs(info);
            base.OnMessageHandler(ma);
            return ma.IsCancel;
        }
    

        /// <summary>
        /// Handles the version parameter itself: it either applies the fixed Milefen_Edu range or
        /// runs the confirm-or-restore prompt, and in every non-null path it returns the initiating
        /// collection.
        /// </summary>
        protected override ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // Null or empty input returns null rather than the input collection, unlike the later
            // exits.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            ParamBase init;
            init = initiativeParamBases.FirstOrDefault();

            if (init == null)
            {
                return initiativeParamBases;
            }
            string subProductTypeName = string.Empty;
            if (template != null)
            {
                // The model number is mapped to a sub product type, and its name is compared as a
                // string on the next line.
                subProductTypeName = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber).ToString();
            }
            // Milefen_Edu templates always get codes 32..126 whatever the version value is, and no
            // confirmation is asked.
            if (template != null && subProductTypeName == SubProductType.Milefen_Edu.ToString())
            {
                ParamBase pb = passivityParamBases.FirstOrDefault();
                if (pb == null)
                {
                    return initiativeParamBases;
                }
                pb.SetRange("RAM:[32,126],UI:[32,126],Step:1", true);
                pb.ReSetRange();
                // Block id of the first passive parameter, or 0 when there is none; FindBlockData
                // uses it to look up the table in the template.
                int paramId1 = 0;
                if (relation.PassivityParamCollection.Any())
                {
                    paramId1 = relation.PassivityParamCollection.FirstOrDefault().BlockId;
                }
                BlockData block = BlockDataFactory.Instance.FindBlockData(paramId1, template);
                // 95 rows equals the number of codes in 32..126 inclusive (126 - 32 + 1), so every
                // row can hold a distinct code.
                block.Table.SetCanAddRowsCount(95);
                // The ParamId of the first passive block entry identifies the code column within
                // each row.
                int paramId = relation.PassivityBlockCollection[0].ParamId;
                SetCode(32, 126, block, paramId);
            }
            else
            {
                // The prompt is shown only when the version value really changed and the rule was
                // triggered with an event.
                if (_modifyStatusMessageList && _isNeedSure)
                {
                    ///当状态消息版本修改是，弹框提示用户确认需改动。确认则进行联动。否则，状态消息版本还原为未更改前。              

                    if (IsCancel(init) && eventArg != null)
                    {
                        _modifyStatusMessageList = false;
                        // On cancel, the initiating parameter's Value is set to the event's
                        // ChangedValue and the modify flag is cleared, so the block rule can skip
                        // its work.
                        init.Value = eventArg.ChangedValue;
                        return initiativeParamBases;
                    }
                }
            }
            return initiativeParamBases;
        }

        /// <summary>
        /// Walks the rows in order; any row whose code is duplicated or outside [min, max] gets the
        /// lowest code in that range not found in the current list. For example, with min 0 and
        /// codes [3, 3, 5], the first row's 3 is counted twice, so that row gets 0.
        /// </summary>
        private void SetCode(int min, int max, BlockData block, int paramId)
        {
            var paramList = block.Table.RowParams.Select(p => p.GetParamByParamId(paramId)).ToList();
            var codeList = GetCodeList(paramList);
            for (int i = 0; i < paramList.Count; i++)
            {
                var pb = paramList[i];
                if (pb != null)
                {
                    int value;
                    // CurrentValue must parse as an int; a non-numeric value throws a
                    // FormatException.
                    value = int.Parse(pb.CurrentValue.ToString());
                    if (codeList.Count(x => x == value) > 1 || value > max || value < min)
                    {
                        // If every code in the range is already taken, the row falls back to min.
                        int code = min;
                        for (int j = min; j <= max; j++)
                        {
                            if (!codeList.Contains(j))
                            {
                                code = j;
                                break;
                            }
                        }
                        pb.SetUIValue(code.ToString());
                    }
                    // The list is rebuilt after each row so later rows are checked against the
                    // codes as they now stand.
                    codeList = GetCodeList(paramList);
                }

            }
        }

        /// <summary>
        /// Collects the current codes of the non-null parameters in row order; null entries are
        /// skipped, so the positions may not match paramList.
        /// </summary>
        private List<int> GetCodeList(List<ParamBase> pbList)
        {
            var codeList = new List<int>();
            foreach (var pb in pbList)
            {
                if (pb != null)
                {
                    int value;
                    value = int.Parse(pb.CurrentValue.ToString());
                    codeList.Add(value);
                }
            }
            return codeList;
        }

        /// <summary>
        /// Adjusts the code table rows to the version value for OPU1D templates and returns the
        /// passive blocks; invalid or missing input returns null.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || template == null
                || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            
            //判断是否是加载项目
            if (template.GetHashCode().ToString() != _oldHashCode)
            {
                _isFirstLoadTemplate = true;
            }
            _oldHashCode = template.GetHashCode().ToString();
            // Nothing is done when the template is unchanged and the version value did not change.
            if (_isFirstLoadTemplate==false &&_modifyStatusMessageList == false)
            {
                _isFirstLoadTemplate = false;
                return null;
            }

            BlockData passivity = passivityBlockDatas.FirstOrDefault();
            if (passivity == null || passivity.Table == null || passivity.Table.RowParams == null)
            {
                return null;
            }
            ParamBase init = initiativeParamBases.FirstOrDefault();
            // Only OPU1D templates get the version-dependent table changes; other types return the
            // blocks untouched.
            if (ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber) == SubProductType.OPU1D)
            {
                // Version "0" allows codes 0..126, passes null as the row count and deletes no
                // rows.
                if (init.Value == "0")
                {
                    int paramId = relation.PassivityBlockCollection[0].ParamId;
                    string range = "RAM:[0,126],UI:[0,126],Step:1";
                    int paramId1 = relation.PassivityParamCollection.FirstOrDefault().ParamId;
                    ParamBase pb = template.FindParamBase(new List<int>() { paramId1 }).FirstOrDefault();
                    if (pb == null)
                    {
                        return passivityBlockDatas;
                    }
                    pb.SetRange(range);
                    // If the single passive parameter's value fails the RAM check under the new
                    // range, its UI value is reset to "0".
                    if (!pb.CheckRamValue(pb.Value))
                    {
                        pb.UiValue = "0";
                    }
                    pb.ReSetRange();

                    // Every row's code parameter receives the same range as the single parameter.
                    foreach (var row in passivity.Table.RowParams)
                    {
                        var pb2 = row.GetParamByParamId(paramId);
                        if (pb2 != null)
                        {
                            pb2.SetRange(range);
                            pb2.ReSetRange();
                        }
                    }
                    BlockData block = BlockDataFactory.Instance.FindBlockData(passivity.ID, template);
                    
                    block.Table.SetCanAddRowsCount(null);
                    SetCode(0, 126, block, paramId);
                }
                else if (init.Value == "1")
                {
                    // Version "1" removes rows whose code is outside 0..99 together with their
                    // linked 1D rows, then applies the 0..99 range, a 100-row limit and
                    // renumbering; any exception is logged and the blocks are returned.
                    try
                    {
                        int paramId = relation.PassivityBlockCollection[0].ParamId;
                        // Rows are collected first and deleted afterwards, so RowParams is not
                        // modified while it is being enumerated.
                        List<RowItemParam> deleteRows = new List<RowItemParam>();
                        foreach (var row in passivity.Table.RowParams)
                        {
                            ParamBase pb = row.GetParamByParamId(paramId);
                            if (pb != null)
                            {
                                int value = int.Parse(pb.CurrentValue.ToString());
                                if (value < 0 || value > 99)
                                {
                                    deleteRows.Add(row);
                                }
                            }
                        }
                        foreach (RowItemParam row in deleteRows)
                        {
                            // The index is looked up at deletion time because each earlier
                            // deletion shifts later rows down. DeleteComplexData runs before
                            // DeleteRow so the linked rows are adjusted against the original
                            // position.
                            var deleteRowIndex = passivity.Table.RowParams.IndexOf(row);
                            DeleteComplexData(template, passivity.Table, deleteRowIndex);
                            passivity.Table.DeleteRow(deleteRowIndex);

                        }
                        string range = "RAM:[0,99],UI:[0,99],Step:1";
                        int paramId1 = relation.PassivityParamCollection.FirstOrDefault().ParamId;
                        ParamBase pb1 = template.FindParamBase(new List<int>() { paramId1 }).FirstOrDefault();
                        if (pb1 == null)
                        {
                            return passivityBlockDatas;
                        }
                        pb1.SetRange(range);
                        if (!pb1.CheckRamValue(pb1.Value))
                        {
                            pb1.UiValue = "0";
                        }
                        pb1.ReSetRange();

                        foreach (var row in passivity.Table.RowParams)
                        {
                            var pb2 = row.GetParamByParamId(paramId);
                            if (pb2 != null)
                            {
                                pb2.SetRange(range);
                                pb2.ReSetRange();
                            }
                        }
                        BlockData block = BlockDataFactory.Instance.FindBlockData(passivity.ID, template);
                        // 100 rows matches the 100 codes in 0..99.
                        block.Table.SetCanAddRowsCount(100);
                        SetCode(0, 99, block, paramId);
                    }
                    catch(Exception e)
                    {
                        LogBuilder.Logger.Error("Link Error "+e.ToString());
                        return passivityBlockDatas;
                    }
                }
                else if (init.Value == "2")
                {
                    // Version "2" repeats the version "1" steps, but exceptions thrown here are
                    // not caught and propagate to the caller.
                    int paramId = relation.PassivityBlockCollection[0].ParamId;
                    List<RowItemParam> deleteRows = new List<RowItemParam>();
                    foreach (var row in passivity.Table.RowParams)
                    {
                        ParamBase pb = row.GetParamByParamId(paramId);
                        if (pb != null)
                        {
                            int value = int.Parse(pb.CurrentValue.ToString());
                            if (value < 0 || value > 99)
                            {
                                deleteRows.Add(row);
                            }
                        }
                    }
                    foreach (RowItemParam row in deleteRows)
                    {
                        var deleteRowIndex = passivity.Table.RowParams.IndexOf(row);
                        DeleteComplexData(template, passivity.Table, deleteRowIndex);
                        passivity.Table.DeleteRow(deleteRowIndex);

                    }
                    string range = "RAM:[0,99],UI:[0,99],Step:1";
                    int paramId1 = relation.PassivityParamCollection.FirstOrDefault().ParamId;
                    ParamBase pb1 = template.FindParamBase(new List<int>() { paramId1 }).FirstOrDefault();
                    if (pb1 == null)
                    {
                        return passivityBlockDatas;
                    }
                    pb1.SetRange(range);
                    if (!pb1.CheckRamValue(pb1.Value))
                    {
                        pb1.UiValue = "0";
                    }
                    pb1.ReSetRange();

                    foreach (var row in passivity.Table.RowParams)
                    {
                        var pb2 = row.GetParamByParamId(paramId);
                        if (pb2 != null)
                        {
                            pb2.SetRange(range);
                            pb2.ReSetRange();
                        }
                    }
                    BlockData block = BlockDataFactory.Instance.FindBlockData(passivity.ID, template);
                    block.Table.SetCanAddRowsCount(100);
                    SetCode(0, 99, block, paramId);
                }
            }

            return passivityBlockDatas;
        }



        /// <summary>
        /// Finds every block related to the table's block; only one-dimensional and 1D reference
        /// blocks have their row references updated, and blocks that cannot be found are skipped.
        /// </summary>
        private void DeleteComplexData(TemplateBase CurrentTemplate, TableParam CurrentTableParam, int deleteRowIndex)
        {
            List<int> relatedBlocks = ComplexRelateAdapter.Instance.GetRelated1D_BlockId(CurrentTableParam.BlockID, false);
            foreach (int blockId in relatedBlocks)
            {
                BlockData relateBlockData = BlockDataFactory.Instance.FindBlockData(blockId, CurrentTemplate, false);
                if (relateBlockData != null)
                {
                    if (relateBlockData.BlockType == DBService.Common.EnumsDefine.BlockType.OneDimen|| relateBlockData.BlockType == DBService.Common.EnumsDefine.BlockType.OneDimenReferenceTable)
                    {
                        DeleteOneDimenComplexLink(relateBlockData, deleteRowIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 删除1D或者1D参照复杂关系（联动块是1D块或者1D参照）
        /// </summary>
        /// <param name="block"></param>
        /// <param name="deleteRowIndex"></param>
        private void DeleteOneDimenComplexLink(BlockData block, int deleteRowIndex)
        {
            if (block.Table == null || block.Table.RowParams == null || block.Table.RowParams.Count <= 0)
            {
                return;
            }
            // The returned value is used as the param id of the column that stores a row index; -1
            // means there is no such column, so nothing changes.
            int complexParamIndex = ComplexRelateAdapter.Instance.Get2DBlockIndex_ParamId(block.ID);
            if (complexParamIndex == -1)
            {
                return;
            }

            for (int j = 0; j < block.Table.RowParams.Count; j++)
            {
                RowItemParam rowParam = block.Table.RowParams[j];
                if (rowParam != null)
                {
                    ParamBase pb = rowParam.GetParamByParamId(complexParamIndex);
                    if (pb != null)
                    {
                        // A row that points at the deleted index is removed, and j steps back so
                        // the row that moves into position j is not skipped.
                        if (pb.Value == deleteRowIndex.ToString())
                        {
                            block.Table.RowParams.RemoveAt(j);
                            j--;
                        }
                        else if (int.Parse(pb.Value) > deleteRowIndex)
                        {
                            pb.SetRamValue((int.Parse(pb.Value) - 1).ToString(), false);
                        }
                    }
                }

            }
        }
    }
}
