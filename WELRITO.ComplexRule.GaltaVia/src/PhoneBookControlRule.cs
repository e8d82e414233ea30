using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
	/// <summary>
	/// This rule restricted about phone book control.
	/// While changing number type, should update number default value.
	/// 1. Private number
	///		This number is private. It can be used for calling only in the subnetwork. Its length is 8.
	///   a. Default value: "100".
	/// 2. PABX number
	///		This number can dial directly a number in the PABX. Its length is 24 at most.
	/// 3. PSTN number
	///		This number can dial a number of the pubic telephone network. Its length is 24 at most.
	/// 4. SNA(Subscriber number Q.931) number
	///		Subscriber number (Q.931). Its value is 0 to 255.
	/// 5. FSSN (Facility Subscriber number Q.951)
	///		Facility subscriber number. Its length is 6 at most.
	/// 6. FullRUN (Radio User number International)
	///		Radio user number (international). Its length is 9. Default value: "000000100".
	/// 7. ShortRUN (Radio user number private)
	///		Radio user number (private). Its length is 6 at most.
	/// </summary>
	[Serializable]
	public class PhoneBookControlRule : ComlpexRuleBase
	{
		/// <summary>
		/// Private Number	:	=1
		/// </summary>
		public enum NumberType
		{
			PrivateNo = 1,
			PABX,
			PSTN,
			SNA,
			FSSN,
			FullRUN,
			ShortRUN
		}
		private const string _regexOfPrivateNumber = "^(1677721[0-4]|1677720[0-9]|16777[0-1][0-9][0-9]|1677[0-6][0-9][0-9][0-9]|167[0-6][0-9][0-9][0-9][0-9]|16[0-6][0-9][0-9][0-9][0-9][0-9]|1[0-5][0-9][0-9][0-9][0-9][0-9][0-9]|0[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]|[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9])$";
		private const string _regexOfPABX = "^[0-9*#+]{1,24}$";
		private const string _regexOfSNA = "^(25[0-5]|2[0-4][0-9]|[0-1]?[0-9]?[0-9])$";
		private const string _regexOfFullRUN = "^[0-9]{9}$";
		private const string _regexOfShortRUN = "^[0-9]{1,6}$";
		private const int _lengthOfPrivateNumber = 8;
		private const int _lengthOfPABX_PSTN_SNA_FSSN = 24;
		private const int _lengthOfFullRUN = 9;
		private const int _lengthOfShortRUN = 6;
		private const string _defaultValueOfFullRun = "000000100";
		private const string _defaultValueOfOther = "100";

		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.FMCS;
		}
		public override int GetLinkType()
		{
			return 4009;
		}

		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			if (initiativeParamBases == null || passivityParamBases == null
				|| relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
			{
				return null;
			}

			var typeRelation = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
			// The block that holds the index-0 parameter supplies the rows that are updated when
			// no args are given.
			var typeParamData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, 
				template, false);


			CommonBase.BaseDefine.RowValueChangedArgs rowArgs;
			//  Interface invoking
			if (args == null)
			{
				// Without args, this applies to the initiative parameters and then to every row,
				// so all entries get their type's settings.
				ChangeParamBaseStatus(initiativeParamBases, passivityParamBases, relation);
				if (typeParamData.Table.RowParams == null)
				{
					return null;
				}
				foreach (var i in typeParamData.Table.RowParams)
				{
					ChangeParamBaseStatus(initiativeParamBases, passivityParamBases, relation, i);
				}
				return passivityParamBases;
			}
			// Only table cell changes are handled.
			if (UpdateSource.TABLE_VALUE_CHANGED != args.Source)
			{
				return null;
			}
			rowArgs = args as RowValueChangedArgs;
			// When the index-1 (number type) value changes, the index-0 (number) field gets a new
			// default: "000000100" for type 6 (FullRUN), otherwise "100". Here typePb holds the
			// index-0 number and numPb holds the index-1 type.
			if (rowArgs.ParamId == typeRelation.ParamId)
			{
				var typePb = rowArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
				var numPb = rowArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
				if (6 == Convert.ToInt32(numPb.Value))
				{
					typePb.SetRamValue(_defaultValueOfFullRun);
				}
				else
				{
					typePb.SetRamValue(_defaultValueOfOther);
				}
			}
			// This always returns true, so the parameters are returned after any table change.
			if (ChangeParamBaseStatus(initiativeParamBases, passivityParamBases, relation, rowArgs.CurrentRow))
			{
				return passivityParamBases;
			}
			return null;
		}

		/// <summary>
		/// Sets the number field's editor, pattern and length from the type value. Index 1 is the
		/// type and index 0 the number; without a row, both come from the initiative parameters.
		/// </summary>
		protected bool ChangeParamBaseStatus(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, RowItemParam currow = null)
		{
			ParamBase numberTypePb = null;
			ParamBase numberPb = null;

			if (currow == null)
			{
				numberTypePb = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 1);
				numberPb = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
			}
			else
			{
				numberTypePb = currow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
				numberPb = currow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
			}
			// A value outside 1..7 matches no case and leaves the number settings as they are.
			switch (Convert.ToInt32(numberTypePb.Value))
			{
				case ((int)NumberType.PrivateNo):
					numberPb.SetUiType(ParamUiType.NUMBEREX);
					numberPb.RegexString = _regexOfPrivateNumber;
					numberPb.Len = _lengthOfPrivateNumber;
					break;
				// PABX and PSTN share one pattern: 1 to 24 digits, '*', '#' or '+'.
				case ((int)NumberType.PABX):
				case ((int)NumberType.PSTN):
					numberPb.SetUiType(ParamUiType.NUMBEREX);
					numberPb.RegexString = _regexOfPABX;
					numberPb.Len = _lengthOfPABX_PSTN_SNA_FSSN;
					break;
				case ((int)NumberType.SNA):
					numberPb.SetUiType(ParamUiType.NUMBEREX);
					numberPb.RegexString = _regexOfSNA;
					break;
				// FullRUN needs exactly 9 digits.
				case ((int)NumberType.FullRUN):
					numberPb.SetUiType(ParamUiType.NUMBEREX);
					numberPb.RegexString = _regexOfFullRUN;
					numberPb.Len = _lengthOfFullRUN;
					break;
				// FSSN shares the ShortRUN pattern of 1 to 6 digits.
				case ((int)NumberType.FSSN):
				case ((int)NumberType.ShortRUN):
					numberPb.SetUiType(ParamUiType.NUMBEREX);
					numberPb.RegexString = _regexOfShortRUN;
					numberPb.Len = _lengthOfShortRUN;
					break;
			}
			return true;
		}


	}
}
