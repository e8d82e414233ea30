/*
 * Adjusts the call-related parameters of one edited row after a row value changes. The changed
 * parameter is matched against the relation's passive parameters, which are picked by Index 0 to
 * 6, and each branch resets the ranges and values of the flag, call list and call type parameters.
 * Call list choices come from contact rows in another block, or from UI groups when a separate
 * block setting is "1". SetParamRanges is the shared helper that fills the list from contacts and
 * resets the dependent values. All changes are written straight onto the row's parameters, and the
 * method returns an empty list when it has applied them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;

using DotNet.Language;

using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using DBService;
using DBService.DBData;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.OneTouchCallRule
{
    public class OneTouchCallRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20120;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// Returns null and changes nothing when any input is null or empty, when args is not
        /// RowValueChangedArgs, or when the change is a DbLoad. Values read from the database
        /// therefore keep their stored ranges.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            int index = 1;
            if (initiativeParamBases == null || passivityParamBases == null || relation == null)
            {
                return null;
            }

            if (!initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (!(args is RowValueChangedArgs))
            {
                return null;
            }

            var currentArg = args as RowValueChangedArgs;
            if (currentArg.Operate == RowValueChangedOperate.DbLoad)
            {
                return null;
            }

            // Each Index from 0 to 6 must be present in PassivityParamCollection, because .ParamId
            // is read straight from FirstOrDefault.
            var callListId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var callTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var callPttId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var callFlagId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            var callIdId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            var contactCallTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            var cgalsaRexsId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId;
            // Contact rows come from the block of the Index 4 parameter, while the range template
            // comes from the block of Index 0.
            var passiveBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).BlockId;

            var passiveIdParamsRows = new List<RowItemParam>(
                BlockDataFactory.Instance.FindBlockData(passiveBlockId, template).Table.RowParams);
            var myIdBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var myIdBlock = BlockDataFactory.Instance.FindBlockData(myIdBlockId, template);
            var myIdParamsRows = new List<RowItemParam>(myIdBlock.Table.RowParams);

            // Each list begins with one neutral entry: "0" for the call list and "255" for the
            // call type. The dictionaries are built again on every call, so earlier entries never
            // carry over.
            var dicCallList = new Dictionary<string, string>
            {
                { "0",LanguagePackage.FindKey("None") }
            };

            var dicType = new Dictionary<string, string>()
            {
                { "255",LanguagePackage.FindKey("None") }
            };

            // Copies the complete value range of the call type parameter from the template so it
            // can be restored later.
            var dicTypeAll = new Dictionary<string, string>(myIdBlock.Table.DataTemplate
                .GetParamByParamId(callTypeId).CollectionRange.Values);//Type

            ParamBase pbCallFlag = currentArg.CurrentRow.GetParamByParamId(callFlagId);
            ParamBase pbCallList = currentArg.CurrentRow.GetParamByParamId(callListId);
            ParamBase pbCallType = currentArg.CurrentRow.GetParamByParamId(callTypeId);

            if (currentArg.ParamId == callPttId)//一键通使能
            {
                // At "0" the flag is disabled and set to 255, and the list falls back to the None
                // entry alone.
                if (currentArg.CurrentParamBase.Value == "0")
                {
                    pbCallFlag.Enable = false;
                    pbCallFlag.Value = "255";
                }
                else if (currentArg.CurrentParamBase.Value == "1")
                {
                    pbCallFlag.Enable = true;
                    // At "1" the list is filled with contacts whose call type equals the flag's
                    // current value.
                    SetParamRanges(passiveIdParamsRows, pbCallFlag, pbCallList, pbCallType, contactCallTypeId,
                        callIdId, cgalsaRexsId, dicCallList, dicType, dicTypeAll);
                }
                else if (currentArg.CurrentParamBase.Value == "2")
                {
                    pbCallFlag.Value = "255";
                    pbCallFlag.Enable = false;
                    // At "2" the list is filled only when parameter 6651 in block 902 has the
                    // value "1".
                    var openFM = BlockDataFactory.Instance.FindBlockData(902, template).Params.FirstOrDefault(x => x.Id == 6651);
                    if (openFM.Value == "1")
                    {
                        // Follows a fixed path of category, subcategory, page and first group,
                        // keeping each child group whose Chinese name contains the given text.
                        List<DbUiGroup> addUiGroup = UIConfigManager.Instance.GetCategory(1).FirstOrDefault(x => x.NameCn == "常规").ChildCategories.FirstOrDefault(x => x.NameCn == "模拟服务")
                            .ChildCategories.FirstOrDefault(x => x.NameCn == "两音特性").Pages.FirstOrDefault(x => x.NameCn == "两音特性")
                            .Groups[0].ChildGroups.Where(x => x.NameCn.Contains("快捷呼叫")).ToList();
                        if (addUiGroup == null || addUiGroup.Count == 0)
                        {
                            return null;
                        }
                        // Keys are numbered from "1" because "0" is already taken by None. With
                        // two groups the keys are "0", "1" and "2".
                        index = 1;
                        // The display names follow the current language, with Chinese names for
                        // zh-CN and English names otherwise.
                        if (LanguagePackage.CurrentLanguageType == "zh-CN")
                        {
                            var ss = addUiGroup.Select(x => x.NameCn).ToList();
                            ss.ForEach(a =>
                            {
                                dicCallList.Add(index++.ToString(), a);
                            });
                        }
                        else
                        {
                            var ss = addUiGroup.Select(x => x.NameEn).ToList();
                            ss.ForEach(a =>
                            {
                                dicCallList.Add(index++.ToString(), a);
                            });
                        }
                    }
                }
                // Runs after every PTT value. For "1" it overwrites what SetParamRanges chose, so
                // the list ends at "0" and the type at "255" even when 16777215 was selected.
                pbCallList.SetRange(dicCallList, true);
                pbCallList.Value = "0";
                pbCallType.SetRange(dicType, true);
                pbCallType.Value = "255";

            }
            else if (currentArg.ParamId == callFlagId)//DMR呼叫ID标记
            {
                // A changed flag rebuilds the list from the contacts whose call type matches the
                // new flag value.
                SetParamRanges(passiveIdParamsRows, currentArg.CurrentParamBase, pbCallList, pbCallType,
                    contactCallTypeId, callIdId, cgalsaRexsId, dicCallList, dicType, dicTypeAll);

            }
            else if (currentArg.ParamId == callListId)//呼叫列表
            {
                // With None selected, or with PTT at "2", the call type is limited to 255. Any
                // other list choice opens the full type range and starts it at "0".
                if (currentArg.CurrentParamBase.Value == "0" || currentArg.CurrentRow.GetParamByParamId(
                    callPttId).Value == "2")
                {
                    pbCallType.SetRange(dicType, true);
                    pbCallType.Value = "255";
                }
                else
                {
                    pbCallType.SetRange(dicTypeAll, true);
                    pbCallType.Value = "0";
                }
            }

            // An empty list, unlike null, marks the rule as applied. The edits are already stored
            // on the row.
            return new List<ParamBase>();
        }

        /// <summary>
        /// 设置呼叫相关参数的值域
        /// </summary>
        private void SetParamRanges(List<RowItemParam> contactRows, ParamBase contactType,
            ParamBase callList, ParamBase callType, int contactCallTypeId, int callIdId, int cgalsaRexsId,
            Dictionary<string, string> dicCallList, Dictionary<string, string> dicCallType,
            Dictionary<string, string> dicCallTypeAll)
        {
            // Only contacts whose call type equals the flag value become targets. A duplicate ID,
            // or an ID of "0", which is already taken by None, keeps its first entry.
            var existRows = contactRows.Where(x => x.GetParamByParamId(contactCallTypeId).Value == contactType.Value);
            // existRows is a lazy query, so Count() and the foreach each test every contact row
            // again.
            if (existRows != null && existRows.Count() > 0)
            {
                foreach (var row in existRows)
                {
                    var paramId = row.GetParamByParamId(callIdId);
                    var paramName = row.GetParamByParamId(cgalsaRexsId);

                    if (!dicCallList.ContainsKey(paramId.Value))
                    {
                        dicCallList.Add(paramId.Value, paramName.Value);
                    }
                }
            }
            // The list and type are always reset first, to "0" and "255", before the 16777215
            // check.
            callList.SetRange(dicCallList, true);
            callList.Value = "0";
            callType.SetRange(dicCallType, true);
            callType.Value = "255";
            // When a contact ID equals 16777215, that entry is selected and the full call type
            // range opens with "0". Otherwise the selection stays at "0".
            if (dicCallList.ContainsKey("16777215"))//全呼
            {
                callList.Value = "16777215";
                callType.SetRange(dicCallTypeAll, true);
                callType.Value = "0";
            }
        }

    }
}
