/*
 * Checks the MCC/MNC pairs in the rows of a table block so that no two rows share the same pair.
 * AppliedPassivityParamRule only flags the edited MNC parameter as duplicate, while
 * AppliedPassivityBlockRule rewrites every repeated row by raising its MNC, or by moving it to
 * another MCC when the MNC range is used up. Both take the MCC parameter from the relation's
 * initiative entry with index 0 and the MNC from index 1. Rows are copied into InnerTableParam
 * records, and duplicates are the records a Distinct over the (MCCValue, MNCValue) pair drops, so
 * the first row of each pair keeps its values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;


namespace WELRITO.ComplexRule
{
	[Serializable]
	public class DRANONONetworkRule : ComlpexRuleBase
	{
		/// <summary>
		/// Working copy of one table row: its MCC and MNC parameters, their integer values and the
		/// row itself; MCCValue and MNCValue change during a search and are then written back to
		/// the parameters.
		/// </summary>
		public class InnerTableParam
		{
			public int Index
			{
				get;
				set;
			}

			public ParamBase MCC
			{
				get;
				set;
			}

			public ParamBase MNC
			{
				get;
				set;
			}

			public int MCCValue
			{
				get;
				set;
			}

			public int MNCValue
			{
				get;
				set;
			}

			/// <summary>
			/// The four bounds are the parameter's Max or Min converted to int, and 0 when the row
			/// has no matching parameter.
			/// </summary>
			public int MCCMax
			{
				get
				{
				    return MCC == null ? 0 : System.Convert.ToInt32(MCC.Max);
				}
			}

			public int MCCMin
			{
				get
				{
				    return MCC == null ? 0 : System.Convert.ToInt32(MCC.Min);
				}
			}

			public int MNCMax
			{
				get
				{
				    return MNC == null ? 0 : System.Convert.ToInt32(MNC.Max);
				}
			}

			public int MNCMin
			{
				get
				{
				    return MNC == null ? 0 : System.Convert.ToInt32(MNC.Min);
				}
			}

			public RowItemParam CurrentRow
			{
				get;
				set;
			}

			public InnerTableParam()
			{
			}

			public InnerTableParam(int index, ParamBase mcc, ParamBase mnc, int mccId, int mncId, RowItemParam row)
			{
				Index = index;
				MCC = mcc;
				MNC = mnc;
				MCCValue = mccId;
				MNCValue = mncId;
				CurrentRow = row;
			}
		}

		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.FMCS;
		}

		public override int GetLinkType()
		{
			return 4007;
		}

		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
			{
				return null;
			}
			if (template == null)
			{
				return null;
			}
			IEnumerable<int> ids = (from x in relation.PassivityBlockCollection
				select x.BlockId).Distinct();
			ICollection<BlockData> passivityBlockDatas = new List<BlockData>();
			if (ids == null || !ids.Any())
			{
				return null;
			}
			ids.ToList().ForEach(delegate(int x)
			{
				passivityBlockDatas.Add(BlockDataFactory.Instance.FindBlockData(x, template, false));
			});
			BlockData pb = passivityBlockDatas.FirstOrDefault();
			if (pb == null || pb.Table == null)
			{
				return null;
			}
			ParamBase mccParam = initiativeParamBases.FirstOrDefault((ParamBase u) => u.Id == (from x in relation.InitiativeParamCollection
				where x.Index == 0
				select x).FirstOrDefault().ParamId);
			ParamBase mncParam = initiativeParamBases.FirstOrDefault((ParamBase u) => u.Id == (from x in relation.InitiativeParamCollection
				where 1 == x.Index
				select x).FirstOrDefault().ParamId);
			// The MNC result is reset to EMPTY first, so it is left marked DUPLICATE only when
			// this check finds a repeat.
			mncParam.SetValidateResult(ErrorTypeEnum.EMPTY);
			// With isUpdate false the table is only inspected and no value is changed; every path
			// of this method returns null.
			if (AdjustTableParam(pb.Table, mccParam, mncParam, false))
			{
				mncParam.SetValidateResult(ErrorTypeEnum.DUPLICATE);
				mncParam.ValidationResult.ErrorTypeString = LanguagePackage.FindKey("Duplicate");
			}
			return null;
		}

		protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
			{
				return null;
			}
			BlockData pb = passivityBlockDatas.FirstOrDefault();
			if (pb == null || pb.Table == null)
			{
				return null;
			}
			ParamBase mccParam = initiativeParamBases.FirstOrDefault((ParamBase u) => u.Id == (from x in relation.InitiativeParamCollection
				where x.Index == 0
				select x).FirstOrDefault().ParamId);
			ParamBase mncParam = initiativeParamBases.FirstOrDefault((ParamBase u) => u.Id == (from x in relation.InitiativeParamCollection
				where 1 == x.Index
				select x).FirstOrDefault().ParamId);
			// The id-based overload edits the table's rows in place, and the same block collection
			// is returned afterwards.
			AdjustTableParam(pb.Table, mccParam.Id, mncParam.Id);
			return passivityBlockDatas;
		}

		/// <summary>
		/// Returns true when a later row repeats the (MCCValue, MNCValue) pair of the row whose
		/// parameters equal mcc and mnc, and false when there is no repeat or no such row. Example:
		/// with rows (460,0), (460,1), (460,0) only the third row is a duplicate, so a current row
		/// holding (460,0) is reported and one holding (460,1) is not.
		/// </summary>
		private bool AdjustTableParam(TableParam table, ParamBase mcc, ParamBase mnc, bool isUpdate)
		{
			bool isDuplicate = false;
			List<InnerTableParam> mnccValue = new List<InnerTableParam>();
			table.RowParams.ToList().ForEach(delegate(RowItemParam u)
			{
				mnccValue.Add(new InnerTableParam(table.GetIndex(u), u.GetParamList().Find((ParamBase x) => x.Id == mcc.Id), u.GetParamList().Find((ParamBase x) => x.Id == mnc.Id), System.Convert.ToInt32(u.GetParamList().Find((ParamBase x) => x.Id == mcc.Id).Value), System.Convert.ToInt32(u.GetParamList().Find((ParamBase x) => x.Id == mnc.Id).Value), u));
			});
			InnerTableParam currentParam = (from x in mnccValue
				where x.MCC.Equals(mcc) && x.MNC.Equals(mnc)
				select x).FirstOrDefault();
			if (currentParam == null)
			{
				return isDuplicate;
			}
			IEnumerable<InnerTableParam> intParams = mnccValue.Distinct(Equlaity<InnerTableParam>.CreateComparer((InnerTableParam p) => new Tuple<int, int>(p.MCCValue, p.MNCValue)));
			// InnerTableParam keeps default reference equality, so Except yields exactly the
			// records Distinct dropped: the second and later rows of each repeated pair.
			IEnumerable<InnerTableParam> duplicateInnerParams = mnccValue.Except(intParams);
			if (duplicateInnerParams != null && duplicateInnerParams.Any((InnerTableParam x) => x.MCCValue == currentParam.MCCValue && x.MNCValue == currentParam.MNCValue))
			{
				if (isUpdate)
				{
					UpdateParamData(mnccValue, currentParam, true);
				}
				isDuplicate = true;
			}
			return isDuplicate;
		}

		/// <summary>
		/// Gives each duplicate row a new pair through UpdateParamData, leaving the first row of
		/// every pair as it is.
		/// </summary>
		private void AdjustTableParam(TableParam table, int mccId, int mncId)
		{
			List<InnerTableParam> mnccValue = new List<InnerTableParam>();
			table.RowParams.ToList().ForEach(delegate(RowItemParam u)
			{
				mnccValue.Add(new InnerTableParam(table.GetIndex(u), u.GetParamList().Find((ParamBase x) => x.Id == mccId), u.GetParamList().Find((ParamBase x) => x.Id == mncId), System.Convert.ToInt32(u.GetParamList().Find((ParamBase x) => x.Id == mccId).Value), System.Convert.ToInt32(u.GetParamList().Find((ParamBase x) => x.Id == mncId).Value), u));
			});
			IEnumerable<InnerTableParam> intParams = mnccValue.Distinct(Equlaity<InnerTableParam>.CreateComparer((InnerTableParam p) => new Tuple<int, int>(p.MCCValue, p.MNCValue)));
			IEnumerable<InnerTableParam> duplicateInnerParams = mnccValue.Except(intParams);
			if (duplicateInnerParams == null || !duplicateInnerParams.Any())
			{
				return;
			}
			// ToList fixes the duplicate set before any row is edited, because the edits change
			// the values that a lazy Except would compare. Later searches also see the pairs
			// already given to earlier duplicates.
			duplicateInnerParams.ToList().ForEach(delegate(InnerTableParam x)
			{
				UpdateParamData(mnccValue, x, false);
			});
		}

		/// <summary>
		/// Looks for a free MNC under the row's MCC; past MNCMax it moves to the next MCC, wrapping
		/// from MCCMax to MCCMin, and writes each tried MCC and the found MNC back with
		/// SetRamValue. With isEdited the candidate is one above the largest MNC under that MCC,
		/// otherwise the lowest unused one from GetNumber. Example: MNC range 0..2 with MCC 460
		/// holding 0, 1 and 2 gives 3, so the row moves to MCC 461 and takes its lowest free MNC.
		/// </summary>
		private void UpdateParamData(List<InnerTableParam> mnccValue, InnerTableParam currentParam, bool isEdited)
		{
			// A row whose MCC already exceeds MCCMax is left unchanged.
			if (currentParam.MCCValue > currentParam.MCCMax)
			{
				return;
			}
			while (currentParam.MCCValue <= currentParam.MCCMax)
			{
				int mncValue;
				if (isEdited)
				{
					mncValue = (from u in mnccValue
						where u.MCCValue == currentParam.MCCValue
						select u.MNCValue).Max();
					mncValue++;
				}
				else
				{
					IEnumerable<int> existNumber = from u in mnccValue
						where u.MCCValue == currentParam.MCCValue
						select u.MNCValue;
					mncValue = GetNumber(existNumber, currentParam.MNCMin, currentParam.MNCMax);
				}
				if (mncValue <= currentParam.MNCMax)
				{
					currentParam.MNCValue = mncValue;
					currentParam.MNC.SetRamValue(currentParam.MNCValue.ToString());
					break;
				}
				currentParam.MCCValue++;
				if (currentParam.MCCValue > currentParam.MCCMax)
				{
					currentParam.MCCValue = currentParam.MCCMin;
				}
				currentParam.MCC.SetRamValue(currentParam.MCCValue.ToString());
			}
		}

		/// <summary>
		/// Returns the lowest value in [min, max] that is not in existNumber, or max + 1, which the
		/// caller rejects, when all are taken. Example: existing {0, 1, 3} with range 0..5 gives 2.
		/// </summary>
		private int GetNumber(IEnumerable<int> existNumber, int min, int max)
		{
			for (int i = min; i <= max; i++)
			{
				if (!existNumber.Contains(i))
				{
					return i;
				}
			}
			return max + 1;
		}
	}
}
