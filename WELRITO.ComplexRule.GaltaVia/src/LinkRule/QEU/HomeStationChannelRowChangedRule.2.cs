/*
 * Rebuilds the allowed values of two linked channel parameters after a row changes in a channel
 * table, for link type 3024 on QEU_SU3000. A mode parameter picks the source table: "0" uses the
 * block named by initiative index 1, "1" uses the block at index 2. The rule acts only on
 * row-changed events from that same block. It collects the distinct non-zero channel numbers in
 * the table. A passive value that is no longer present is reset to "0". Each parameter's range
 * leaves out the channel the other one holds, and "0" (None) stays first. The second parameter is
 * enabled only while the first holds a channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;
using DotNet.Utility;

namespace WELRITO.ComplexRule.LinkRule.QEU
{
    /// <summary>本局频道改变 局规则</summary>
    public class HomeStationChannelRowChangedRule : ComlpexRuleBase
    {
        /// <summary>获取联动规则的产品类型</summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.QEU_SU3000;
        }

        /// <summary>获取联动规则类型</summary>
        public override int GetLinkType()
        {
            return 3024;
        }

        /// <summary>
        /// 被动型：在“资源“改变时,应用联动规则</summary>
        /// <param name="initiativeParamBases">主动方参数集合</param>
        /// <param name="passivityParamBases">被动方参数集合</param>
        /// <param name="relation">联动规则</param>
        /// <param name="args">引发的系统更新类型参数</param>
        /// <param name="template">启动规则来源模组</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Unlike the horn rule, a template is required, because the channel tables are looked
            // up through it.
            if (null == initiativeParamBases || null == passivityParamBases ||
               null == relation || null == template)
            {
                return null;
            }

            // Only row-changed updates are handled; any other source returns null with no change.
            if (null == args || args.Source != UpdateSource.RowChanged)
                return null;

            RowChangedArgs argsc = args as RowChangedArgs;
            // Initiative index 0 is the mode parameter, and indexes 1 and 2 name the two channel
            // tables. These lookups assume the relation defines each index.
            InitiativeParam HuntPlanConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            //找到主动参数的值 
            ParamBase param = initiativeParamBases.FirstOrDefault(x => x.Id == HuntPlanConfig.ParamId);
            //找到本局被动参数的值
            ParamBase passivityParambase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            //找到远端局联动参数
            ParamBase passivityParambase2 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);

            //QEU相关配置信息
            InitiativeParam ChannelInfoInitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var ChannelInfox1 = BlockDataFactory.Instance.FindBlockData(ChannelInfoInitiativeParam.BlockId, template);
            List<RowItemParam> Rx1 = ChannelInfox1.Table.RowParams.ToList();
            InitiativeParam HomeStationChannelInitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var ChannelInfox2 = BlockDataFactory.Instance.FindBlockData(HomeStationChannelInitiativeParam.BlockId, template);
            List<RowItemParam> Rx2 = ChannelInfox2.Table.RowParams.ToList();

            if (null == Rx1 || null == Rx2)
            {
                return null;
            }

            List<string> ChannelNumbow1List = new List<string>();
            List<string> ChannelNumbow2List = new List<string>();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            Dictionary<string, string> dic2 = new Dictionary<string, string>();
            // The localized "None" text is shown for key "0", which means no channel is selected.
            string str = LanguagePackage.FindKey("None");

            if (null == param)
                return null;

            // Mode "1" reads the table at initiative index 2 and ignores changes to any other
            // block.
            if (param.Value.Equals("1"))
            {
                //反向叠加
                if (argsc.GetBlockId() != HomeStationChannelInitiativeParam.BlockId)
                {
                    return null;
                }
                // Each row gives the value of the configured channel column, and both lists start
                // with the same values.
                foreach (var Item in Rx2)
                {
                    ParamBase ChannelNumconfig = Item.GetParamByParamId(HomeStationChannelInitiativeParam.ParamId);
                    ChannelNumbow1List.Add(ChannelNumconfig.Value);
                    ChannelNumbow2List.Add(ChannelNumconfig.Value);
                }



                List<string> ChannelNumModef = ChannelNumbow1List.Where(x => !x.Equals("0")).Distinct().ToList();
                List<string> HomeStationChannTemp = ChannelNumbow2List.Where(x => !x.Equals("0")).Distinct().ToList();
                // This is a string comparison, not a numeric one. For example, table values
                // "3","0","10","3" filter to "3","10" and then sort to "10","3".
                ChannelNumModef.Sort(delegate(string m, string n) { return m.CompareTo(n); });
                HomeStationChannTemp.Sort(delegate(string m, string n) { return m.CompareTo(n); });

                // Removing the first parameter's value checks that it still exists in the table
                // and keeps it out of the second parameter's range. If it is gone, both values
                // reset to "0", because the second depends on the first.
                if (!passivityParambase.Value.Equals("0"))
                {
                    if (!(HomeStationChannTemp.Remove(passivityParambase.Value)))
                    {
                        passivityParambase.Value = "0";
                        passivityParambase2.Value = "0";
                    }
                }
                // The second parameter's value is checked the same way against the other list.
                // Removing it keeps it out of the first parameter's range, so the two cannot
                // choose the same channel.
                if (!passivityParambase2.Value.Equals("0"))
                {
                    if (!(ChannelNumModef.Remove(passivityParambase2.Value)))
                    {
                        passivityParambase2.Value = "0";
                    }
                }

                // "0" is the "None" entry and is added first; a table value of "0" was left out of
                // the lists above, so it does not repeat the key.
                dic.Add("0", str);
                dic2.Add("0", str);
                for (int i = 0; i < ChannelNumModef.Count; i++)
                {
                    dic.Add(ChannelNumModef[i], ChannelNumModef[i].ToString());
                }
                for (int i = 0; i < HomeStationChannTemp.Count; i++)
                {
                    dic2.Add(HomeStationChannTemp[i], HomeStationChannTemp[i].ToString());
                }
                // The first parameter's range comes from the list without the second's value, and
                // the second's range from the list without the first's value.
                passivityParambase.SetRange(dic, true);
                passivityParambase2.SetRange(dic2, true);
            }
            else if (param.Value.Equals("0"))
            {
                // Mode "0" does the same using the table at initiative index 1, and reacts only to
                // changes in that block.
                if (argsc.GetBlockId() != ChannelInfoInitiativeParam.BlockId)
                {
                    return null;
                }
                foreach (var Item in Rx1)
                {
                    ParamBase ChannelNumconfig = Item.GetParamByParamId(ChannelInfoInitiativeParam.ParamId);
                    ChannelNumbow1List.Add(ChannelNumconfig.Value);
                    ChannelNumbow2List.Add(ChannelNumconfig.Value);
                }


                List<string> ChannelNumModef = ChannelNumbow1List.Where(x => !x.Equals("0")).Distinct().ToList();
                List<string> HomeStationChannTemp = ChannelNumbow2List.Where(x => !x.Equals("0")).Distinct().ToList();
                ChannelNumModef.Sort(delegate(string m, string n) { return m.CompareTo(n); });
                HomeStationChannTemp.Sort(delegate(string m, string n) { return m.CompareTo(n); });

                if (!passivityParambase.Value.Equals("0"))
                {
                    if (!(HomeStationChannTemp.Remove(passivityParambase.Value)))
                    {
                        passivityParambase.Value = "0";
                        passivityParambase2.Value = "0";
                    }
                }
                if (!passivityParambase2.Value.Equals("0"))
                {
                    if (!(ChannelNumModef.Remove(passivityParambase2.Value)))
                    {
                        passivityParambase2.Value = "0";
                    }
                }

                dic.Add("0", str);
                dic2.Add("0", str);

                for (int i = 0; i < ChannelNumModef.Count; i++)
                {
                    dic.Add(ChannelNumModef[i], ChannelNumModef[i].ToString());
                }
                for (int i = 0; i < HomeStationChannTemp.Count; i++)
                {
                    dic2.Add(HomeStationChannTemp[i], HomeStationChannTemp[i].ToString());
                }
                passivityParambase.SetRange(dic, true);
                passivityParambase2.SetRange(dic2, true);
            }
            else
            {
                // Any mode other than "0" or "1" leaves the parameters unchanged.
                return null;
            }

            // This runs after the possible resets, so the second parameter is disabled whenever
            // the first ends at "0".
            if (passivityParambase.Value.Equals("0"))
            {
                passivityParambase2.Enable = false;
            }
            else
            {
                passivityParambase2.Enable = true;
            }
            // All changes are made in place on the passive parameters, and the full collection is
            // returned.
            return passivityParamBases;
        }
    }
}
