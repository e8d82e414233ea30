/*
 * Builds option lists for alias parameters from the rows of a block table and applies them as the
 * allowed ranges of passive parameters. Each list starts with "0" for None and "1" for Default,
 * and table row i adds key i+2 with the value of that row's alias parameter. One list keeps only
 * rows whose formula parameter is not "0" and goes to the passive parameter at relation index 2;
 * the full list goes to the rest. A current value outside its list is reset to "1".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.Config;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DBService;
using WELRITO.Special;
using System.ComponentModel.Composition;
using WELRITO.ComplexRule;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Data.BoardConfigData;
using CommonBase.FileHelper;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using Sharp.Common;
using WELRITO.DataManager;
using CommonBase.Method;
using WELRITO.DataManager;
using WELRITO.DataBaseService;
using Sharp.Ftp;
using WELRITO.Config.Template;
using ImportTrunkAirKeyCLR;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
	#region 复杂规则 自定义语音

    /// <summary>
    /// 规则描述:别名字段动态删选项
    /// 出处：公里小需求
    /// </summary>
	public class SelfdefinedToneAliasRule : ComlpexRuleBase
	{
		/// <summary>
		/// Link type 4235 identifies this rule, for the DigitalTrunking product type.
		/// </summary>
		public override int GetLinkType()
		{
			return 4235;
		}
		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.DigitalTrunking;
		}

		/// <summary>
		/// 应用复杂规则，规则规则制定好解决了什么问题，输入应该是什么，输出应该是什么
		/// </summary>
		/// <param name="initiativeParamBases">主动参数</param>
		/// <param name="passivityParamBases">主别动参数</param>
		/// <param name="relation">主别动参数对应的复杂规则</param>
		/// <param name="args">事件触发的源</param>
		/// <param name="template">模板信息</param>
		/// <returns>150412版本中，主要应用于主法线中功能参数更改后的触发者，返回值是需要刷新被复杂规则约束的参数，放置到辅助参数的集合中</returns>
		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			if (initiativeParamBases == null || initiativeParamBases.Count() <= 0 ||
				passivityParamBases == null || passivityParamBases.Count() <= 0 ||
				relation == null || template == null)
			{
				return null;
			}
			if (args == null)
			{
				return null;
			}
			// dicBlock1 is the filtered list and dicAll the full one; both use the same keys, so
			// each row maps to the same key in both.
			Dictionary<string, string> dicBlock1 = new Dictionary<string, string>();
			dicBlock1.Add("0", LanguagePackage.FindKey("None"));
			dicBlock1.Add("1", LanguagePackage.FindKey("Default"));
            Dictionary<string, string> dicAll = new Dictionary<string, string>();
            dicAll.Add("0", LanguagePackage.FindKey("None"));
            dicAll.Add("1", LanguagePackage.FindKey("Default"));
			// Index 0 gives the alias parameter and its block, and index 1 gives the formula
			// parameter read from the same rows.
			InitiativeParam blockparam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);//跳过空与描述获取Id
			InitiativeParam formlaparam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            // A missing block, table or row list returns null before any passive parameter is
            // touched.
            BlockData curBlockData = BlockDataFactory.Instance.FindBlockData(blockparam.BlockId, template, false);

			//主动法线参数未录入的参与获取区域的类型
			if (curBlockData == null || curBlockData.Table == null || curBlockData.Table.RowParams == null)
			{
				return null;
			}
			for (int i = 0; i < curBlockData.Table.RowParams.Count; i++)
			{
				ParamBase inibase = curBlockData.Table.RowParams[i].GetParamByParamId(blockparam.ParamId);
				ParamBase iniformla = curBlockData.Table.RowParams[i].GetParamByParamId(formlaparam.ParamId);
				// A row lacking either parameter adds no key, leaving a gap in both lists.
				if (inibase != null&&iniformla!=null)
				{
					// Keys sit two past None and Default, so row 0 becomes "2"; with three rows
					// where row 1 has formula "0", dicBlock1 gets 0, 1, 2, 4 and dicAll gets 0 to
					// 4.
					int key=i+2;
					if (dicBlock1.ContainsKey(key.ToString()) == false && iniformla.UiValue!="0")//公式不能为0否则固定2选项
						dicBlock1.Add(key.ToString(), inibase.Value);

                    if (dicAll.ContainsKey(key.ToString()) == false)
                        dicAll.Add(key.ToString(), inibase.Value);
				}
			}
			AppliedPassivityParamRulePattern0(dicBlock1, passivityParamBases, relation, dicAll);
			return passivityParamBases;
		}

		private void AppliedPassivityParamRulePattern0(Dictionary<string, string> dic, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            Dictionary<string, string> dic_all)
		{
			// Only the passive parameter at relation index 2 gets the filtered list; every other
			// non-null passive parameter gets the full one.
			PassivityParam pb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
			foreach (var item in passivityParamBases)
			{
				if (item != null)
				{
                    Dictionary<string, string> d = new Dictionary<string, string>();
                    if (item.Id == pb.ParamId)
                    {
                        d = dic;
                    }
                    else
                    {
                        d = dic_all;
                    }

					// The value is checked against the key set, so gaps in dicBlock1 keep
					// still-valid keys. For example, with keys {0,1,2,5}, a value of 5 is kept
					// and a value of 3 resets to "1".
					if (d.ContainsKey(Int32.Parse(item.Value).ToString()) == false)
					{
						// A value that is not a key falls back to "1" (Default). Otherwise the
						// current value is saved before SetRange and reapplied after it.
						item.SetRange(d,true);
						// The key test parses the value first, so a stored "05" matches key "5",
						// and a value that is not an integer throws before SetRange is reached.
						item.SetRamValue("1", false);
					}
					else
					{
						string curvalue = item.Value;
						// The saved text is reapplied as it was, so "05" stays "05" even though
						// the match was made on "5".
						item.SetRange(d,true);
						item.SetRamValue(curvalue, false);
					}
				}
			}
		}
	}
	#endregion 复杂规则 自定义语音别名
}
