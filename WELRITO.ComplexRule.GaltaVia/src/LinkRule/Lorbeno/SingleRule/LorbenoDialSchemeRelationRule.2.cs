/*
 * Enforces the dial scheme layout for one product's complex rule, where the rule's parameters form
 * groups of five consecutive indexes: slot 0 names the group in messages, slots 1 and 2 hold two
 * number counts, slot 3 is a prefix enable flag and slot 4 is the prefix string. With no event
 * args it sets up the initial state of up to seven groups. On a value change it checks the changed
 * slot against its own group or against the other groups. Any violation goes through one of the
 * two prompt helpers, which raise an error message through the base class and write the event's
 * ChangedValue back into the changed parameter.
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
using System.Data;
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
	#region 复杂规则 分机呼叫号码方案规则模版参数联动

	/// <summary>
	/// 规则描述: 分机拨号码方案  前缀字符
	/// </summary>
	public class LorbenoDialSchemeRelationRule : ComlpexRuleBase
	{
		/// <summary>
		/// Link type 4254 identifies this rule, for the Lorbeno product type.
		/// </summary>
		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.Lorbeno;
		}
		public override int GetLinkType()
		{
			return 4254;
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
			// Null event args get past this guard; they select the setup branch below instead of
			// ending the rule.
			if (initiativeParamBases == null || passivityParamBases == null || template == null || relation == null)
			{
				return null;
			}
            // cout is the number of five-slot groups walked in setup, covering indexes 0 to 34;
            // singegroupparamcount is the group width used in every modulo test below.
            int cout = 7;
            int singegroupparamcount = 5;
			if (args == null)
			{
                // Slot 0 of the first three groups (indexes 0, 5 and 10) is fixed to "1" and
                // disabled; groups 3 to 6 keep their slot 0 as it is.
                ParamBase pb1 = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
                pb1.Value = "1";
                pb1.Enable = false;
                ParamBase pb2 = GetPassivityPbByRelationIndex(relation, passivityParamBases, 5);
                pb2.Value = "1";
                pb2.Enable = false;
                ParamBase pb3 = GetPassivityPbByRelationIndex(relation, passivityParamBases, 10);
                pb3.Value = "1";
                pb3.Enable = false;

                for (int i = 0; i < cout; i++)
                {
                    // Group i has its enable flag at 3+5i and its prefix string at 4+5i, so for i
                    // = 2 these are indexes 13 and 14.
                    ParamBase item = GetPassivityPbByRelationIndex(relation, passivityParamBases, 3+5*i);
				    if (item.Value == "1")
				    {
					    ParamBase p2 = GetPassivityPbByRelationIndex(relation, passivityParamBases, 4+5*i);
					    p2.SetUiType(ParamUiType.TextBox);
					    // An enabled prefix turns its string into a text box whose pattern is one
					    // '*' or '#' followed by one or more digits; strings of disabled prefixes
					    // are left untouched.
					    p2.RegexString = @"[\*#][0-9]+";
				    }
                }
			}
			else if (args is ValueChangedArgs)
			{
				ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;

                // Index modulo 5 tells enable flags (remainder 3) from prefix strings (remainder
                // 4), whatever group they sit in.
                List<InitiativeParam> listprefixpb = relation.InitiativeParamCollection.Where(x => x.Index % singegroupparamcount == 3).ToList();
                List<InitiativeParam> listprefixstring = relation.InitiativeParamCollection.Where(x => x.Index % singegroupparamcount == 4).ToList();
				// At most one of these two lookups can match, because they search disjoint
				// remainder classes; if neither matches, the count check further down runs
				// instead.
				InitiativeParam prefixpb = listprefixpb.FirstOrDefault(p => p.ParamId == valueChangedArgs.CurrentParamBase.Id);
                InitiativeParam prefixstringb = listprefixstring.FirstOrDefault(p => p.ParamId == valueChangedArgs.CurrentParamBase.Id);
				if (prefixpb != null)//这是前缀使能
				{
                    // The prefix string of the changed flag sits one index after it in the same
                    // group.
                    ParamBase curprefixpbstring = GetInitiativePbByRelationIndex(relation, passivityParamBases, prefixpb.Index + 1);
					// Turning a flag off does nothing here: no uniqueness check runs and the
					// string's UI type is not reset.
					if (valueChangedArgs.CurrentParamBase.Value == "1")
					{
						curprefixpbstring.SetUiType(ParamUiType.TextBox);
						curprefixpbstring.RegexString = @"[\*#][0-9]+";
						//前缀只要有一个使能数值不能相同
						listprefixpb.ForEach(ip =>
						{
                            ParamBase curprefixpb_other_enable = GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index);
							
							// Another group counts only if its own flag is also "1"; the changed
							// flag itself is skipped by id.
							if(curprefixpb_other_enable.Id!=valueChangedArgs.CurrentParamBase.Id && curprefixpb_other_enable.Value=="1")
							{
                                ParamBase curprefixpbstring_other = GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index + 1);
								// Only the other group's string is trimmed, so " *1" elsewhere
								// matches "*1" here but not the reverse; each clashing group
								// raises its own prompt.
								if (curprefixpbstring_other.Value.Trim()==curprefixpbstring.Value)//前缀只要使能了不能相同
								{
                                    //拨号使能
                                    ParamBase numbertypeL = GetInitiativePbByRelationIndex(relation, passivityParamBases, prefixpb.Index - 3);
                                    // Slot 0 is three indexes below a flag, so flag 13 gives the
                                    // group name at 10, and these two names fill the message.
                                    ParamBase numbertypeR = GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index - 3);
									PrefixStringCannotSameErrorPrompt(numbertypeL, numbertypeR, valueChangedArgs);
								}
							}
						});
					}
				}
				else if (prefixstringb != null)
				{
                    // An edited prefix string is checked only when the flag one index below it is
                    // "1".
                    ParamBase curprefixpb = GetInitiativePbByRelationIndex(relation, passivityParamBases, prefixstringb.Index - 1);
					if (curprefixpb.Value == "1")
					{
						listprefixstring.ForEach(ip =>
						{
                            ParamBase curprefixpb_other_enable = GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index - 1);
							
							// Other groups are reached through their flag at ip.Index - 1, and the
							// current group is skipped by comparing flag ids.
							if(curprefixpb_other_enable.Id!=curprefixpb.Id && curprefixpb_other_enable.Value=="1")
							{
                                ParamBase curprefixpbstring_other = GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index);
								// The new value is compared untrimmed against each trimmed string
								// of the other enabled groups.
								if (curprefixpbstring_other.Value.Trim()==valueChangedArgs.CurrentParamBase.Value)//前缀只要使能了不能相同
								{
                                    //拨号使能
                                    ParamBase numbertypeL = GetInitiativePbByRelationIndex(relation, passivityParamBases, prefixstringb.Index - 4);
                                    // From a string slot the group name is four indexes down, so
                                    // index 14 gives 10.
                                    ParamBase numbertypeR = GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index - 4);
									PrefixStringCannotSameErrorPrompt(numbertypeL, numbertypeR, valueChangedArgs);
								}
							}
						});
					}
				}
				else
				{
					//判断触发规则的参数是否为最大号码数量或者最小号码数量的参数
                    List<InitiativeParam> maxict = relation.InitiativeParamCollection.Where(x => x.Index % singegroupparamcount == 1).ToList();
                    // Remainder 1 marks the first count slot and remainder 2 the second; a change
                    // to slot 0 matches neither and gets no check.
                    List<InitiativeParam> minict = relation.InitiativeParamCollection.Where(x => x.Index % singegroupparamcount == 2).ToList();
                    InitiativeParam maxictparam = maxict.FirstOrDefault(p => p.ParamId == valueChangedArgs.CurrentParamBase.Id);
                    InitiativeParam minictparam = minict.FirstOrDefault(p => p.ParamId == valueChangedArgs.CurrentParamBase.Id);
					if (maxictparam != null)
					{
                        // Both branches compare the same pair, slot 1 against slot 2 of the group,
                        // whichever of them changed; with slot 1 at 8 and slot 2 at 5 the prompt
                        // fires.
                        ParamBase numbertypeL = GetInitiativePbByRelationIndex(relation, passivityParamBases, maxictparam.Index);
                        ParamBase numbertypeR = GetInitiativePbByRelationIndex(relation, passivityParamBases, maxictparam.Index + 1);
						// Int32.Parse throws if either slot holds text that is not an integer, an
						// empty value included.
						if (Int32.Parse(numbertypeL.Value) > Int32.Parse(numbertypeR.Value))
						{
                            ParamBase numbertype = GetInitiativePbByRelationIndex(relation, passivityParamBases, maxictparam.Index - 1);
                            MaximumCannotLessThanMinimumErrorPrompt(numbertype, valueChangedArgs);
						}
					}
					if (minictparam != null)
					{
                        ParamBase numbertypeL = GetInitiativePbByRelationIndex(relation, passivityParamBases, minictparam.Index - 1);
                        ParamBase numbertypeR = GetInitiativePbByRelationIndex(relation, passivityParamBases, minictparam.Index);
						if (Int32.Parse(numbertypeL.Value) > Int32.Parse(numbertypeR.Value))
						{
                            ParamBase numbertype = GetInitiativePbByRelationIndex(relation, passivityParamBases, minictparam.Index - 2);
                            MaximumCannotLessThanMinimumErrorPrompt(numbertype, valueChangedArgs);
						}
					}
				}
			}	
 
			// Every path past the first guard returns the whole passive collection, whether or not
			// a prompt fired.
			return passivityParamBases;
		}

		private void MaximumCannotLessThanMinimumErrorPrompt(ParamBase numbertype, ValueChangedArgs valueChangedArgs)
		{
			// Only the English alias goes into the message, whatever the current language.
			string msg = string.Format(LanguagePackage.FindKey("MaximumCannotLessThanMinimum"), numbertype.AliasEn);
			base.OnMessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Error));
			// ChangedValue is written into the parameter that raised the event, not into the slot
			// 0 parameter passed in for the name.
			valueChangedArgs.CurrentParamBase.SetRamValue(valueChangedArgs.ChangedValue, false);
		}

		/// <summary>
		/// 前缀字符串不能相同的错误提示
		/// </summary>
		/// <param name="numbertypeL"></param>
		/// <param name="numbertypeR"></param>
		/// <param name="valueChangedArgs"></param>
		private void PrefixStringCannotSameErrorPrompt(ParamBase numbertypeL, ParamBase numbertypeR, ValueChangedArgs valueChangedArgs)
		{
			// The changed group's name comes first in the message, then the group it clashes with.
			string msg = string.Format(LanguagePackage.FindKey("PrefixStringCannotSame"), numbertypeL.AliasEn, numbertypeR.AliasEn);
			base.OnMessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Error));
			valueChangedArgs.CurrentParamBase.SetRamValue(valueChangedArgs.ChangedValue, false);
		}
	}
	#endregion 复杂规则 分机拨号码方案规则模版参数联动
}
