/*
 * Copies an existing parameter into a new ParamBase built from the same DBParam, taking its value,
 * validation state, ranges, dial settings and delegates. The UI type is then forced to
 * UiStringRangesType. It adds source fields: block ids, table unique id, an init flag and an
 * orientation.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    public class SourceParam : ParamBase
    {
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
            // Range values are loaded into this object's own CollectionRange through SetRange; the
            // source's range object is not assigned.
            CollectionRange.SetRange(param.CollectionRange.Values);
            // Set last and without a condition, so the source's UiType is never carried over.
            UiType=ParamUiType.UiStringRangesType;
        }

        public List<int> SourceBlockIds { get; set; }

        public uint? SourceTableUniqueId { get; set; }

        public bool HadInit { get; set; }

        public OrientateType? SourceDataOrientateType { get; set; }
    }
}
