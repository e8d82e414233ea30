/*
 * Keeps two linked selection parameters in step with the rows of a channel table after a template
 * row change. A hunt-plan value picks the source table: "1" reads the fax channel block and "0"
 * reads the dep channel block. Any other value, or an event from the block not in use, ends the
 * rule with null. The non-zero values in that table's driving column become the choices for the
 * two passive parameters, and "0" is added to both as the None entry. Values no longer in the
 * table are reset to "0", and the second parameter is enabled only while the first is not "0".
 */
using System;
using System.Collections.Generic;
using CommonBase.BaseDefine;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Special;
using System.Linq;
using WELRITO.ComplexRule.LinkRuleBase;



using WELRITO.Config;

using WELRITO.ComplexRule;

using WELRITO.Service;

namespace WELRITO.ComplexRule.LinkRule.QEU
{
    public class HomeStationChannelRowChangedRule : ComlpexRuleBase
    {
        //产品类型
        public override WELRITO.Special.LinkProductType GetProdcutType()
        {
            return WELRITO.Special.LinkProductType.HardPhone;
        }

        public override int GetLinkType()
        {
            return 3024;
        }


        #region  ComlpexRuleBase 的方法

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            //必须是行变化并且UpdateSource为模版
            if (args == null || args.Source != UpdateSource.Template)
            {
                return null;
            }

            // Kept for GetBlockId, which tells which channel block the changed row came from.
            var argsSource = args as RowChangedArgs;

            //---------------------------------------------------通过配置关系获取code和ncode的配置项------------------
            var HuntPlanConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // Initiative index 0 names the hunt-plan parameter, which is looked up by id among the
            // incoming initiative values. If no value is found, the rule returns null further
            // down.
            var HuntPlanGroup = initiativeParamBases.FirstOrDefault(x => x.Id == HuntPlanConfig.ParamId);

            ////第一条中继代码的驱动参数
            var firstSetPassIp = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            ////第二条中继代码的驱动参数
            var secondSetPassIp = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);

            //立即拍发的驱动参数
            var DepChannelIp = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            // Initiative indexes 1 and 2 name the dep and fax channel blocks and the column read
            // from each. Both row lists are loaded before the hunt-plan value decides which one is
            // used.
            var DepChannelRowItemParam = BlockDataFactory.Instance.FindBlockData(DepChannelIp.BlockId, template, false).Table.RowParams.ToList();

            //传真直接拍发的驱动参数
            var FaxChannelIp = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            var FaxChannelRowItemParam = BlockDataFactory.Instance.FindBlockData(FaxChannelIp.BlockId, template, false).Table.RowParams.ToList();

            //---------------------------------------------本地中继代码号码生成------------------

            if (DepChannelRowItemParam == null || FaxChannelRowItemParam == null)
            {
                return null;
            }

            var tempPssiveList1 = new List<string>();//本地中继代码集合
            var tempPssiveList2 = new List<string>();//传真直拨中继代码集合
            var tempDic1 = new Dictionary<string, string>();//替换值获取二级来电配置中key value对
            var tempDic2 = new Dictionary<string, string>();//替换值获取来电配置中key value对

            //尾字符
            string countEnd = DotNet.Language.LanguagePackage.FindKey("None");

            //如果没有选择联系组则为默认值
            if (HuntPlanGroup == null)
            {
                return null;
            }

            // The "1" and "0" branches run the same steps and differ only in the block and column
            // they read.
            if (HuntPlanGroup.Value.Equals("1"))
            {

                // An event from a block other than the one this hunt plan uses is ignored.
                if (argsSource.GetBlockId() != FaxChannelIp.BlockId)
                {
                    return null;
                }

                // Both lists receive the same column values. They are kept apart because each one
                // later has a different selected value removed from it.
                foreach (var param in FaxChannelRowItemParam)
                {
                    var tempParam = param.GetParamByParamId(FaxChannelIp.ParamId);
                    tempPssiveList1.Add(tempParam.Value);//取本地中继代码用于计算来电转移中继代码
                    tempPssiveList2.Add(tempParam.Value);//取本地中继代码用于计算传真直接拍发中继代码
                }

                // Duplicates and "0" (the "None" key) are dropped so the Dictionary.Add calls below
                // do not throw on a repeated key.
                var Channel1 = tempPssiveList1.Where(x => !x.Equals("0")).Distinct().ToList();
                var ChannelList1 = tempPssiveList2.Where(x => !x.Equals("0")).Distinct().ToList();//当前列表


                //字典排序
                Channel1.Sort((m, n) => m.CompareTo(n));
                // Both lists are sorted with string.CompareTo, a text order in which "10" comes
                // before "9".
                ChannelList1.Sort((m, n) => m.CompareTo(n));

                //当前来电转移填充
                if (firstSetPassIp.Value.Equals("0") || ChannelList1.Remove(firstSetPassIp.Value))
                {

                }
                else
                {
                    // Reached when the first parameter holds a value no longer in the table; both
                    // parameters are cleared to "0", because the second depends on the first. If
                    // the first value is kept, it is removed from ChannelList1, which becomes the
                    // second parameter's range, so the two cannot offer the same channel.
                    firstSetPassIp.Value = "0";
                    secondSetPassIp.Value = "0";
                }

                //当前传真直接拍发填充


                if (secondSetPassIp.Value.Equals("0") || Channel1.Remove(secondSetPassIp.Value))
                {

                }
                else
                {
                    // If the second value is still in the table, it is removed from Channel1,
                    // which becomes the first parameter's range. Otherwise only the second
                    // parameter is cleared.
                    secondSetPassIp.Value = "0";
                }


                // Example: column values "5", "0", "3", "5" give ["3", "5"] in both lists. With
                // first "3" and second "5", the first's range becomes {"0": None, "3"} and the
                // second's becomes {"0": None, "5"}.
                tempDic1.Add("0", countEnd);
                tempDic2.Add("0", countEnd);

                for (int i = 0; i < Channel1.Count; i++)
                {
                    tempDic1.Add(Channel1[i], Channel1[i].ToString());
                }

                for (int i = 0; i < ChannelList1.Count; i++)
                {
                    tempDic2.Add(ChannelList1[i], ChannelList1[i].ToString());
                }
                // Crossed on purpose: Channel1, without the second's value, is the first
                // parameter's range, and ChannelList1, without the first's value, is the second's.
                firstSetPassIp.SetRange(tempDic1, true);
                secondSetPassIp.SetRange(tempDic2, true);

            }
            else if (HuntPlanGroup.Value.Equals("0"))
            {
                // Same steps as the "1" branch, reading the dep channel block instead.
                if (argsSource.GetBlockId() != DepChannelIp.BlockId)
                {
                    return null;
                }


                foreach (var param in DepChannelRowItemParam)
                {
                    var tempParam = param.GetParamByParamId(DepChannelIp.ParamId);

                    tempPssiveList1.Add(tempParam.Value);//取本地中继代码用于计算来电转移中继代码
                    tempPssiveList2.Add(tempParam.Value);//取本地中继代码用于计算传真直接拍发中继代码
                }

                var Channel1 = tempPssiveList1.Where(x => !x.Equals("0")).Distinct().ToList();
                var ChannelList1 = tempPssiveList2.Where(x => !x.Equals("0")).Distinct().ToList();//当前列表


                //字典排序
                Channel1.Sort((m, n) => m.CompareTo(n));
                ChannelList1.Sort((m, n) => m.CompareTo(n));

                //当前来电转移填充
                if (firstSetPassIp.Value.Equals("0") || ChannelList1.Remove(firstSetPassIp.Value))
                {

                }
                else
                {
                    firstSetPassIp.Value = "0";
                    secondSetPassIp.Value = "0";
                }

                //当前传真直接拍发填充


                if (secondSetPassIp.Value.Equals("0") || Channel1.Remove(secondSetPassIp.Value))
                {

                }
                else
                {
                    secondSetPassIp.Value = "0";
                }


                tempDic1.Add("0", countEnd);
                tempDic2.Add("0", countEnd);

                for (int i = 0; i < Channel1.Count; i++)
                {
                    tempDic1.Add(Channel1[i], Channel1[i].ToString());
                }

                for (int i = 0; i < ChannelList1.Count; i++)
                {
                    tempDic2.Add(ChannelList1[i], ChannelList1[i].ToString());
                }
                firstSetPassIp.SetRange(tempDic1, true);
                secondSetPassIp.SetRange(tempDic2, true);
            }
            else
            {
                // Hunt-plan values other than "0" and "1" leave both parameters unchanged.
                return null;
            }

            // The second parameter can be edited only while the first has a channel selected.
            // After a reset above, both are "0" and the second is disabled.
            if (firstSetPassIp.Value.Equals("0"))
            {
                secondSetPassIp.Enable = false;
            }
            else
            {
                secondSetPassIp.Enable = true;
            }

            // The passive parameters are returned with their values, ranges and enable state
            // updated in place.
            return passivityParamBases;
        }

        #endregion

     
    }
}
