/*
 * Refreshes the passive side of a parameter linkage when the initiative side changes.
 * AppliedPassivityParamRule first rejects missing or empty input. It then uses the event type to
 * decide whether the change touches an initiative block, and if so calls InitAndUpdate, which
 * builds one choice list from the initiative 2D table and an index column and gives it to passive
 * positions 0 and 1. A copy from an embedded source instead resets passive positions 2 and 3 and
 * writes the index-column position of a passive value into position 5. Every position is found by
 * its Index in the relation's collections, so the relation must define each one used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using System.Collections;
using DotNet.Language;


namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Linkage rule for IXSANIX. It fills the two passive selection fields from group tables referenced
    /// by the initiative table. On a copy from an embedded device, it resets the group fields and
    /// recomputes the called-position index.
    /// </summary>
    public class OnBBNBSubgroupRule : ComlpexRuleBase
    {

        /// <summary>
        /// Marks "no selection": it is the key of the localized "None" choice and replaces any
        /// passive value that does not parse as an integer.
        /// </summary>
        private readonly int _noneValue = -1;
        /// <summary>
        /// 获取当前规则是针对哪个产品打包的规则
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// 返回多节点联动规则类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2501;
        }

        /// <summary>
        /// 被动方应用函数规则
        /// </summary>
        /// <param name="initiativeParamBases">主动方参数</param>
        /// <param name="passivityParamBases">被动方参数</param>
        /// <param name="relation">联动关系</param>
        /// <param name="args">变更参数(若args为空，则根据主动方参数状态修改被动方)</param>
        /// <param name="template">模板</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases
            , ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null here means no passive update at all, unlike the normal path, which returns the
            // passive collection it was given.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;
            //3.新构造或者打开
            if (args == null)
            {
                // With no args the rule runs on build or open; afterwards no type test below
                // matches and the last branch needs non-null args, so control reaches the return.
                InitAndUpdate(initiativeParamBases, passivityParamBases, relation, template);
            }
            if (args is ValueChangedArgs)
            {
                ValueChangedArgs pargs = args as ValueChangedArgs;
                // Only a change to the initiative parameter at position 0 rebuilds the lists;
                // FirstOrDefault(...).ParamId relies on the relation defining that position.
                if (pargs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId))//active.BBNBId
                {
                    InitAndUpdate(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if (args is RowChangedArgs)
            {
                RowChangedArgs brgs = args as RowChangedArgs;
                // Row content edits count only when they occur in the block of initiative position
                // 0.
                if (brgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).BlockId))//active.TableId
                {
                    InitAndUpdate(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if (args is AddTableArgs || args is DeleteTableArgs || args is BatchDeleteTableArgs)
            {
                dynamic pargs = (dynamic)args;
                // dynamic reads CurrentTable2dParam from whichever of the three table-event types
                // arrived, and compares it with the block of position 0.
                if (pargs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).BlockId))//active.TableId
                {
                    InitAndUpdate(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if (args is AddRowArgs || args is DeleteRowArgs || args is BatchAddRowArgs || args is BatchDeleteRowArgs)
            {
                dynamic pargs = (dynamic)args;
                // Row adds and deletes are matched against position 1's block, whose rows supply
                // the index column, because they change that column's length and contents.
                if (pargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))//active.TableId
                {
                    InitAndUpdate(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if (args != null && args.Source == UpdateSource.CopyFromEmbedded)
            {
                //被动方参数采用绝对定位
                //被动方DID
                //DID  TypeEnum=1
                //被动方组结构
                //BPSGANI= TypeEnum=2
                //被调本机的组号索引
                //CGLBI   TypeEnum=3
                //被调本机序号
                //CLBJXH  TypeEnum=4
                //被叫位置码
                //BJWZM   TypeEnum=5
                //主被叫关系
                //ZBJGX    TypeEnum=6
                //被动方的组结构置为0
                var subgroupstruct = passivityParamBases.FirstOrDefault((u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId));//2
                // Parameter values are strings, so the reset writes "0" rather than an integer.
                subgroupstruct.Value = "0";
                //被调本机的组号索引置为0
                var subgroupindex = passivityParamBases.FirstOrDefault((u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId));//3
                subgroupindex.Value = "0";
                var calledlid = passivityParamBases.FirstOrDefault((u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId));//5
                var calltyeid = passivityParamBases.FirstOrDefault((u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId));//6
                var subdeviceid = passivityParamBases.FirstOrDefault((u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId));//0
                var subgroupstructid = passivityParamBases.FirstOrDefault((u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));//1
                //遍历出该表中组号对应的，物理地址的属性值索引
                BlockData blockdata = BlockDataFactory.Instance.FindBlockData(
                        relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
                // indexlist keeps the position-1 value of each row, in row order; rows without
                // that parameter are skipped, so a list position need not equal a row number.
                TableParam pt = blockdata.Table;
                List<string> indexlist = new List<string>();
                pt.RowParams.ToList().ForEach(r =>
                {
                    ParamBase pb = r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).ParamId);
                    if (pb != null)
                    {
                        indexlist.Add(pb.Value);
                    }
                });
                var key = passivityParamBases.FirstOrDefault((u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId));//4
                // The position-4 value chooses the lookup: "3" looks up the position-0 value and
                // "2" the position-1 value. Any other value leaves positions 5 and 6 untouched.
                if (key.Value == "3")//0表示何地呼何地//2表示群组//3表示本地呼本地     
                {
                    //本地呼本地
                    calledlid.Value = indexlist.IndexOf(subdeviceid.Value).ToString();
                    // Example: with indexlist ["4","7","9"] and a position-0 value of "7",
                    // position 5 becomes "1". A value that is not in the list gives IndexOf -1,
                    // which is stored as "-1".
                    calltyeid.Value = "0";
                }
                else if (key.Value == "2")
                {
                    //群组
                    calledlid.Value = indexlist.IndexOf(subgroupstructid.Value).ToString();
                    calltyeid.Value = "0";
                }
            }
            return passivityParamBases;
        }

        /// <summary>
        /// Rebuilds the shared choice list and reapplies it, with each current value normalized, to
        /// passive positions 0 and 1.
        /// </summary>
        private void InitAndUpdate(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
               ComplexLink relation, TemplateBase template)
        {
            // Position 0's block provides the 2D table whose sub-tables become choices; position
            // 1's block provides the rows read into indexlist.
            BlockData bdata = BlockDataFactory.Instance.FindBlockData(
                    relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);

            Table2dParam p2 = bdata.Table2D;
            BlockData bdataT = BlockDataFactory.Instance.FindBlockData(
                    relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
            TableParam pt = bdataT.Table;
            List<string> indexlist = new List<string>();
            pt.RowParams.ToList().ForEach(r =>
            {
                ParamBase pb = r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).ParamId);
                if (pb != null)
                {
                    indexlist.Add(pb.Value);
                }
            });

            // Example: with indexlist ["0","2"] and sub-tables A, B and C, the result is {"-1":
            // None, "0": A, "2": C}. Only sub-table positions named in indexlist become choices,
            // keyed by that position as a string.
            Dictionary<string, string> dict_all = new Dictionary<string, string>();
            dict_all.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            for (int i = 0; i < p2.TableParams.Count; i++)
            {
                if (indexlist.Contains(i.ToString()))
                {
                    var tempname = p2.TableParams[i].Name;
                    if (!dict_all.ContainsKey(tempname))
                    {
                        dict_all.Add(i.ToString(), tempname);
                    }
                }
            }
            var param = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            int value = _noneValue;
            // A failed TryParse sets value to 0, so it is set back to -1. For example, "abc"
            // becomes "-1", while "07" is rewritten as "7".
            if (!int.TryParse(param.Value, out value))
            {
                value = _noneValue;
            }
            // The field's range is replaced with the rebuilt dictionary before its normalized
            // value is written back.
            param.SetRange(dict_all, true);
            param.SetRamValue(value.ToString(), false);

            // Position 1 gets the same dictionary and the same parse-or-none normalization as
            // position 0.
            var param2 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            int value2 = _noneValue;
            if (!int.TryParse(param2.Value, out value2))
            {
                value2 = _noneValue;
            }
            param2.SetRange(dict_all, true);
            param2.SetRamValue(value2.ToString(), false);
        }
    }
}
