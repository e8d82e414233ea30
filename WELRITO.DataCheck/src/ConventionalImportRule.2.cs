/*
 * Import rule 5001 checks that the result is valid, asks the user to confirm, and then applies the
 * dial rule type parameter before writing parameters, tables and 2D tables into the template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.ComplexRule;
using WELRITO.Data;
using CommonBase.BaseDefine;


namespace WELRITO.DataCheck
{
	public class ConventionalImportRule : CheckRuleBase
	{
		public override int Rule
		{
			get
			{
				return 5001;
			}
		}

		public override void ApplyImportDataRule(TemplateBase template, ApplyImportRule rule, CheckResult result)
		{
			MessageEventArgs messageEventArgs;
			if (template == null || rule == null || result == null)
			{
				return;
			}
			if (!this.CanImport(result))
			{
				messageEventArgs = new MessageEventArgs(LanguagePackage.FindKey("ImportDataFailed"), MessageTypeEnum.SimpleMessage);
				base.OnMessageHandler(messageEventArgs);
				return;
			}
			if (!this.IsSureToImport(result))
			{
				return;
			}
			// The ApplyParam with Index 0 names the rule type parameter; one must exist, or
			// FirstOrDefault yields null and reading ParamId throws.
			int ruleTypePbId = rule.ApplyParamCollection.FirstOrDefault((ApplyParam x) => x.Index == 0).ParamId;
			ParamBase paramBase = template.FindParamBase(new List<int> { ruleTypePbId }).FirstOrDefault<ParamBase>();
			if (paramBase == null)
			{
				return;
			}
			// Analyses the template's current rule type first; when the imported type differs, the
			// link runs with the new value and the analysis is repeated with it, before any data
			// is written.
			ConventionalDialExtend.AnalyzingDialRuleType(paramBase.Value);
			if (result.RuleTypeIsChanged)
			{
				ParamBase paramBase2 = result.GroupResult.SelectMany(x => x.Params).FirstOrDefault(x => x.Id == ruleTypePbId);
				if (paramBase2 == null)
				{
					return;
				}
				ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(paramBase, paramBase2.Value));
				ConventionalDialExtend.AnalyzingDialRuleType(paramBase2.Value);
			}
			// Parameters are written before tables here, while ImportRuleBase writes tables first.
			this.UpdateParams(result.GroupResult, template);
			this.UpdateTables(result.TableResult, template);
			this.UpdateTable2Ds(result.Table2DResult, template);
		}

		/// <summary>
		/// Asks a different confirmation depending on whether the rule type changed; a cancel stops
		/// the import.
		/// </summary>
		private bool IsSureToImport(CheckResult result)
		{
			if (result.RuleTypeIsChanged)
			{
				MessageEventArgs messageEventArgs = new MessageEventArgs(LanguagePackage.FindKey("RuleTypeChanged"), MessageTypeEnum.DialogMessage);
				base.OnMessageHandler(messageEventArgs);
				if (messageEventArgs.IsCancel)
				{
					return false;
				}
			}
			else
			{
				MessageEventArgs messageEventArgs2 = new MessageEventArgs(LanguagePackage.FindKey("ImportTable"), MessageTypeEnum.DialogMessage);
				base.OnMessageHandler(messageEventArgs2);
				if (messageEventArgs2.IsCancel)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Importing needs a non-null result that is successful and has a valid rule type.
		/// </summary>
		private bool CanImport(CheckResult result)
		{
			if (result == null || !result.IsValidRuleType || !result.IsSuccess)
			{
				return false;
			}
			return true;
		}
	}
}
