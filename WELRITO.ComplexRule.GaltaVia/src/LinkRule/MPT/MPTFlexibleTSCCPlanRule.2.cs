/*
 * Keeps a table of channel-number blocks in step for a flexible plan: each row holds a start and
 * end channel number plus receive and transmit base frequencies and spacings, and the handlers
 * push rows toward covering channels 1 through 1023, each row starting one after the previous row
 * ends. AppliedPassivityParamRule is the single entry point; it sorts incoming events (initial
 * load when args is null, a switch change, a cell edit, a row edit, row adds and deletes) and
 * hands each to a handler. Handlers rewrite neighbouring rows' boundaries, then
 * UpdateChannelNumberParamValueRange narrows each row's channel limits and
 * UpdateBaseFrequencyParamValueRange bounds its base frequencies from the template's model number.
 * Cached base-frequency RAM limits live in fields shared by all calls on one instance.
 */
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Special;
using WELRITO.DataManager;
using G2CPS.DBService;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
	/// <summary>
	/// Exported through MEF as an IComplexRule so a composition container can pick the rule up
	/// without a direct reference.
	/// </summary>
	[Export(typeof(IComplexRule))]
	public class MPTFlexibleTSCCPlanRule : ComlpexRuleBase
	{
		/// <summary>
		/// Divisor turning a base-frequency RAM value into the UI number written in range strings;
		/// a RAM value of 1500000 shows as 1.5.
		/// </summary>
		private readonly int _unitStep = 1000000;
		/// <summary>
		/// Lowest channel of the plan; the first row's start is pinned to it.
		/// </summary>
		private int _startChannelNumber = 1;
		/// <summary>
		/// Highest channel of the plan; the last row's end is pinned to it, and per-row end maxima
		/// are counted back from it.
		/// </summary>
		private int _endChannelNumber = 1023;
		/// <summary>
		/// Value of the switch parameter (initiative index 0) that disables the table and enables
		/// the five standalone parameters.
		/// </summary>
		private string _disableFlexibleControlChannel = "0";

		/// <summary>
		/// Cached receive base-frequency RAM limits taken from the parameter's first range. Both
		/// start at 0; while min equals max the cache counts as unloaded and is read again on the
		/// next frequency update.
		/// </summary>
		private int _rxBaseFrequencyMinRamValue = 0;
		private int _rxBaseFrequencyMaxRamValue = 0;
		/// <summary>
		/// Same cache for the transmit base frequency.
		/// </summary>
		private int _txBaseFrequencyMinRamValue = 0;
		private int _txBaseFrequencyMaxRamValue = 0;


		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.G2MPT;
		}

		public override int GetLinkType()
		{
			return 8015;
		}

		/// <summary>
		/// Dispatches on the type of args. Returns null when any input other than args is missing,
		/// and for every event whose changes are applied in place; only a switch change and an edit
		/// of a handled cell return parameters to the caller.
		/// </summary>
		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
			ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args,
			TemplateBase template = null)
		{
			if (initiativeParamBases == null)
			{
				return null;
			}

			if (passivityParamBases == null)
			{
				return null;
			}

			if (relation == null)
			{
				return null;
			}

			if (template == null)
			{
				return null;
			}
			
			// A null args is the initial load: boundaries and limits are set up first, then enable
			// states follow the switch.
			if (args == null)
			{
				InitTSCCParams(template, relation);
				UpdateTSCCState(template, relation);
			}
			//控件值改变
			else if (args is ValueChangedArgs)
			{
				// Enable states are refreshed for any value change, but the table is returned only
				// when the changed parameter is the switch itself.
				TableParam tableParam = UpdateTSCCState(template, relation);

				var theArgs = args as ValueChangedArgs;
				if (theArgs != null)
				{
					if (theArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId)
					{
						return new List<ParamBase> {tableParam};
					}
				}
			}
			else if (args is RowValueChangedArgs)
			{
				var theArgs = args as RowValueChangedArgs;

				// Only edits to the cells tied to initiative indexes 1 to 4 are handled; any other
				// cell edit falls through to return null.
				if (theArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId) ||
					(theArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId)) ||
					(theArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId)) ||
					(theArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId)))
				{
					List<ParamBase> paramBases = new List<ParamBase>();

					// Indexes 1 and 2 are the channel cells; they are checked for start not above
					// end before any limit is recalculated.
					if ((theArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId)) ||
						(theArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId)))
					{
						paramBases.AddRange(SetChannelNumberParamValue(relation, theArgs));
						//修改起止信道号错误时仅返回错误的控件值
						if (paramBases.Count <= 1)
						{
							return paramBases;
						}

						// With a valid pair, channel limits are recomputed before frequency
						// limits, since the frequency maximum depends on the row's channel span.
						UpdateChannelNumberParamValueRange(template, relation, theArgs.CurrentRow);
					}

					// Frequency limits are refreshed for all four handled indexes, and the receive
					// and transmit parameters are appended to the returned list.
					paramBases.AddRange(UpdateBaseFrequencyParamValueRange(theArgs.CurrentRow, relation, template.ModelNumber));

					return paramBases;
				}
			}
			else if (args is RowChangedArgs)
			{
				var theArgs = args as RowChangedArgs;

				// A whole-row edit is compared with its source row to decide which neighbours to
				// adjust.
				RowChangedHandle(template, relation, theArgs);
			}
			else if (args is AddRowArgs)
			{
				// Single and batch adds share one handler, which reads the added count from the
				// args type.
				AddRowHandle(template, relation, args);
			}
			else if (args is BatchAddRowArgs)
			{
				AddRowHandle(template, relation, args);
			}
			else if (args is DeleteRowArgs)
			{
				// Single and batch deletes share one handler that rebuilds boundaries from the
				// remaining rows.
				DeleteRowHandle(template, relation, args);
			}
			else if (args is BatchDeleteRowArgs)
			{
				DeleteRowHandle(template, relation, args);
			}

			return null;
		}
		
		/// <summary>
		/// Widens the table's outer edges on first load: a first-row start above 1 is lowered to 1
		/// and a last-row end below 1023 is raised to 1023, then every row's channel and frequency
		/// limits are recomputed top to bottom. Values between the outer edges are not moved here.
		/// </summary>
		private void InitTSCCParams(TemplateBase template, WELRITO.Config.ComplexLink relation)
		{
			BlockData tableData = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template);
			TableParam tableParam = tableData.Table;

			RowItemParam firstRow = tableParam.RowParams.FirstOrDefault();
			ParamBase startChannelNumberParam = firstRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
			// int.Parse on the stored text, so non-numeric text throws FormatException.
			int startChannelNumber = int.Parse(startChannelNumberParam.Value);
			if (startChannelNumber > _startChannelNumber)
			{
				startChannelNumberParam.SetRamValue(_startChannelNumber.ToString(), false);
			}

			RowItemParam lastRow = tableParam.RowParams.LastOrDefault();
			ParamBase endChannelNumberParam = lastRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
			int endChannelNumber = int.Parse(endChannelNumberParam.Value);
			if (endChannelNumber < _endChannelNumber)
			{
				endChannelNumberParam.SetRamValue(_endChannelNumber.ToString(), false);
			}

			//更新基准频率的约束条件和起止信道号
			foreach (var row in tableParam.RowParams)
			{
				UpdateChannelNumberParamValueRange(template, relation, row);

				UpdateBaseFrequencyParamValueRange(row, relation, template.ModelNumber);
			}
		}

		/// <summary>
		/// Shows either the table or the five standalone parameters (passivity indexes 0 to 4):
		/// switch value "0" disables the table and enables the five, any other value does the
		/// opposite. Returns the table so the caller can hand it back for refresh.
		/// </summary>
		private TableParam UpdateTSCCState(TemplateBase template, WELRITO.Config.ComplexLink relation)
		{
			ParamBase initiativeParam = template.GetParamBase(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

			BlockData tableBlockData = BlockDataFactory.Instance.FindBlockData(relation
				.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template);
			TableParam tableParam = tableBlockData.Table;

			ParamBase passivityParam1 = template.GetParamBase(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
			ParamBase passivityParam2 = template.GetParamBase(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
			ParamBase passivityParam3 = template.GetParamBase(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
			ParamBase passivityParam4 = template.GetParamBase(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
			ParamBase passivityParam5 = template.GetParamBase(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);

			if (initiativeParam.Value.Equals(_disableFlexibleControlChannel))
			{
				tableParam.Enable = false;

				passivityParam1.Enable = true;
				passivityParam2.Enable = true;
				passivityParam3.Enable = true;
				passivityParam4.Enable = true;
				passivityParam5.Enable = true;
			}
			else
			{
				tableParam.Enable = true;

				passivityParam1.Enable = false;
				passivityParam2.Enable = false;
				passivityParam3.Enable = false;
				passivityParam4.Enable = false;
				passivityParam5.Enable = false;
			}

			return tableParam;
		}

		/// <summary>
		/// Checks the edited row's start against its end. When start exceeds end, it reports an
		/// error, writes ChangedValue into whichever cell was edited and returns just that cell;
		/// otherwise it returns both cells. The caller treats a list of one as the failure case.
		/// </summary>
		private List<ParamBase> SetChannelNumberParamValue(WELRITO.Config.ComplexLink relation,
			RowValueChangedArgs theArgs)
		{
			RowItemParam row = theArgs.CurrentRow;
			ParamBase startChannelNumberParam = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
			ParamBase endChannelNumberParam = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
			int startChannelNumber = int.Parse(startChannelNumberParam.Value);
			int endChannelNumber = int.Parse(endChannelNumberParam.Value);


			List<ParamBase> paramBases = new List<ParamBase>();
			if (startChannelNumber > endChannelNumber)
			{
				string alert = null;
				// The message key depends on which cell was edited; both aliases are then
				// formatted into it, start first.
				if (startChannelNumberParam.Id == theArgs.ParamId)
				{
					alert = LanguagePackage.FindKey("CanNotMoreThan");
				}
				else
				{
					alert = LanguagePackage.FindKey("CanNotLessThan");
				}

				string message = null;
				// Chinese aliases are used only for zh-CN; every other language gets the English
				// aliases.
				if (LanguagePackage.CurrentLanguageType == "zh-CN")
				{
					message = string.Format(alert, startChannelNumberParam.AliasCn, endChannelNumberParam.AliasCn);
				}
				else
				{
					message = string.Format(alert, startChannelNumberParam.AliasEn, endChannelNumberParam.AliasEn);
				}

				MessageEventArgs messageArgs = new MessageEventArgs(message, MessageTypeEnum.Error);
				OnMessageHandler(messageArgs);

				ParamBase old = theArgs.CurrentRow.GetParamByParamId(theArgs.ParamId);
				old.SetRamValue(theArgs.ChangedValue, false);                
				paramBases.Add(old);

				return paramBases;
			}
			else
			{
				paramBases.Add(startChannelNumberParam);
				paramBases.Add(endChannelNumberParam);

				return paramBases;
			}
		}

		/// <summary>
		/// Assigns channel numbers to rows just appended at the end of the table. Each new row gets
		/// one channel counted back from 1023, and the row before the new block is then cut to end
		/// right before them. Example with 4 rows after adding 2: row 2 gets 1022 to 1022, row 3
		/// gets 1023 to 1023, and row 1 is cut to end at 1021.
		/// </summary>
		private void AddRowHandle(TemplateBase template, WELRITO.Config.ComplexLink relation, BaseSourceArgs args)
		{
			TableParam tableParam = null;
			int addCount = 0;
			if (args is AddRowArgs)
			{
				var theArgs = args as AddRowArgs;
				tableParam = theArgs.CurrentTable;
				addCount = 1;
			}
			else if (args is BatchAddRowArgs)
			{
				var theArgs = args as BatchAddRowArgs;
				tableParam = theArgs.CurrentTable;
				addCount = theArgs.AddCount;
			}

			if (tableParam == null)
			{
				return;
			}

			// A count larger than the table cannot describe rows at its end, so nothing is
			// changed.
			if (addCount > tableParam.RowParams.Count)
			{
				return;
			}

			for (int i = tableParam.RowParams.Count - addCount; i < tableParam.RowParams.Count; i++)
			{
				var row = tableParam.RowParams[i];
				ParamBase startChannelNumberParam =
					row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
				ParamBase endChannelNumberParam =
					row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);

				//更新起止信道号的约束条件
				string ramRanges1 = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", _startChannelNumber,
					_endChannelNumber, _startChannelNumber, _endChannelNumber);
				// Both cells first get the full 1 to 1023 span; UpdateChannelNumberParamValueRange
				// narrows them once the defaults are written.
				startChannelNumberParam.SetRange(new List<string> {ramRanges1});
				endChannelNumberParam.SetRange(new List<string> {ramRanges1});

				//更新起止信道号的默认值
				int startValue = _endChannelNumber - (tableParam.RowParams.Count - i) + 1;
				startChannelNumberParam.SetRamValue(startValue.ToString(), false);
				if (tableParam.RowParams.Count - 1 == i)
				{
					endChannelNumberParam.SetRamValue(_endChannelNumber.ToString(), false);
				}
				else
				{
					endChannelNumberParam.SetRamValue(startValue.ToString(), false);
				}

				UpdateChannelNumberParamValueRange(template, relation, row);

				UpdateBaseFrequencyParamValueRange(row, relation, template.ModelNumber);
			}

			// The first new row drives ForwardSetChannelNumberParamValue, which moves the
			// preceding row's end, and earlier rows if needed, below the new block.
			RowItemParam addNewRow = tableParam.RowParams[tableParam.RowParams.Count - addCount];

			ForwardSetChannelNumberParamValue(template, relation, addNewRow);
		}

		/// <summary>
		/// Closes gaps left by removed rows by walking the remaining rows from the top: each row's
		/// end becomes the next row's start minus one, the first row starts at 1 and the last ends
		/// at 1023. Example: rows 1-100 and 201-1023 left after a delete become 1-200 and 201-1023.
		/// Starts of rows after the first are not changed.
		/// </summary>
		private void DeleteRowHandle(TemplateBase template, WELRITO.Config.ComplexLink relation, BaseSourceArgs args)
		{
			TableParam tableParam = null;
			DeleteRowArgs deleteArgs;
			BatchDeleteRowArgs batchDeleteArgs;

			if (args is DeleteRowArgs)
			{
				deleteArgs = args as DeleteRowArgs;
				tableParam = deleteArgs.CurrentTable;
			}
			else if (args is BatchDeleteRowArgs)
			{
				batchDeleteArgs = args as BatchDeleteRowArgs;
				tableParam = batchDeleteArgs.CurrentTable;
			}

			if (tableParam == null)
			{
				return;
			}

			foreach (var row in tableParam.RowParams)
			{
				ParamBase startChannelNumberParam =
					row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
				ParamBase endChannelNumberParam =
					row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
				
				string ramRanges1 = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", _startChannelNumber,
					_endChannelNumber, _startChannelNumber, _endChannelNumber);
				startChannelNumberParam.SetRange(new List<string> {ramRanges1});
				endChannelNumberParam.SetRange(new List<string> {ramRanges1});
				
				// Row 0 has its start re-pinned to channel 1 so the table still begins there when
				// the old first row was removed.
				int rowIndex = tableParam.RowParams.IndexOf(row);
				if (rowIndex == 0)
				{
					startChannelNumberParam.SetRamValue(_startChannelNumber.ToString(), false);
				}

				if (tableParam.RowParams.IndexOf(row) == tableParam.RowParams.Count-1)
				{
					endChannelNumberParam.SetRamValue(_endChannelNumber.ToString(), false);
					
					UpdateChannelNumberParamValueRange(template, relation, row);

					// The last row stops the loop, so its base-frequency range is refreshed here.
					UpdateBaseFrequencyParamValueRange(row, relation, template.ModelNumber);
					break;
				}
				else
				{
					int endChannelNumber = int.Parse(endChannelNumberParam.Value);

					RowItemParam nextRow = tableParam.RowParams[rowIndex + 1];
					ParamBase nextStartChannelNumberParam =
						nextRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
					// The next row's start still holds its old value, since this loop rewrites
					// only end cells and row 0's start.
					int nextStartValue = int.Parse(nextStartChannelNumberParam.Value) - 1;
					endChannelNumberParam.SetRamValue(nextStartValue.ToString(), false);
				}

				UpdateChannelNumberParamValueRange(template, relation, row);

				UpdateBaseFrequencyParamValueRange(row, relation, template.ModelNumber);
			}
		}

		/// <summary>
		/// Compares the edited row with its source copy as strings and pushes a changed start to
		/// the row above and a changed end to the row below; both can run for one edit.
		/// </summary>
		private void RowChangedHandle(TemplateBase template, WELRITO.Config.ComplexLink relation, RowChangedArgs args)
		{
			string currentStartNumber =
				args.CurrentRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId).Value;
			string sourceStartNumber =
				args.SourceRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId).Value;
			if (!currentStartNumber.Equals(sourceStartNumber))
			{
				ForwardSetChannelNumberParamValue(template, relation, args.CurrentRow);
			}

			string currentEndNumber =
				args.CurrentRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId).Value;
			string sourceEndNumber =
				args.SourceRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId).Value;
			if (!currentEndNumber.Equals(sourceEndNumber))
			{
				BackwardSetChannelNumberParamValue(template, relation, args.CurrentRow);
			}
		}

		/// <summary>
		/// Makes the previous row end right before this row's start. If the start moved down past
		/// the previous row's start as well, that start is lowered to match and the method recurses
		/// upward. Example: rows 1-10, 11-20, 21-30 with row 2's start set to 10 give row 1 end 9
		/// and start 9, then row 0 end 8, for 1-8, 9-9, 10-30.
		/// </summary>
		private void ForwardSetChannelNumberParamValue(TemplateBase template, WELRITO.Config.ComplexLink relation,
			RowItemParam row)
		{
			BlockData tableBlockData = BlockDataFactory.Instance.FindBlockData(relation
				.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template);
			TableParam tableParam = tableBlockData.Table;

			ParamBase startChannelNumberParam =
				row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
			int startChannelNumber = int.Parse(startChannelNumberParam.Value);

			int rowIndex = tableParam.RowParams.IndexOf(row);
			// The first row has no row above, and a row not found gives -1; both stop here.
			if (rowIndex <= 0)
			{
				return;
			}

			RowItemParam preRow = tableParam.RowParams[rowIndex - 1];
			ParamBase endChannelNumberParam =
				preRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
			int endChannelNumber = int.Parse(endChannelNumberParam.Value);

			int endValue = startChannelNumber - 1;
			// Already adjacent: nothing changes and no limits are recalculated.
			if (endChannelNumber == endValue)
			{
				return;
			}
			
			string ramRanges1 = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", _startChannelNumber,
				_endChannelNumber, _startChannelNumber, _endChannelNumber);
			endChannelNumberParam.SetRange(new List<string> {ramRanges1});
			endChannelNumberParam.SetRamValue(endValue.ToString(), false);

			// Only a start that moved down can overrun the row above; a start that moved up just
			// lengthens that row.
			if (endChannelNumber > endValue)
			{
				ParamBase preStartChannelNumberParam =
					preRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
				int preStartChannelNumber = int.Parse(preStartChannelNumberParam.Value);
				if (preStartChannelNumber > endValue)
				{
					preStartChannelNumberParam.SetRange(new List<string>() {ramRanges1});
					preStartChannelNumberParam.SetRamValue(endValue.ToString(), false);

					ForwardSetChannelNumberParamValue(template, relation, preRow);
				}
			}

			// Limits of the row above are refreshed after any upward recursion has finished.
			UpdateChannelNumberParamValueRange(template, relation, preRow);

			UpdateBaseFrequencyParamValueRange(preRow, relation, template.ModelNumber);
		}

		/// <summary>
		/// Mirror of the forward pass: the next row starts one after this row's end, and if that
		/// passes the next row's end, that end is raised to match and the method recurses downward.
		/// Example: rows 1-10, 11-20, 21-30 with row 0's end set to 21 give 1-21, 22-22, 23-30.
		/// </summary>
		private void BackwardSetChannelNumberParamValue(TemplateBase template, WELRITO.Config.ComplexLink relation,
			RowItemParam row)
		{
			BlockData tableBlockData = BlockDataFactory.Instance.FindBlockData(relation
				.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template);
			TableParam tableParam = tableBlockData.Table;

			ParamBase endChannelNumberParam =
				row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
			int endChannelNumber = int.Parse(endChannelNumberParam.Value);

			int rowIndex = tableParam.RowParams.IndexOf(row);
			// The last row, or a row not found past the end, has no row below.
			if (rowIndex >= tableParam.RowParams.Count - 1)
			{
				return;
			}

			RowItemParam nextRow = tableParam.RowParams[rowIndex + 1];
			ParamBase startChannelNumberParam =
				nextRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
			int startChannelNumber = int.Parse(startChannelNumberParam.Value);

			int startValue = endChannelNumber + 1;
			if (startChannelNumber == startValue)
			{
				return;
			}
			
			string ramRanges1 = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", _startChannelNumber,
				_endChannelNumber, _startChannelNumber, _endChannelNumber);
			startChannelNumberParam.SetRange(new List<string> {ramRanges1});
			startChannelNumberParam.SetRamValue(startValue.ToString(), false);

			if (startChannelNumber < startValue)
			{
				ParamBase nextEndChannelNumberParam =
					nextRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
				int nextEndChannelNumber = int.Parse(nextEndChannelNumberParam.Value);
				if (nextEndChannelNumber < startValue)
				{
					nextEndChannelNumberParam.SetRange(new List<string>() {ramRanges1});
					nextEndChannelNumberParam.SetRamValue(startValue.ToString(), false);

					BackwardSetChannelNumberParamValue(template, relation, nextRow);
				}
			}

			UpdateChannelNumberParamValueRange(template, relation, nextRow);

			UpdateBaseFrequencyParamValueRange(nextRow, relation, template.ModelNumber);
		}

		/// <summary>
		/// Recomputes channel limits for every row of the table without touching frequencies.
		/// </summary>
		private void UpdateAllChannelNumberParamValueRange(TemplateBase template, WELRITO.Config.ComplexLink relation)
		{
			BlockData tableBlockData = BlockDataFactory.Instance.FindBlockData(relation
				.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template);
			TableParam tableParam = tableBlockData.Table;
			foreach (var row in tableParam.RowParams)
			{
				UpdateChannelNumberParamValueRange(template, relation, row);
			}
		}

		/// <summary>
		/// Narrows one row's start and end cells so rows above and below keep at least one channel
		/// each. Start: row 0 is fixed at 1; row i may run from i+1 up to its own end. End: the
		/// last row is fixed at 1023; other rows run from their start up to 1023 - (rows - i - 1).
		/// Example with 3 rows: row 1's end may be at most 1022, row 0's at most 1021.
		/// </summary>
		private void UpdateChannelNumberParamValueRange(TemplateBase template, WELRITO.Config.ComplexLink relation,
			RowItemParam row)
		{
			BlockData tableBlockData = BlockDataFactory.Instance.FindBlockData(relation
				.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template);
			TableParam tableParam = tableBlockData.Table;
			int rowIndex = tableParam.RowParams.IndexOf(row);

			ParamBase startChannelNumberParam =
				row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
			ParamBase endChannelNumberParam =
				row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
			// Parsed as ushort, so non-numeric text or a value outside 0 to 65535 throws.
			ushort startChannelNumber = ushort.Parse(startChannelNumberParam.Value);
			ushort endChannelNumber = ushort.Parse(endChannelNumberParam.Value);

			string ramRanges1 = string.Empty;
			int minChannelNumber = _startChannelNumber;
			int maxChannelNumber = _endChannelNumber;
			if (rowIndex == 0)
			{
				minChannelNumber = _startChannelNumber;
				maxChannelNumber = _startChannelNumber;
			}
			else
			{
				minChannelNumber = (ushort) (rowIndex + 1);
				maxChannelNumber = endChannelNumber;
			}

			ramRanges1 = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", minChannelNumber,
				maxChannelNumber, minChannelNumber, maxChannelNumber);
			startChannelNumberParam.SetRange(new List<string> {ramRanges1});

			string ramRanges2 = string.Empty;
			int minChannelNumber1 = _startChannelNumber;
			int maxChannelNumber1 = _endChannelNumber;
			if (tableParam.RowParams.Count - 1 == rowIndex)
			{
				minChannelNumber1 = _endChannelNumber;
				maxChannelNumber1 = _endChannelNumber;
			}
			else
			{
				minChannelNumber1 = startChannelNumber;
				maxChannelNumber1 = (ushort) (_endChannelNumber - tableParam.RowParams.Count + rowIndex + 1);
			}

			ramRanges2 = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", minChannelNumber1,
				maxChannelNumber1, minChannelNumber1, maxChannelNumber1);
			endChannelNumberParam.SetRange(new List<string> {ramRanges2});

			// Only the start's lower bound and the end's upper bound are enforced by rewriting the
			// value; the other bounds live only in the range strings.
			if (startChannelNumber < minChannelNumber)
			{
				startChannelNumberParam.SetRamValue(minChannelNumber.ToString(), false);
			}

			if (endChannelNumber > maxChannelNumber1)
			{
				endChannelNumberParam.SetRamValue(maxChannelNumber1.ToString(), false);
			}
		}

		/// <summary>
		/// 通过传入的行更新基准频率的取值范围和约束条件
		/// </summary>
		/// <param name="row">行</param>
		private List<ParamBase> UpdateBaseFrequencyParamValueRange(RowItemParam row, WELRITO.Config.ComplexLink relation,
			string modeNumber)
		{
			// Returns an empty list without touching anything when the model number yields no
			// frequency bounds; otherwise returns the receive and transmit base-frequency
			// parameters after re-bounding them.
			List<ParamBase> paramBases = new List<ParamBase>();

			int rxMinFrequency = 0;
			int rxMaxFrequency = 0;
			if (!ModelNumberAdapter.Instance.GetModelNumber_NbFrequency(modeNumber, ref rxMinFrequency, ref rxMaxFrequency))
			{
				return paramBases;
			}

			ParamBase startChannelNumberParam = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
			ParamBase endChannelNumberParam = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
			ParamBase rxBaseFrequencyParam = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7).ParamId);
			ParamBase rxChannelSpacingParam = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);
			ParamBase txBaseFrequencyParam = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9).ParamId);
			ParamBase txChannelSpacingParam = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);

			int startChannelNumber = int.Parse(startChannelNumberParam.Value);
			int endChannelNumber = int.Parse(endChannelNumberParam.Value);
			int rxBaseFrequency = int.Parse(rxBaseFrequencyParam.Value);
			// Spacing comes from the UI value times 1000, cast to an integer; for example "12.5"
			// becomes 12500.
			int rxSpacing = (int) (double.Parse(rxChannelSpacingParam.UiValue)*1000);
			int txBaseFrequency = int.Parse(txBaseFrequencyParam.Value);
			int txSpacing = (int) (double.Parse(txChannelSpacingParam.UiValue)*1000);

			//获取接收基准频率Ram值范围
			if (rxBaseFrequencyParam.IncreaseRangeDatas != null && _rxBaseFrequencyMinRamValue == _rxBaseFrequencyMaxRamValue)
			{
				// Only the first RAM range is read, and it stays cached in the fields for later
				// rows and calls.
				var increaseRange = rxBaseFrequencyParam.IncreaseRangeDatas.GetRamRanges().FirstOrDefault();
				_rxBaseFrequencyMinRamValue = int.Parse(increaseRange.Min.Value.ToString());
				_rxBaseFrequencyMaxRamValue = int.Parse(increaseRange.Max.Value.ToString());
			}

			//获取发射基准频率Ram值范围
			if (txBaseFrequencyParam.IncreaseRangeDatas != null && _txBaseFrequencyMinRamValue == _txBaseFrequencyMaxRamValue)
			{
				var increaseRange = txBaseFrequencyParam.IncreaseRangeDatas.GetRamRanges().FirstOrDefault();
				_txBaseFrequencyMinRamValue = int.Parse(increaseRange.Min.Value.ToString());
				_txBaseFrequencyMaxRamValue = int.Parse(increaseRange.Max.Value.ToString());
			}

			//更新接收基准频率的约束范围和有效值
			int rxMinRamValue = rxMinFrequency;
			// The model minimum is raised to the parameter's own RAM minimum when lower.
			if (rxMinRamValue < _rxBaseFrequencyMinRamValue)
			{
				rxMinRamValue = _rxBaseFrequencyMinRamValue;
			}
			// The top of the range leaves room for the row's whole span, so base plus (end -
			// start) spacings stays within the model maximum. Example: maximum 400000, channels 1
			// to 11, spacing 12500 give 400000 - 10*12500 = 275000, then capped by the cached RAM
			// maximum.
			int rxMaxRamValue = (rxMaxFrequency - (endChannelNumber - startChannelNumber)*rxSpacing);
			if (rxMaxRamValue > _rxBaseFrequencyMaxRamValue)
			{
				rxMaxRamValue = _rxBaseFrequencyMaxRamValue;
			}
			// RAM bounds are written alongside UI bounds divided by _unitStep, with step 5.
			string rxBaseFrequencyRamRanges = string.Format("RAM:[{0},{1}],UI:[{2:###.######}, {3:###.######}], Step:5", rxMinRamValue, rxMaxRamValue, rxMinRamValue/(double)_unitStep, rxMaxRamValue/(double)_unitStep);
			rxBaseFrequencyParam.SetRange(new List<string> {rxBaseFrequencyRamRanges});
			// An out-of-range current value moves to the nearer bound; a value inside the range is
			// left as is.
			if (rxBaseFrequency < rxMinRamValue)
			{
				rxBaseFrequencyParam.SetRamValue(rxMinRamValue.ToString(), false);
			}
			else if (rxBaseFrequency > rxMaxRamValue)
			{
				rxBaseFrequencyParam.SetRamValue(rxMaxRamValue.ToString(), false);
			}

			//更新发射基准频率的约束范围和有效值
			int txMinRamValue = rxMinFrequency;
			if (txMinRamValue < _txBaseFrequencyMinRamValue)
			{
				txMinRamValue = _txBaseFrequencyMinRamValue;
			}
			// Transmit limits follow the same steps as receive, using the transmit spacing and the
			// cached transmit RAM limits.
			int txMaxRamValue = (rxMaxFrequency - (endChannelNumber - startChannelNumber) * txSpacing);
			if (txMaxRamValue > _txBaseFrequencyMaxRamValue)
			{
				txMaxRamValue = _txBaseFrequencyMaxRamValue;
			}
			string txBaseFrequencyRamRanges = string.Format("RAM:[{0},{1}],UI:[{2:###.######}, {3:###.######}], Step:5",
				txMinRamValue, txMaxRamValue, txMinRamValue / (double)_unitStep, txMaxRamValue / (double)_unitStep);
			txBaseFrequencyParam.SetRange(new List<string> { txBaseFrequencyRamRanges });
			if (txBaseFrequency < txMinRamValue)
			{
				txBaseFrequencyParam.SetRamValue(txMinRamValue.ToString(), false);
			}
			else if (txBaseFrequency > txMaxRamValue)
			{
				txBaseFrequencyParam.SetRamValue(txMaxRamValue.ToString(), false);
			}

			// Both parameters are returned whether or not their values changed.
			paramBases.Add(rxBaseFrequencyParam);
			paramBases.Add(txBaseFrequencyParam);
			return paramBases;
		}
	}
}
