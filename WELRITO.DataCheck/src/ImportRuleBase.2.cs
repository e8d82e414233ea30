/*
 * Imports a checked result into a template for rules built on it, such as 5003 and 5004. A failed
 * or invalid result only shows an "ImportErrorData" message. Otherwise the user confirms through a
 * dialog, and the tables, 2D tables and then the parameters are written. CanImport and
 * IsSureToImport are virtual so derived rules can change the gate or the confirmation.
 */
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataCheck
{
	public class ImportRuleBase : CheckRuleBase
	{
		public override void ApplyImportDataRule(TemplateBase template, ApplyImportRule rule, CheckResult result)
		{
			if (template == null || rule == null || result == null)
			{
				return;
			}
			if (!this.CanImport(result))
			{
				MessageEventArgs args = new MessageEventArgs(LanguagePackage.FindKey("ImportErrorData"), MessageTypeEnum.SimpleMessage);
				base.OnMessageHandler(args);
				return;
			}
			if (!this.IsSureToImport(result))
			{
				return;
			}
			// Tables and 2D tables are written before the parameters.
			this.UpdateTables(result.TableResult, template);
			this.UpdateTable2Ds(result.Table2DResult, template);
			this.UpdateParams(result.GroupResult, template);
		}

		/// <summary>
		/// A cancel on either dialog aborts the import before anything is written.
		/// </summary>
		protected virtual bool IsSureToImport(CheckResult result)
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

		protected virtual bool CanImport(CheckResult result)
		{
			if (result == null || !result.IsValidRuleType || !result.IsSuccess)
			{
				return false;
			}
			return true;
		}
	}
}
