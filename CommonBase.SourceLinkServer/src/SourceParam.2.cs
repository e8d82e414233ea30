/*
 * Parameter that wraps another ParamBase for use as a source parameter and adds source block ids,
 * a source table id, an orientation and an init flag. The constructor builds the base from the
 * given parameter's DBParam and then copies its state property by property.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    public class SourceParam : ParamBase
    {
        public List<int> SourceBlockIds { get; set; }

        public uint? SourceTableUniqueId { get; set; }

        public bool HadInit { get; set; }

        public OrientateType? SourceDataOrientateType { get; set; }


        public SourceParam(ParamBase param)
            : base(param.DBParam)
        {
            ActionType = param.ActionType;
            UniqueParamBaseUIValueEventHandler = param.UniqueParamBaseUIValueEventHandler;
            ParamValueChangedListener = param.ParamValueChangedListener;
            ValidationResult = param.ValidationResult;
            UIValidateResult = param.UIValidateResult;
            IsCustomizedPhoneDial = param.IsCustomizedPhoneDial;
            PBRanges = param.PBRanges;
            IncreaseRangeDatas = param.IncreaseRangeDatas;
            Enable = param.Enable;
            IsAllowEdit = param.IsAllowEdit;
            Min = param.Min;
            Max = param.Max;
            Visiable = param.Visiable;
            Value = param.Value;
            CurrentObject = param.CurrentObject;
            DialRuleType = param.DialRuleType;
            DialIdType = param.DialIdType;
    	    MPT1343GetUserIdByAirID_Func = param.MPT1343GetUserIdByAirID_Func;
            GetCPSXSchedules = param.GetCPSXSchedules;
            DialIdIsUseable = param.DialIdIsUseable;
            RegexString = param.RegexString;
            IsReservedSpecial = param.IsReservedSpecial;
            IsAllowValueEmpty = param.IsAllowValueEmpty;
            CanChangeInputMethod = param.CanChangeInputMethod;
            HadDefaultValue = param.HadDefaultValue;

            // CollectionRange is filled through SetRange with the source's values instead of being
            // assigned, and UiType is set to SourceParam after all the copies.
            CollectionRange.SetRange(param.CollectionRange.Values);
            UiType = ParamUiType.SourceParam;
        }       
    }

   
}
