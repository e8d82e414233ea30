/*
 * Limits the call type choices of every row in a tray block to what three permission parameters
 * allow: private call (key 0), group call (key 1) and all call (key 2). Both entry points read the
 * three permissions from the relation's initiative entries by Index. They take the call type
 * parameter id and its block from the passivity entry with Index 0 and get the block data from
 * BlockDataFactory for the given template. They then pass all its rows, plus the table's data
 * template row, to SetCallTypeRange. AppliedPassivityParamRule runs only for value-change events,
 * and AppliedPassivityBlockRule only when args is null. Each returns its passivity input as the
 * affected set, while the changes are made in place on the rows.
 */
namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataManager;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 协议关联规则类（语音业务呼叫类型关联关系）
    /// </summary>
    public class VoiceServiceCallTypeRule : ComlpexRuleBase
    {
        #region ILinkRule成员

        /// <summary>
        /// 获取关联关系的枚举类型
        /// </summary>
        /// <returns>返回关联关系的枚举类型</returns>
        public override int GetLinkType()
        {
            return (int)EnumLinkRule.VoiceServiceCallTypeLink;
        }

        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns>返回产品类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// 被动方参数关联规则函数
        /// </summary>
        /// <param name="initiativeParamBases">主动方参数基类集合</param>
        /// <param name="passivityParamBases">被动方参数基类集合</param>
        /// <param name="relation">协议关联关系类</param>
        /// <param name="args">产生关联的参数变化集合</param>
        /// <param name="template">模板数据</param>
        /// <returns>返回被关联更改的参数基类集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null when any input is missing or empty, or when there is no event.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            // Only value-change events drive this path; nothing else is read from the args.
            ValueChangedArgs curArgs = args as ValueChangedArgs;
            if (curArgs == null)
            {
                return null;
            }

            // Initiative entries with Index 0, 1 and 2 hold the private, group and all call
            // permission parameters.
            ParamBase privateCallTXAdmit = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            ParamBase groupCallTXAdmit = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId);
            ParamBase allCallTXAdmit = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 2).ParamId);
            // The first passivity parameter entry with Index 0 gives both the call type parameter
            // id and the block that holds it.
            int callTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int blockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData template_tray = BlockDataFactory.Instance.FindBlockData(blockId, template);

            //影响的托盘
            List<RowItemParam> digitalRows = new List<RowItemParam>(template_tray.Table.RowParams);
            digitalRows.Add(template_tray.Table.DataTemplate);
            //set callypeRange
            SetCallTypeRange(digitalRows, callTypeId, privateCallTXAdmit, groupCallTXAdmit, allCallTXAdmit);

            // The passivity parameters are returned unchanged as the affected set; the edits were
            // made on the tray rows found above.
            return passivityParamBases;
        }

        /// <summary>
        /// 被动方块数据关联规则函数
        /// </summary>
        /// <param name="initiativeParamBases">主动方参数基类集合</param>
        /// <param name="passivityBlockDatas">被动方块数据基类集合</param>
        /// <param name="relation">协议关联关系类</param>
        /// <param name="args">产生关联的参数变化集合</param>
        /// <param name="template">模板数据</param>
        /// <returns>返回被关联更改的参数基类集合</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Unlike the parameter path, this path runs only when args is null; any event at all
            // ends it with null.
            if (args != null)
            {//topo下发不应进入
                return null;
            }

            ParamBase privateCallTXAdmit = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            ParamBase groupCallTXAdmit = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId);
            ParamBase allCallTXAdmit = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 2).ParamId);
            // Here the call type id and block come from the passivity block entries with Index 0,
            // not from the passivity parameter entries.
            int callTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int blockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData template_tray = BlockDataFactory.Instance.FindBlockData(blockId, template);

            //影响的托盘
            List<RowItemParam> digitalRows = new List<RowItemParam>(template_tray.Table.RowParams);
            digitalRows.Add(template_tray.Table.DataTemplate);
            //set callypeRange
            SetCallTypeRange(digitalRows, callTypeId, privateCallTXAdmit, groupCallTXAdmit, allCallTXAdmit);

            // The passivity blocks are returned unchanged; the edits were made on the rows of the
            // tray block found above.
            return passivityBlockDatas;
        }
        #endregion

        /// <summary>
        /// Each row gets its own copy of its call type range. For each permission, value "1" adds
        /// its key with a localized label if the key is missing, "0" removes the key, and any other
        /// value leaves it. Example: with range {1, 2}, private "1", group "0" and all "1", the
        /// range becomes {0, 2}, so a row whose old value was "1" is reset to "255".
        /// </summary>
        private void SetCallTypeRange(List<RowItemParam> digitalRows, int callTypeId, ParamBase privateCallTXAdmit, ParamBase groupCallTXAdmit, ParamBase allCallTXAdmit)
        {
            foreach (RowItemParam row in digitalRows)
            {
                ParamBase callType = row.GetParamByParamId(callTypeId);
                // The range is edited on a copy and applied to the parameter only through
                // SetRange.
                Dictionary<string, string> range = new Dictionary<string, string>(callType.CollectionRange.Values);
                // The old value is saved before the range changes so that it can be tested against
                // the new range.
                string old_val = callType.Value;
                if (privateCallTXAdmit.Value == "1" && !range.ContainsKey("0"))//私有呼叫权限0.禁止，1.允许
                {
                    range.Add("0", LanguagePackage.FindKey("PrivateCall"));
                }
                else if (privateCallTXAdmit.Value == "0")
                {
                    range.Remove("0");
                }
                if (groupCallTXAdmit.Value == "1" && !range.ContainsKey("1"))//群组呼叫权限
                {
                    range.Add("1", LanguagePackage.FindKey("GroupCall"));
                }
                else if (groupCallTXAdmit.Value == "0")
                {
                    range.Remove("1");
                }
                if (allCallTXAdmit.Value == "1" && !range.ContainsKey("2"))//全呼叫权限
                {
                    range.Add("2", LanguagePackage.FindKey("AllCall"));
                }
                else if (allCallTXAdmit.Value == "0")
                {
                    range.Remove("2");
                }
                // Entries are reordered by their numeric key after the adds and removes, so every
                // key in the range must parse as an integer for Convert.ToInt32.
                range = range.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, x => x.Value);
                callType.SetRange(range);//set callType range
                // 呼叫类型的当前值若不在range中，则设为255
                if (!range.ContainsKey(old_val))
                {
                    callType.Value = "255";
                }
            }
        }
    }
}
