/*
 * Contracts for the two sides of parameter linkage. ILinkMemoryDataSource exposes a model's basic,
 * table and 2D-table parameters, works out which parameters a change affects, manages change
 * listeners and applies new values. ILinkUiDataSource pushes the affected parameters to the UI.
 */
using System;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace WELRITO.NRMInterface
{
	public interface ILinkMemoryDataSource
	{
		string ModelNumber { get; }
		List<ParamBase> GetAllBasicParams();
		List<ParamBase> GetUseableBasics();
		List<Table2dParam> GetAllTable2DParams();
		List<TableParam> GetAllTableParams();
		List<TableParam> GetUseableTableParams();
		/// <summary>
		/// Besides returning a table, it outputs one predicate over tables and one over row items
		/// through its out parameters.
		/// </summary>
		TableParam LocatingBasicParamsFromTable(ICollection<ParamBase> basicParams, out Predicate<TableParam> tableleLocation, out Predicate<RowItemParam> rowLocation);
		List<ParamBase> GetAffectedParams(ICollection<ParamBase> basicParams);
		void AttachAllParamChanedListener(Action<ParamValueChangedEventArgs> listener);
		void AttachParamChanedListener(IList<ParamBase> @params, Action<ParamValueChangedEventArgs> listener);
		void DetachBasicParamChanedListener();
		void ApplyNewParams(ICollection<ParamBase> @params);
	}

	public interface ILinkUiDataSource
	{
		void ReactingBasicParamChangesOnUi(ParamBase[] affectedDatas);
	}
}
