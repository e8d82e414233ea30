/*
 * Checks a range condition string for a linked parameter against the limits of that parameter's
 * data type. Check passes four data unit types at once. For any other type it parses the string
 * into range details through ParamSelfCheckHelper and tests each detail against the type, stopping
 * at the first one that overflows. Check therefore returns only Succeed or OutOfTypeLength.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using DotNet.Log4Net.LogBuilder;

namespace DBService.Services.ParamLinkCheckServices
{
	/// <summary>
	/// Built with a parameter and a range string, and used through IParamPropertyCheck; both fields
	/// are fixed at construction.
	/// </summary>
	internal class CheckParamRange : IParamPropertyCheck
	{
		private readonly DBParam _dbParam;
		private readonly string _paramRange;

		/// <summary>
		/// Neither argument is checked here; Check dereferences the parameter first, so a null one
		/// fails there.
		/// </summary>
		public CheckParamRange(DBParam dbParam, string value)
		{
			_dbParam = dbParam;
			_paramRange = value;
		}

		public CheckPropertyResult Check()
		{
            // Parameters with DataUnitType 8, 9, 10 or 12 pass without their range string being
            // parsed.
            if (_dbParam.DataUnitType == 8 || _dbParam.DataUnitType == 9 || _dbParam.DataUnitType == 10 || _dbParam.DataUnitType == 12)
            {
                return CheckPropertyResult.Succeed;
            }              

            // If parsing gives an empty list, the loop does not run and the result is Succeed.
            List<ParamRangeDetail> linkParamRanges = ParamSelfCheckHelper.CreateParamRangeDetails(_paramRange);
            foreach (var linkParamRange in linkParamRanges)
            {
                // Details are tested in list order, and the first overflow returns OutOfTypeLength
                // at once; later details are not examined.
                bool isOver = ParamSelfCheckHelper.CheckRangeValueOverTypeFlow(_dbParam, linkParamRange);
                if (isOver)
                {
                    return CheckPropertyResult.OutOfTypeLength;
                }
            }

            return CheckPropertyResult.Succeed;
        }

		private bool CheckLinkRangeOutOfDefaultRange(DBParam dbParam, string linkRange)
		{
			try
			{	
				string[] strsRange = linkRange.Split(';');
				List<ParamRangeDetail> paramRangeDetails = new List<ParamRangeDetail>();
				foreach (string strRange in strsRange)
				{
					var detail = new ParamRangeDetail();
					detail.Range2ParamRangeDetail(strRange);
					paramRangeDetails.Add(detail);
				}
				var defaultDetails = ParamSelfCheckHelper.GetParamRanges(EnumsDefine.LanguageType.English, dbParam);
				bool isPointWarn = IsPointNotInDefault(paramRangeDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Point).ToList(), defaultDetails);
				bool isRangeWarn = IsRangeNotInDefault(paramRangeDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Range).ToList(), defaultDetails);
				if (isPointWarn || isRangeWarn)
				{
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				Logger.Error(String.Format("Error:\n{0}", ex));
				return true;
			}
		}

		private bool IsPointNotInDefault(List<ParamRangeDetail> linkPointDetails, List<ParamRangeDetail> defaultDetails)
		{
			var rangeDetailsPoint = linkPointDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Point);
			var defaultDetailsPoint = defaultDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Point).ToList();
			var defaultDetailsRange = defaultDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Range).ToList();
			foreach (var paramRangeDetail in rangeDetailsPoint)
			{
				var pointDetail = defaultDetailsPoint.FirstOrDefault(x => x.StoragePointValue == paramRangeDetail.StoragePointValue);  
				if (pointDetail != null)
				{
					continue;
				}
				var rangeDetail = defaultDetailsRange.FirstOrDefault(x => LessThan(paramRangeDetail.StoragePointValue, x.StorageRangeMaxValue) && LessThan(x.StorageRangeMinValue, paramRangeDetail.StoragePointValue));
				if (rangeDetail == null)
				{
					return true;
				}
			}
			return false;
		}

		private bool IsRangeNotInDefault(List<ParamRangeDetail> linkRangeDetails, List<ParamRangeDetail> defaultDetails)
		{
			var rangeDetailsPoint = linkRangeDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Range);
			var defaultDetailsPoint = defaultDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Range).ToList();
			foreach (var paramRangeDetail in rangeDetailsPoint)
			{
				
			}
			return false;
		}

		private bool LessThan(string a, string b)
		{
			double aV = Convert.ToDouble(a);
			double bV = Convert.ToDouble(b);
			return aV < bV;
		}
	}
}
