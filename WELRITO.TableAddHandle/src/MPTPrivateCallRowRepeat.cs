/*
 * Decides which fields of a private call row in block 723 count as repeats, choosing between the
 * call ID and the phone number by the row's type. When type parameter 2969 matches the reserved
 * type value, the unique group holding call ID 2971 is used; otherwise the group holding phone
 * number 2972 is used. That group gains the type parameter, GetRepeatRowIds compares the rows, and
 * the field that does not apply to the type is dropped from the result. Rows without a type, or
 * with no matching unique group, fall back to the base rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Data.DialService;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// MPT1343网管分机号作为重复判定
    /// </summary>
    class MPTPrivateCallRowRepeat: RowRepeatDataBase
    {
        /// <summary>
        /// 类型 MPT1343特殊值
        /// </summary>
        private readonly int _privateCallTypeValue;

        private readonly int _privateCallTypeParamId = 2969;

        private readonly int _privateCallIDParamId = 2971;


        private readonly int _phoneNumParamId = 2972;

        public MPTPrivateCallRowRepeat()
        {
            BlockId = 723;
        }

        public override List<int> GetRepeatRowDataIds(TableParam table, RowItemParam row, List<List<int>> uniqueItems, ref string msg, ref bool IsContinue)
        {
            var privateCallType = row.GetParamByParamId(_privateCallTypeParamId);
            if (privateCallType == null)
            {
                return base.GetRepeatRowDataIds(table, row, uniqueItems, ref msg, ref IsContinue);
            }
            List<int> repeatList = null;
            // _privateCallTypeValue holds the int default 0, so this branch matches a type Value
            // of "0".
            if (_privateCallTypeValue.ToString() == privateCallType.Value)
            {
                repeatList = uniqueItems.FirstOrDefault(p => p.Contains(_privateCallIDParamId));
            }
            else
            {
                repeatList = uniqueItems.FirstOrDefault(p => p.Contains(_phoneNumParamId));
            }
           
            if (repeatList == null)
            {
                return base.GetRepeatRowDataIds(table, row, uniqueItems, ref msg, ref IsContinue);
            }
            // The type parameter is appended to the chosen group inside the caller's uniqueItems
            // list, so the change outlasts this call.
            if (!repeatList.Contains(_privateCallTypeParamId))
            {
                repeatList.Add(_privateCallTypeParamId);
            }
            // Repeats are found by GetRepeatRowIds, which matches on ID or phone together with the
            // type and does not read uniqueItems.
            var result = GetRepeatRowIds(table, row, uniqueItems);
            // Only the field that applies to the type is kept: type "0" drops the phone number,
            // and other types drop the call ID.
            if (_privateCallTypeValue.ToString() == privateCallType.Value && result.Contains(_phoneNumParamId))
            {
                result.Remove(_phoneNumParamId);
            }
            else if (_privateCallTypeValue.ToString() != privateCallType.Value && result.Contains(_privateCallIDParamId))
            {
                result.Remove(_privateCallIDParamId);
            }
            return result;
        }

        /// <summary>
        /// Reports the call ID as repeated when any table row has the same call ID UiValue and the
        /// same type Value, and the phone number likewise for the same phone number UiValue.
        /// Every row must carry all three parameters.
        /// </summary>
        public List<int> GetRepeatRowIds(TableParam table, RowItemParam DataTemplateRow, List<List<int>> uniqueItems)
        {
            //一组完全一样的只能第一个能成功添加
            var list = new List<int>();
            var TemplateID = DataTemplateRow.GetParamByParamId(_privateCallIDParamId);
            var TemplateType = DataTemplateRow.GetParamByParamId(_privateCallTypeParamId);
            // A row repeats the call ID when both its ID UiValue and its type Value equal the new
            // row's. For example, ID "2001234" of type "0" is not a repeat of the same ID with
            // type "1".
            var repeatRows = table.RowParams.ToList().Where(x => x.GetParamByParamId(_privateCallIDParamId).UiValue.Equals(TemplateID.UiValue)&&x.GetParamByParamId(_privateCallTypeParamId).Value.Equals(TemplateType.Value));
            if (repeatRows != null && repeatRows.Any()) list.Add(_privateCallIDParamId);
            var TemplatePhone = DataTemplateRow.GetParamByParamId(_phoneNumParamId);
            // The phone number counts as repeated under the same rule: an equal phone UiValue
            // together with an equal type Value.
            var repeatPhoneRows = table.RowParams.ToList().Where(x => x.GetParamByParamId(_phoneNumParamId).UiValue.Equals(TemplatePhone.UiValue)&&x.GetParamByParamId(_privateCallTypeParamId).Value.Equals(TemplateType.Value));
            if (repeatPhoneRows.Any()) list.Add(_phoneNumParamId);
            return list;
        }
       
    }
}
