/*
 * Checks and imports data into a template. ApplyCheckRule picks a protected virtual overload from
 * rule.Mode: parameter groups, a table, a 2D table, or mixed content. The overloads are empty
 * here, so derived classes override them. Any exception is caught, logged and stored in the
 * CheckResult. The remaining helpers validate row values against template parameters and read
 * table columns. UpdateParams, UpdateTables and UpdateTable2Ds write checked results back into the
 * template's blocks and run link rules through ComplexLinkService, while user messages go out
 * through the MessageHandler callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.InterActionData;

namespace WELRITO.DataCheck
{
	public class CheckRuleBase : ICheckRule
	{
		/// <summary>
		/// Rule number of this check; the import rules in this document override it with fixed
		/// values such as 5001, 5003 and 5004.
		/// </summary>
		public virtual int Rule
		{
			get;
			set;
		}

		public virtual int BlockId
		{
			get;
			set;
		}

		public virtual bool IsNeedAppliedRule
		{
			get;
			set;
		}

		/// <summary>
		/// IsNeedAppliedRule starts as true for every instance.
		/// </summary>
		public CheckRuleBase()
		{
			this.IsNeedAppliedRule = true;
		}

		/// <summary>
		/// Optional callback for user messages; when it is null, OnMessageHandler drops the
		/// message. The import rules read IsCancel from the args after the call returns, so a
		/// dialog answer must be written into the args before the handler returns.
		/// </summary>
		public Action<MessageEventArgs> MessageHandler
		{
			get;
			set;
		}

		protected void OnMessageHandler(MessageEventArgs args)
		{
			if (this.MessageHandler != null)
			{
				this.MessageHandler(args);
			}
		}

		/// <summary>
		/// Mode 1 checks parameter groups, 2 a table, 4 a 2D table and 7 the whole content; any
		/// other mode does nothing. For modes 2 and 4, the table is looked up by rule.BlockId. If
		/// no key matches, FirstOrDefault yields a default pair whose Value is null, so the
		/// overload receives null.
		/// </summary>
		public virtual void ApplyCheckRule(TemplateBase template, FileContentData contentData, DataCheckRule rule, CheckResult result)
		{
			try
			{
				switch (rule.Mode)
				{
					case 1:
						this.ApplyCheckRule(template, contentData.ParamGroupsData, rule, result);
						break;
					case 2:
						// A missing table dictionary skips the check without marking the result.
						if (contentData.TablesData != null)
						{
							TableInformation table = contentData.TablesData.FirstOrDefault((KeyValuePair<int, TableInformation> x) => x.Key == rule.BlockId).Value;
							this.ApplyCheckRule(template, table, rule, result);
						}
						break;
					case 4:
						if (contentData.Table2DsData != null)
						{
							Table2DInformation table2D = contentData.Table2DsData.FirstOrDefault((KeyValuePair<int, Table2DInformation> x) => x.Key == rule.BlockId).Value;
							this.ApplyCheckRule(template, table2D, rule, result);
						}
						break;
					case 7:
						this.ApplyMixCheckRule(template, contentData, rule, result);
						break;
				}
			}
			catch (Exception ex)
			{
				string message = string.Format("ApplyCheckRule is Error:{0} ", ex, rule.CheckRule.ToString());
				// A failure turns the whole result unsuccessful and stores the message in
				// ErrorMessage.
				result.IsSuccess = false;
				result.ErrorMessage = message;
				DotNet.Log4Net.LogBuilder.Logger.Error(message);
			}
		}

		protected virtual void ApplyCheckRule(TemplateBase template, ParamGroupsInformation paramsData, DataCheckRule rule, CheckResult result)
		{
		}

		protected virtual void ApplyCheckRule(TemplateBase template, TableInformation table, DataCheckRule rule, CheckResult result)
		{
		}

		protected virtual void ApplyCheckRule(TemplateBase template, Table2DInformation table2D, DataCheckRule rule, CheckResult result)
		{
		}

		protected virtual void ApplyMixCheckRule(TemplateBase template, FileContentData contentData, DataCheckRule rule, CheckResult result)
		{
		}

		/// <summary>
		/// Returns true for every input.
		/// </summary>
		public bool ApplyRule(TemplateBase template, CheckResult data, DataCheckRule rule)
		{
			return true;
		}

		/// <summary>
		/// Does nothing here; the import rules override it.
		/// </summary>
		public virtual void ApplyImportDataRule(TemplateBase template, ApplyImportRule rule, CheckResult result)
		{
		}

		/// <summary>
		/// Uses the table's DataTemplate, or else the 2D table's, and returns null when the block
		/// has neither. Each column name must parse as an int parameter id, or int.Parse throws.
		/// Example: column "12" with cell " 5 " sets parameter 12 of the new row to "5" without
		/// firing links; columns with no matching parameter are ignored.
		/// </summary>
		protected virtual RowItemParam DataRowToRowItem(DataRow row, BlockData block)
		{
			RowItemParam rowItemParam = null;
			if (block.Table != null)
			{
				rowItemParam = block.Table.DataTemplate;
			}
			else
			{
				if (block.Table2D != null)
				{
					rowItemParam = block.Table2D.DataTemplate;
				}
			}
			if (rowItemParam == null)
			{
				return null;
			}
			RowItemParam rowItemParam2 = new RowItemParam(block.ID, rowItemParam);
			for (int i = 0; i < row.Table.Columns.Count; i++)
			{
				int id = int.Parse(row.Table.Columns[i].ToString());
				ParamBase paramByParamId = rowItemParam2.GetParamByParamId(id);
				if (paramByParamId != null)
				{
					paramByParamId.SetUIValueWithoutLink(row[i].ToString().Trim());
				}
			}
			return rowItemParam2;
		}

		/// <summary>
		/// Checks every column instead of stopping at the first failure, so each matching parameter
		/// gets a ValidationResult. VirtualParam entries and unknown ids are skipped.
		/// </summary>
		protected bool IsValidData(DataRow row, RowItemParam templateRow)
		{
			bool result = true;
			for (int i = 0; i < row.Table.Columns.Count; i++)
			{
				int id = int.Parse(row.Table.Columns[i].ToString());
				ParamBase paramByParamId = templateRow.GetParamByParamId(id);
				if (paramByParamId != null)
				{
					if (!(paramByParamId is VirtualParam))
					{
						bool flag = this.ParamValueValid(row[i].ToString().Trim(), paramByParamId);
						if (!flag)
						{
							result = false;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Stores NoError or ErrorValue in the parameter's ValidationResult, then returns the
		/// CheckUiValue verdict.
		/// </summary>
		protected bool ParamValueValid(string value, ParamBase currentParam)
		{
			bool flag = currentParam.CheckUiValue(value);
			if (flag)
			{
				this.SetValidateResult(currentParam, "", true, ErrorTypeEnum.NoError);
			}
			else
			{
				this.SetValidateResult(currentParam, value, false, ErrorTypeEnum.ErrorValue);
			}
			return flag;
		}

		/// <summary>
		/// Replaces ValidationResult with a new object that carries only errorType.
		/// </summary>
		protected void SetValidateResult(ParamBase currentParam, string value = "", bool isCorrect = false, ErrorTypeEnum errorType = ErrorTypeEnum.ErrorValue)
		{
			currentParam.ValidationResult = new ValidateResult
			{
				ErrorType = errorType
			};
		}

		/// <summary>
		/// Returns the text of every non-blank cell in the column named paramId, in row order;
		/// blank and whitespace cells are dropped.
		/// </summary>
		protected IEnumerable<string> GetColumnValuesFromDataTable(DataTable table, int paramId)
		{
			int index = this.GetColoumIndex(table, paramId);
			List<string> list = (from r in table.AsEnumerable()
				select r[index].ToString() into x
				where !string.IsNullOrWhiteSpace(x)
				select x).ToList<string>();
			return list ?? new List<string>();
		}

		/// <summary>
		/// Matches each non-null template attach parameter to imported attach data by Id. By
		/// default it works on a DeepClone; with isDeepClone false, the template's own parameter
		/// receives the value. Only parameters with matching data are added. A failed value is
		/// still added but marks both tableInfo and its AttachParams as unsuccessful.
		/// tableInfomation.AttacParamsData must not be null.
		/// </summary>
		protected void SetAttachParams(ICollection<ParamBase> templateAttachParams, TableInformation tableInfomation, TableInfo tableInfo, bool isDeepClone = true)
		{
			using (IEnumerator<ParamBase> enumerator = templateAttachParams.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ParamBase attachParam = enumerator.Current;
					if (attachParam != null)
					{
						List<ParamInformation> paramsData = tableInfomation.AttacParamsData.ParamsData;
						ParamInformation paramInformation = paramsData.FirstOrDefault((ParamInformation x) => x.Id == attachParam.Id);
						ParamBase paramBase = attachParam;
						if (isDeepClone)
						{
							paramBase = attachParam.DeepClone(false);
						}
						if (paramInformation != null)
						{
							paramBase.SetUIValueWithoutLink(paramInformation.Value);
							bool flag = this.IsValidUiValue(paramBase, paramInformation.Value);
							if (!flag)
							{
								tableInfo.IsSuccess = false;
								tableInfo.AttachParams.IsSuccess = false;
							}
							tableInfo.AttachParams.Params.Add(paramBase);
						}
					}
				}
			}
		}

		/// <summary>
		/// Compares each trimmed column name with the id's decimal text and returns the first
		/// match, or -1. Example: columns "3" and " 7 " with id 7 give 1.
		/// </summary>
		protected int GetColoumIndex(DataTable table, int id)
		{
			int result = -1;
			for (int i = 0; i < table.Columns.Count; i++)
			{
				if (table.Columns[i].ToString().Trim() == id.ToString())
				{
					result = i;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// A null parameter returns false and records nothing; otherwise this does the same work as
		/// ParamValueValid.
		/// </summary>
		protected bool IsValidUiValue(ParamBase pb, string value)
		{
			if (pb == null)
			{
				return false;
			}
			bool flag = pb.CheckUiValue(value);
			if (flag)
			{
				pb.ValidationResult = new ValidateResult
				{
					ErrorType = ErrorTypeEnum.NoError
				};
			}
			else
			{
				pb.ValidationResult = new ValidateResult
				{
					ErrorType = ErrorTypeEnum.ErrorValue
				};
			}
			return flag;
		}

		/// <summary>
		/// Only the value is trimmed, so list entries must already be trimmed. The match is exact
		/// and case-sensitive, and value must not be null. Example: " A" matches "A", but "A" does
		/// not match a list entry " A".
		/// </summary>
		protected bool IsExist(string value, List<string> datas)
		{
			bool result = false;
			if (datas == null || !datas.Any<string>())
			{
				return result;
			}
			if (datas.Contains(value.Trim()))
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Collects the UiValue of paramId from each row in order, keeping duplicates; null rows
		/// and rows without the parameter are skipped.
		/// </summary>
		protected ICollection<string> GetIdCollection(ICollection<RowItemParam> rows, int paramId)
		{
			List<string> result = new List<string>();
			rows.ToList<RowItemParam>().ForEach(delegate(RowItemParam x)
			{
				if (x != null)
				{
					ParamBase paramByParamId = x.GetParamByParamId(paramId);
					if (paramByParamId != null)
					{
						result.Add(paramByParamId.UiValue);
					}
				}
			});
			return result;
		}

		/// <summary>
		/// Flattens all groups' parameters and finds the template parameters with those ids. On
		/// each one it copies the dial types, the range (when present), the UI type and the value.
		/// If several groups hold the same Id, the first one found wins.
		/// </summary>
		protected void UpdateParams(ICollection<GroupInfo> groupInfos, TemplateBase template)
		{
			if (groupInfos == null || template == null)
			{
				return;
			}
			List<ParamBase> list = groupInfos.SelectMany((GroupInfo x) => x.Params).ToList<ParamBase>();
			if (!list.Any<ParamBase>())
			{
				return;
			}
			List<int> ids = (from x in list
				select x.Id).ToList<int>();
			ICollection<ParamBase> collection = template.FindParamBase(ids);
			using (IEnumerator<ParamBase> enumerator = collection.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ParamBase templateParam = enumerator.Current;
					ParamBase paramBase = list.FirstOrDefault((ParamBase x) => x.Id == templateParam.Id);
					if (paramBase != null)
					{
						templateParam.DialRuleType = paramBase.DialRuleType;
						templateParam.DialIdType = paramBase.DialIdType;
						if (paramBase.CollectionRange != null)
						{
							templateParam.SetRange(paramBase.CollectionRange.Values, true);
						}
						templateParam.SetUiType(paramBase.UiType);
						templateParam.Value = paramBase.Value;
					}
				}
			}
		}

		/// <summary>
		/// For each table block found in the template, every existing row is deleted and the
		/// non-null imported rows are added as the same objects, not copies. Example: three
		/// imported rows with one null give num 2. A single BatchAddRowArgs with that count then
		/// lets link rules run once per table.
		/// </summary>
		protected void UpdateTables(ICollection<TableInfo> tableInfos, TemplateBase template)
		{
			if (tableInfos == null || template == null)
			{
				return;
			}
			if (!tableInfos.Any<TableInfo>())
			{
				return;
			}
			foreach (TableInfo current in tableInfos)
			{
				if (current != null)
				{
					BlockData blockData = BlockDataFactory.Instance.FindBlockData(current.BlockId, template, false);
					if (blockData != null)
					{
						TableParam table = blockData.Table;
						if (table != null)
						{
							table.DeleteAllRows();
							int num = 0;
							foreach (RowItemParam current2 in current.Rows)
							{
								if (current2 != null)
								{
									table.RowParams.Add(current2);
									num++;
								}
							}
							// Runs even when num is 0, so links also see a table that was emptied.
							ComplexLinkService.Instance.TryAppliedLink(template, new BatchAddRowArgs(num, table, null));
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces every page of each 2D table with one new page per non-null imported TableInfo.
		/// Tables whose TableParams is null are left untouched.
		/// </summary>
		protected void UpdateTable2Ds(ICollection<Table2DInfo> table2DInfos, TemplateBase template)
		{
			if (table2DInfos == null || template == null)
			{
				return;
			}
			if (!table2DInfos.Any<Table2DInfo>())
			{
				return;
			}
			foreach (Table2DInfo current in table2DInfos)
			{
				if (current != null)
				{
					BlockData blockData = BlockDataFactory.Instance.FindBlockData(current.BlockId, template, false);
					if (blockData != null)
					{
						Table2dParam table2D = blockData.Table2D;
						if (table2D != null)
						{
							if (table2D.TableParams != null)
							{
								table2D.TableParams.Clear();
								foreach (TableInfo current2 in current.Tables)
								{
									if (current2 != null)
									{
										TableParam tableParam = table2D.AddPage(true);
										tableParam.Name = current2.Name;
										this.UpdateAttachDatas(tableParam, current2.AttachParams);
										// Clears the fresh page before adding the imported rows,
										// so the page holds only those rows.
										tableParam.DeleteAllRows();
										foreach (RowItemParam current3 in current2.Rows)
										{
											if (current3 != null)
											{
												tableParam.RowParams.Add(current3);
											}
										}
										// Link rules run once per added page.
										ComplexLinkService.Instance.TryAppliedLink(template, new AddTableArgs(tableParam, table2D));
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Updates the page's existing attached parameters matched by Id; imported parameters with
		/// no match are ignored. The same fields are copied as in UpdateParams.
		/// </summary>
		private void UpdateAttachDatas(TableParam tableParam, AttachParamsInfo attachParamsInfo)
		{
			if (attachParamsInfo == null || attachParamsInfo.Params == null || !attachParamsInfo.Params.Any<ParamBase>())
			{
				return;
			}
			using (IEnumerator<ParamBase> enumerator = attachParamsInfo.Params.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ParamBase pb = enumerator.Current;
					if (pb != null)
					{
						ParamBase paramBase = tableParam.AttachedData.FirstOrDefault((ParamBase x) => x.Id == pb.Id);
						if (paramBase != null)
						{
							paramBase.DialRuleType = pb.DialRuleType;
							paramBase.DialIdType = pb.DialIdType;
							if (pb.CollectionRange != null)
							{
								paramBase.SetRange(pb.CollectionRange.Values, true);
							}
							paramBase.SetUiType(pb.UiType);
							paramBase.Value = pb.Value;
						}
					}
				}
			}
		}
	}
}
