/*
 * Reacts to an edit of an existing row by reshaping the choices and values of other parameters in
 * that same row. AppliedPassivityParamRule looks up parameter ids by their index in the relation's
 * passive parameter list and finds two blocks. It then branches on which parameter changed.
 * SetParamRanges fills a call-list dictionary from the rows of one block and applies it. The
 * dictionaries are built fresh on each call and passed by reference, so entries that
 * SetParamRanges adds are still present when the caller applies the same dictionary afterwards.
 */
using System.Linq;
using DotNet.Language;
using DotNet.Log4Net;
using DotNet.Utility;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.DataManager;
using System.Collections.Generic;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.OneTouchCallRule
{
    public class OneTouchCallRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int) LinkRuleType.S_IXSANIX_OneTouchCallRule;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.All;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing or empty inputs end the rule with null, meaning nothing was handled.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (!(args is RowValueChangedArgs))
            {
                return null;
            }

            var arg = args as RowValueChangedArgs;

            // Row additions are ignored; only edits of existing rows are handled.
            if (arg.Operate == RowValueChangedOperate.Add)
            {
                return null;
            }

            // The relation must hold entries at indexes 0 to 6, because each lookup reads ParamId
            // straight from the FirstOrDefault result.
            var callTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var callIdId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var contactTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var callTypeIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            var callIDIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            var cgalsaRexsIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            var cgalsaRexsId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId;
            // The block that owns the index 4 entry supplies the rows that SetParamRanges
            // searches; they are copied into a new list first.
            var blockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).BlockId;
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            var blockRows = new List<RowItemParam>(block.Table.RowParams);

            // The data template of the index 0 entry's block provides the full range of the index
            // 1 parameter, which becomes dicCallTypeAll.
            var contactBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var block1 = BlockDataFactory.Instance.FindBlockData(contactBlockId, template, false);

            // Each dictionary starts with a single None entry. Its key is "0" for the call list
            // and "255" for the other.
            Dictionary<string, string> dicCallList = new Dictionary<string, string>()
                {
                    {"0", LanguagePackage.FindKey("None")}
                };

            var dicContactType = new Dictionary<string, string>()
                {
                    {"255", LanguagePackage.FindKey("None") }
                };

            var dicCallTypeAll = new Dictionary<string, string>(block1.Table.DataTemplate.GetParamByParamId(callIdId).CollectionRange.Values);

            // The variable names do not match the ids used: callTypeParam is the index 3 id,
            // callIdParam is index 0, and cgalsaRexsParam is index 1.
            var callTypeParam = arg.CurrentRow.GetParamByParamId(callTypeIndex);
            var callIdParam = arg.CurrentRow.GetParamByParamId(callTypeId);
            var cgalsaRexsParam = arg.CurrentRow.GetParamByParamId(callIdId);
            if (arg.ParamId == contactTypeId)
            {
                // Value "0" disables the index 3 parameter and resets it to "255".
                if (arg.CurrentParamBase.Value == "0")
                {
                    callTypeParam.Enable = false;
                    callTypeParam.Value = "255";
                }
                else if (arg.CurrentParamBase.Value == "1")
                {
                    callTypeParam.Enable = true;
                    SetParamRanges(blockRows, callTypeParam, callIdParam, cgalsaRexsParam, cgalsaRexsIndex, callIDIndex, cgalsaRexsId,
                                   dicCallList, dicContactType, dicCallTypeAll);
                }
                else if (arg.CurrentParamBase.Value == "2")
                {
                    callTypeParam.Value = "255";
                    callTypeParam.Enable = false;

                    // The numbered list below is built only when parameter 6651 of block 902 holds
                    // "1".
                    var symBlock = BlockDataFactory.Instance.FindBlockData(902, template, false);
                    var synMode = symBlock.Params.FirstOrDefault(x => x.Id == 6651);
                    if (synMode.Value == "1")
                    {
                        // Walks the UI category tree by Chinese names, down to the first group of
                        // a page. It keeps that group's child groups whose Chinese name contains
                        // the given text.
                        var groups = UIConfigManager.Instance.GetCategory(1)
                            .FirstOrDefault(x => x.NameCn == "常规").ChildCategories
                            .FirstOrDefault(x => x.NameCn == "模拟服务").ChildCategories
                            .FirstOrDefault(x => x.NameCn == "两音特性").Pages
                            .FirstOrDefault(x => x.NameCn == "两音特性").Groups[0].ChildGroups
                            .Where(x => x.NameCn.Contains("快捷呼叫")).ToList();

                        if (groups == null || groups.Count == 0)
                        {
                            return null;
                        }

                        // Keys are numbered from "1" in group order. For example, three groups
                        // give "1", "2", "3" after the None entry "0".
                        var num = 1;
                        if (LanguagePackage.CurrentLanguageType == "zh-CN")
                        {
                            groups.Select(x => x.NameCn).ToList().ForEach(x => dicCallList.Add((num++).ToString(), x));
                        }
                        else
                        {
                            groups.Select(x => x.NameEn).ToList().ForEach(x => dicCallList.Add((num++).ToString(), x));
                        }
                    }
                }
                // This runs for every value of the index 2 parameter, including values other than
                // "0", "1" and "2". The call list always ends on "0", and the index 1 parameter
                // always ends on None.
                callIdParam.SetRange(dicCallList, true);
                callIdParam.Value = "0";
                cgalsaRexsParam.SetRange(dicContactType, true);
                cgalsaRexsParam.Value = "255";
            }
            else if (arg.ParamId == callTypeIndex)
            {
                // A change of the index 3 parameter rebuilds the call list from rows matching its
                // new value.
                SetParamRanges(blockRows, arg.CurrentParamBase, callIdParam, cgalsaRexsParam, cgalsaRexsIndex, callIDIndex, cgalsaRexsId, dicCallList, dicContactType, dicCallTypeAll);
            }
            else if (arg.ParamId == callTypeId)
            {
                // The index 1 parameter is limited to None when the call list is "0" or the row's
                // index 2 value is "2". Otherwise it gets the full range, with value "0".
                if (arg.CurrentParamBase.Value == "0" || arg.CurrentRow.GetParamByParamId(contactTypeId).Value == "2")
                {
                    cgalsaRexsParam.SetRange(dicContactType, true);
                    cgalsaRexsParam.Value = "255";
                }
                else
                {
                    cgalsaRexsParam.SetRange(dicCallTypeAll, true);
                    cgalsaRexsParam.Value = "0";
                }
            }
            // An empty list, as opposed to null, marks the change as handled.
            return new List<ParamBase>();
        }

        /// <summary>
        /// Selects contact rows whose contactCallTypeId column equals contactType's value. Each
        /// such row adds a call-list entry: the callIdId column gives the key and the cgalsaRexsId
        /// column gives the label.
        /// </summary>
        private void SetParamRanges(List<RowItemParam> contactRows, ParamBase contactType, ParamBase callList, ParamBase callType, int contactCallTypeId, int callIdId,
                                        int cgalsaRexsId, Dictionary<string, string> dicCallList, Dictionary<string, string> dicCallType, Dictionary<string, string> dicCallTypeAll)
        {
            // The query is deferred, so Count() and the foreach each run it again over
            // contactRows.
            var rowItemParams = contactRows.Where(x => x.GetParamByParamId(contactCallTypeId).Value == contactType.Value);
            if (rowItemParams != null && rowItemParams.Count() > 0)
            {
                foreach (var row in rowItemParams)
                {
                    var param = row.GetParamByParamId(callIdId);
                    var param1 = row.GetParamByParamId(cgalsaRexsId);
                    // Each row's callIdId value becomes a key. A value already present, including
                    // "0" taken by None, keeps its first entry.
                    if (!dicCallList.ContainsKey(param.Value))
                    {
                        dicCallList.Add(param.Value, param1.Value);
                    }
                }
            }
            // Both parameters start from their default entries before the 16777215 check below.
            callList.SetRange(dicCallList, true);
            callList.Value = "0";
            callType.SetRange(dicCallType, true);
            callType.Value = "255";

            // If any matching row added key 16777215, that entry is selected instead. callType
            // then gets the full range with value "0".
            if (dicCallList.ContainsKey(16777215.ToString()))
            {
                callList.Value = 16777215.ToString();
                callType.SetRange(dicCallTypeAll, true);
                callType.Value = "0";
            }
        }
    }
}
