/*
 * Keeps two linked channel choices for the QEU_SU3000 product consistent: a home channel and a
 * far-end channel, each offered from the channel numbers in one of two tables. A selector
 * parameter, whose value is "0" or "1", decides whether the channel-information table or the
 * home-station-channel table supplies those numbers. AppliedPassivityParamRule reads the
 * relation's three initiative entries and two passive entries, works out which event happened
 * (reload, value change, row add or row delete), and hands the active table's rows to one of two
 * helpers. InitialSetHomeStationRange only rebuilds the two option lists, while
 * DeleteSetHomeStationRange also resets any selection whose channel is gone. Both helpers keep the
 * two selections apart by leaving each out of the other's list, and keep the far-end choice
 * disabled while the home channel is "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Utility;

namespace WELRITO.ComplexRule.LinkRule.QEU
{
    /// <summary>QEU本局频道和远端局频道局规则</summary>
    public class HomeStationCHannelRule : ComlpexRuleBase
    {
        /// <summary>获取联动规则的产品类型</summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.QEU_SU3000;
        }

        /// <summary>获取联动规则类型</summary>
        public override int GetLinkType()
        {
            return 3025;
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
            // All four inputs are required; args is not checked here because a null args is the
            // reload case handled below.
            if (null == initiativeParamBases || null == passivityParamBases ||
                null == relation || null == template)
            {
                return null;
            }

            // With null args the call is the XML reload pass, which falls through to the branch
            // below; any other source not listed is ignored.
            if (null != args && (args.Source != UpdateSource.ValueChanged && args.Source != UpdateSource.AddRow
                && args.Source != UpdateSource.BatchAddRow
                && args.Source != UpdateSource.DeleteRow
                && args.Source != UpdateSource.BatchDeleteRow))
                return null;

            //QEU相关配置信息
            InitiativeParam ChannelInfoInitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            // All three tables are looked up on every call, whichever one the selector points to,
            // and their rows are copied into lists with ToList before any helper runs.
            var ChannelInfox1 = BlockDataFactory.Instance.FindBlockData(ChannelInfoInitiativeParam.BlockId, template);
            List<RowItemParam> Rx1 = ChannelInfox1.Table.RowParams.ToList();

            InitiativeParam HomeStationChannelInitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var ChannelInfox2 = BlockDataFactory.Instance.FindBlockData(HomeStationChannelInitiativeParam.BlockId, template);
            List<RowItemParam> Rx2 = ChannelInfox2.Table.RowParams.ToList();

            // Index 0 is the selector; its current value decides which table feeds the ranges in
            // the reload, add and delete paths.
            InitiativeParam HuntPlanConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            //找到主动参数的值
            ParamBase param = initiativeParamBases.FirstOrDefault(x => x.Id == HuntPlanConfig.ParamId);

            // These are the ids of the two passive parameters, compared with the changed parameter
            // to tell which one the user edited.
            int HomeStationChannelandEnable = relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId;
            int ForeSideStationandEnable = relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId;

            // Every branch below and both helpers write Value, Enable and the range straight onto
            // these two objects.
            ParamBase passivityParambase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            ParamBase passivityParambase2 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);


            // On reload, the saved selections are kept as long as the new ranges still offer them,
            // and a "None" home channel forces the far end to "None" and disabled.
            if (null == args)///xml的回显
            {

                // A selector value other than "0" or "1" skips the range rebuild but still applies
                // the "None" check below.
                if (param.Value.Equals("0"))
                {
                    //鉴于有可能是批量添加，因此采取for循环方式的Rx1
                    if (Rx1.Count == 0 || null == Rx1)
                    {
                        return null;
                    }
                    // The column read from each row is the ParamId of the initiative entry whose
                    // block was used, so table and column always come from the same index.
                    InitialSetHomeStationRange(Rx1, passivityParambase, passivityParambase2, relation, ChannelInfoInitiativeParam.ParamId);
                }
                else if (param.Value.Equals("1"))
                {
                    if (Rx2.Count == 0 || null == Rx2)
                    {
                        return null;
                    }
                    InitialSetHomeStationRange(Rx2, passivityParambase, passivityParambase2, relation, HomeStationChannelInitiativeParam.ParamId);
                }

                // The helper already disables the far end when home is "0"; this step also clears
                // the far-end value, which the helper never does.
                if (passivityParambase.Value == "0")
                {
                    passivityParambase2.Value = "0";
                    passivityParambase2.Enable = false;
                }

                return null;
            }


            ////这是检测数值的改变
            //选择的通道信息还是本局通道信息不同
            if (args.Source == UpdateSource.ValueChanged)
            {
                // A ValueChanged source whose args object is not a ValueChangedArgs is ignored.
                ValueChangedArgs argsc = args as ValueChangedArgs;

                if (null == argsc)
                {
                    return null;
                }

                // A change of source invalidates both selections, so they are cleared before the
                // ranges are rebuilt from the newly chosen table.
                if (argsc.CurrentParamBase.Id == HuntPlanConfig.ParamId)
                {
                    // Both values are cleared before the helper runs, so it sees them as "0",
                    // leaves the new lists unfiltered and disables the far end. A selector value
                    // other than "0" or "1" leaves both cleared with the old ranges in place.
                    passivityParambase.Value = "0";
                    passivityParambase2.Value = "0";
                    if (argsc.CurrentParamBase.Value.Equals("0"))
                    {
                        InitialSetHomeStationRange(Rx1, passivityParambase, passivityParambase2, relation, ChannelInfoInitiativeParam.ParamId);
                    }
                    else if (argsc.CurrentParamBase.Value.Equals("1"))
                    {
                        InitialSetHomeStationRange(Rx2, passivityParambase, passivityParambase2, relation, HomeStationChannelInitiativeParam.ParamId);
                    }
                }


                //这是是否协同是否复选的真假
                if (argsc.CurrentParamBase.Id == HomeStationChannelandEnable)
                {
                    // A home channel of "None" clears and disables the far end. The ranges are
                    // rebuilt either way so that each list frees or hides the other's channel.
                    if (argsc.CurrentParamBase.Value.Equals("0"))
                    {
                        // Example: home set to "0" while the far end is "4": the far end becomes
                        // "0" and disabled, and the rebuilt home list no longer has "4" taken out
                        // of it.
                        passivityParambase2.Value = "0";
                        passivityParambase2.Enable = false;
                        // Here any selector value other than "0" reads the second table, whereas
                        // the reload path only reads it for "1".
                        if (param.Value.Equals("0"))
                        {
                            InitialSetHomeStationRange(Rx1, passivityParambase, passivityParambase2, relation, ChannelInfoInitiativeParam.ParamId);
                        }
                        else
                        {
                            InitialSetHomeStationRange(Rx2, passivityParambase, passivityParambase2, relation, HomeStationChannelInitiativeParam.ParamId);
                        }
                    }
                    else
                    {
                        // The helper then takes the new home channel out of the far-end list.
                        passivityParambase2.Enable = true;
                        if (param.Value.Equals("0"))
                        {
                            InitialSetHomeStationRange(Rx1, passivityParambase, passivityParambase2, relation, ChannelInfoInitiativeParam.ParamId);
                        }
                        else
                        {
                            InitialSetHomeStationRange(Rx2, passivityParambase, passivityParambase2, relation, HomeStationChannelInitiativeParam.ParamId);
                        }
                    }
              }
                //这里看看对端局的值有没有改变
               else if (argsc.CurrentParamBase.Id == ForeSideStationandEnable)
                {
                    // A new far-end value is taken out of the home list by the rebuild; the far
                    // end's own value is not changed.
                    if (param.Value.Equals("0"))
                    {
                        InitialSetHomeStationRange(Rx1, passivityParambase, passivityParambase2, relation, ChannelInfoInitiativeParam.ParamId);
                    }
                    else
                    {
                        InitialSetHomeStationRange(Rx2, passivityParambase, passivityParambase2, relation, HomeStationChannelInitiativeParam.ParamId);
                    }
                }
            }

            //这是检测通道信息表格的增添行为
            if (args.Source == UpdateSource.AddRow || args.Source == UpdateSource.BatchAddRow)
            {

                BaseSourceArgs argsc = null;
                if (args.Source == UpdateSource.AddRow)
                {
                    // The as-cast yields null when the args object is not of the expected type,
                    // and the null check below turns that into an early return.
                    argsc = args as AddRowArgs;
                }
                else if (args.Source == UpdateSource.BatchAddRow)
                {
                    argsc = args as BatchAddRowArgs;
                }

                if (null == argsc)
                {
                    return null;
                }

                // Any source other than "0" is treated as "1" here.
                if (param.Value.Equals("0"))
                {
                    // Rows added to the table the selector does not point to leave the ranges
                    // alone.
                    if (argsc.GetBlockId() != ChannelInfoInitiativeParam.BlockId)
                    {
                        return null;
                    }
                    InitialSetHomeStationRange(Rx1, passivityParambase, passivityParambase2, relation, ChannelInfoInitiativeParam.ParamId);
                }
                else
                {
                    if (argsc.GetBlockId() != HomeStationChannelInitiativeParam.BlockId)
                    {
                        return null;
                    }
                    InitialSetHomeStationRange(Rx2, passivityParambase, passivityParambase2, relation, HomeStationChannelInitiativeParam.ParamId);
                }
            }

            // Deletion can remove a selected channel, so this path validates the selections;
            // adding rows cannot, so the add path keeps them.
            if (args.Source == UpdateSource.DeleteRow || args.Source == UpdateSource.BatchDeleteRow)
            {
                BaseSourceArgs argsc = null;
                if (args.Source == UpdateSource.DeleteRow)
                {
                    argsc = args as DeleteRowArgs;
                }
                else if (args.Source == UpdateSource.BatchDeleteRow)
                {
                    argsc = args as BatchDeleteRowArgs;
                }

                if (null == argsc)
                {
                    return null;
                }

                // As with adding, deletions in the table that is not selected are ignored.
                if (param.Value.Equals("0"))
                {
                    if (argsc.GetBlockId() != ChannelInfoInitiativeParam.BlockId)
                    {
                        return null;
                    }
                    DeleteSetHomeStationRange(Rx1, passivityParambase, passivityParambase2, relation, ChannelInfoInitiativeParam.ParamId);
                }
                else
                {
                    if (argsc.GetBlockId() != HomeStationChannelInitiativeParam.BlockId)
                    {
                        return null;
                    }
                    DeleteSetHomeStationRange(Rx2, passivityParambase, passivityParambase2, relation, HomeStationChannelInitiativeParam.ParamId);
                }
            }
            // Unlike the row-changed rule, this always returns null after changing the passive
            // parameters in place.
            return null;
        }


        /// <summary>
        /// 删除行时，改变本局参数和对端局参数的值和范围
        /// </summary>
        private void DeleteSetHomeStationRange(List<RowItemParam> RowParams, ParamBase HomeStationChannel1, ParamBase HomeStationChannel2,
                ComplexLink relation, int ChannelNumonfig)
        {

            // noneText is the localized label shown for the "0" entry in both lists.
            string noneText = LanguagePackage.FindKey("None");
            List<string> ChannelNumbow1List = new List<string>();
            List<string> ChannelNumbow2List = new List<string>();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            Dictionary<string, string> dic2 = new Dictionary<string, string>();

            // The "0" entry is added first, so it leads both ranges; table values of "0" are
            // filtered out below so that this key is never added twice.
            dic.Add("0", noneText);
            dic2.Add("0", noneText);
            foreach (var Item in RowParams)
            {
                // ChannelNumonfig is the param id of the channel column, read from every row of
                // the active table.
                ParamBase HomeStationChannelparammap = Item.GetParamByParamId(ChannelNumonfig);
                ChannelNumbow1List.Add(HomeStationChannelparammap.Value);
                ChannelNumbow2List.Add(HomeStationChannelparammap.Value);   
            }
            // Example: column values "3","1","0","3","10" give the distinct list "3","1","10",
            // which CompareTo sorts by string rules into "1","10","3" rather than numeric order.
            // Distinct keeps the dictionary keys unique for the Add calls below.
            List<string> ChannelNumModef = ChannelNumbow1List.Where(x => !x.Equals("0")).Distinct().ToList();
            List<string> ChannelNumTemp = ChannelNumbow2List.Where(x => !x.Equals("0")).Distinct().ToList();
            ChannelNumModef.Sort(delegate(string m, string n) { return m.CompareTo(n); });
            ChannelNumTemp.Sort(delegate(string m, string n) { return m.CompareTo(n); });


            // A selection whose row was deleted resets to "0"; a lost home channel also clears the
            // far end.
            if (!HomeStationChannel1.Value.Equals("0"))
            {
                HomeStationChannel2.Enable = true;
                // Remove returns false when the home channel no longer appears in any row, and
                // then both selections reset; when it succeeds, the home channel has been taken
                // out of the far-end list.
                if (!(ChannelNumTemp.Remove(HomeStationChannel1.Value)))
                {
                    HomeStationChannel1.Value = "0";
                    HomeStationChannel2.Value = "0";
                }
            }
            // This is checked after the reset above, so the far end is disabled when the home
            // channel was just cleared.
            if (HomeStationChannel1.Value.Equals("0"))
            {
                HomeStationChannel2.Enable = false;
            }
            if (!HomeStationChannel2.Value.Equals("0"))
            {
                // Example: home "3" and far end "1" over "1","10","3": both removals succeed, so
                // dic holds "0","10","3" and dic2 holds "0","1","10". Had row "1" been deleted,
                // the far end would reset to "0", dic would hold "0","10","3" and dic2 "0","10".
                if (!(ChannelNumModef.Remove(HomeStationChannel2.Value)))
                {
                    HomeStationChannel2.Value = "0";
                }
            }
            // dic holds the home choices without the far-end channel, and dic2 holds the far-end
            // choices without the home channel.
            for (int i = 0; i < ChannelNumModef.Count; i++)
            {
                dic.Add(ChannelNumModef[i], ChannelNumModef[i].ToString());
            }
            for (int i = 0; i < ChannelNumTemp.Count; i++)
            {
                dic2.Add(ChannelNumTemp[i], ChannelNumTemp[i].ToString());
            }
            // Both ranges are replaced only after the values are settled, so a value reset to "0"
            // matches the "None" entry in its list.
            HomeStationChannel1.SetRange(dic, true);
            HomeStationChannel2.SetRange(dic2, true);                 
        }

        /// <summary>
        /// This rebuilds the ranges but never resets a selection; a value missing from the table
        /// simply fails to be removed and stays selected.
        /// </summary>
        private void InitialSetHomeStationRange(List<RowItemParam> RowParams, ParamBase HomeStationChannel1, ParamBase HomeStationChannel2,
                ComplexLink relation, int ChannelNumonfig)
        {

            // Builds the same sorted, distinct channel lists as DeleteSetHomeStationRange, but
            // here the "None" entry is added after the filtering steps.
            string noneText = LanguagePackage.FindKey("None");
            List<string> ChannelNumbow1List = new List<string>();
            List<string> ChannelNumbow2List = new List<string>();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            Dictionary<string, string> dic2 = new Dictionary<string, string>();

            foreach (var Item in RowParams)
            {
                ParamBase HomeStationChannelparammap = Item.GetParamByParamId(ChannelNumonfig);
                ChannelNumbow1List.Add(HomeStationChannelparammap.Value);
                ChannelNumbow2List.Add(HomeStationChannelparammap.Value);
            }

            List<string> ChannelNumModef = ChannelNumbow1List.Where(x => !x.Equals("0")).Distinct().ToList();
            List<string> ChannelNumTemp = ChannelNumbow2List.Where(x => !x.Equals("0")).Distinct().ToList();
            ChannelNumModef.Sort(delegate(string m, string n) { return m.CompareTo(n); });
            ChannelNumTemp.Sort(delegate(string m, string n) { return m.CompareTo(n); });


            // Each channel is removed from the other's list so that the home and far-end channels
            // stay distinct.
            if (!HomeStationChannel1.Value.Equals("0"))
            {
                HomeStationChannel2.Enable = true;
                // The result of Remove is ignored: a home value absent from the table leaves the
                // far-end list whole.
                ChannelNumTemp.Remove(HomeStationChannel1.Value);
            }
            if (!HomeStationChannel2.Value.Equals("0"))
            {
                ChannelNumModef.Remove(HomeStationChannel2.Value);
            }
            // Enable is set true above and false here, both from the home value alone, so the far
            // end's enabled state always follows whether home is "0".
            if (HomeStationChannel1.Value.Equals("0"))
            {
                HomeStationChannel2.Enable = false;
            }

            // Keys must be unique, so a table row with value "0" (the "None" key) was left out above.
            dic.Add("0", noneText);
            dic2.Add("0", noneText);
            for (int i = 0; i < ChannelNumModef.Count; i++)
            {
                dic.Add(ChannelNumModef[i], ChannelNumModef[i].ToString());
            }
            for (int i = 0; i < ChannelNumTemp.Count; i++)
            {
                dic2.Add(ChannelNumTemp[i], ChannelNumTemp[i].ToString());
            }
            // Example: rows "2","5","7" with home "5" and far end "0" give dic "0","2","5","7" and
            // dic2 "0","2","7", with the far end enabled.
            HomeStationChannel1.SetRange(dic, true);
            HomeStationChannel2.SetRange(dic2, true);                        
        }
    }
}
