/*
 * Validates edits to three RoIP account parameters, taken from the rule's active parameters at
 * indexes 0, 1 and 2: a user name, a password and a numeric ID. It acts only on a ValueChangedArgs
 * event whose changed parameter has a non-empty value. On a failed check it shows a localized
 * error, writes the event's ChangedValue back into that parameter and returns a list holding just
 * it; any other outcome, passing checks included, returns null.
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
	#region 复杂规则 RoIP_UserName

	/// <summary>
	/// RoIP_UserName规则
	/// </summary>
	public class RoIPUserInfoRule : ComlpexRuleBase
	{
		/// <summary>
		/// Link type 4234 identifies this rule, for the DigitalTrunking product type.
		/// </summary>
		public override int GetLinkType()
		{
			return 4234;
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
			// Empty collections are turned away as well as null ones, so a rule with no parameters
			// returns null at once.
			if (initiativeParamBases == null || initiativeParamBases.Any() == false ||
				passivityParamBases == null || passivityParamBases.Any() == false ||
				relation == null || template == null)
			{
				return null;
			}
			if (args == null)
			{
				return null;
			}

			// Each lookup takes the relation entry at a fixed index, then the active parameter
			// with that id; a missing entry for index 0, 1 or 2 throws on .ParamId instead of
			// yielding null.
			ParamBase username = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
			ParamBase password = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase radioid = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);

			 // Display names follow the current language: AliasCn for "zh-CN", AliasEn for
			 // anything else.
			 string usernameName = LanguagePackage.CurrentLanguageType == "zh-CN" ? username.AliasCn : username.AliasEn;
			 string passworaord = LanguagePackage.CurrentLanguageType == "zh-CN" ? password.AliasCn : password.AliasEn;
             string radioIdName = LanguagePackage.CurrentLanguageType == "zh-CN" ? radioid.AliasCn : radioid.AliasEn;

			ValueChangedArgs v = args as ValueChangedArgs;
			if (v == null)
			{
				return null;
			}

            // An empty value on the changed parameter skips every check below.
            if (v.CurrentParamBase.Value == "") //适配不完整文件导入的情况.
            {
                return null;
            }

			// UiValue, not Value, is what gets measured; all three are read, but only the changed
			// one is checked.
			string usernameValue = username.UiValue;
			string passwordValue = password.UiValue;
            string radioidValue = radioid.UiValue;

			// Only the parameter that raised the event is checked, so a bad value in another of
			// the three fields is left alone.
			if (v.CurrentParamBase.Id == username.Id)
			{
				// Length limits are inclusive, 5 to 20 characters: "abcd" fails and "abcde"
				// passes.
				if (usernameValue.Length < 5 || usernameValue.Length > 20)
				{
					string msg1 = string.Format(LanguagePackage.FindKey("UsernameInput"), usernameName);
					base.OnMessageHandler(new MessageEventArgs(msg1, MessageTypeEnum.Error));
					v.CurrentParamBase.SetRamValue(v.ChangedValue, false);
					return new List<ParamBase>() { v.CurrentParamBase };
				}
			}
			else if (v.CurrentParamBase.Id == password.Id)
			{
				// Password length must be 6 to 54 characters, both ends included.
				if (passwordValue.Length < 6 || passwordValue.Length > 54)
				{
					string msg1 = string.Format(LanguagePackage.FindKey("passwordInput"), passworaord);
					base.OnMessageHandler(new MessageEventArgs(msg1, MessageTypeEnum.Error));
					v.CurrentParamBase.SetRamValue(v.ChangedValue, false);
					return new List<ParamBase>() { v.CurrentParamBase };
				}
			}
            else if (v.CurrentParamBase.Id == radioid.Id)
            {
                // IsInteger runs first, so long.Parse only sees text Convert.ToInt64 accepted; "0"
                // and "16777215" fail, while "1" and "16777214" pass.
                if (!IsInteger(radioidValue) || long.Parse(radioidValue) < 1 || long.Parse(radioidValue) > 16777214)
                {
					// The bounds 1 and 16777214 are passed into the message as format arguments.
					string msg1 = string.Format(LanguagePackage.FindKey("RoIPIDInput"), radioIdName, 1, 16777214);
					base.OnMessageHandler(new MessageEventArgs(msg1, MessageTypeEnum.Error));
					v.CurrentParamBase.SetRamValue(v.ChangedValue, false);
					return new List<ParamBase>() { v.CurrentParamBase };
                }
            }
			return null;
		}

        /// <summary>
        /// 判断输入的字符串是否为INT数据
        /// </summary>
        /// <param name="strSrc">检查的对象</param>
        /// <returns></returns>
        private bool IsInteger(string strSrc)
        {
            bool bResult = false;

            if (!string.IsNullOrEmpty(strSrc))
            {
                // The pattern is not anchored, so it only needs a digit somewhere in the string;
                // "12a" passes here and is turned down by the conversion below.
                if (System.Text.RegularExpressions.Regex.IsMatch(strSrc, @"[+-]?\d+"))
                {
                    try
                    {
                        // Convert.ToInt64 throws on text that is not an integer or lies outside
                        // the long range, and the empty catch leaves bResult false.
                        Convert.ToInt64(strSrc);
                        bResult = true;
                    }
                    catch
                    {
                    }
                }
            }

            return bResult;
        }
	}
	#endregion 复杂规则 RoIP_UserName
}
