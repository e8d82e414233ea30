/*
 * Adjusts how the next unique row values are picked for block 3 contacts, where parameter 74 is
 * the call type and parameter 73 the call ID. Around the base step it rewrites the two search
 * items' values so that ID 16777215 is paired with call type "2" and moved off for other types.
 * When either item is absent, the base behaviour is used as is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.TableAddHandle;
using WELRITO.Data;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// 通用联系人
    /// </summary>
    class CommonContacts : TableRowAddHandleBase
    {
        /// <summary>
        /// 呼叫ID参数
        /// </summary>
        private readonly int callId = 73;
        /// <summary>
        /// 全呼呼叫ID值
        /// </summary>
        private readonly string allCallIdValue = "16777215";
        /// <summary>
        /// 呼叫类型参数
        /// </summary>
        private readonly int callType = 74;
        /// <summary>
        /// 全呼呼叫类型值
        /// </summary>
        private readonly string allCallTypeValue = "2";
        public CommonContacts()
            : base()
        {
            BlockId = 3;
        }
        protected override bool MoveNextUniqueParamsValues(TemplateBase template, List<SearchItem> searchItems)
        {
           
            var CallIdInfo = searchItems.FirstOrDefault(p => p.Param.Id.Equals(callId));
            var CallTypeInfo = searchItems.FirstOrDefault(p => p.Param.Id.Equals(callType));
            if (CallIdInfo == null || CallTypeInfo == null)
            {
                return base.MoveNextUniqueParamsValues(template, searchItems);
            }
            // For any type other than "2", an ID sitting on 16777215 is reset to "1" so the search
            // starts from an ordinary ID.
            if (!CallTypeInfo.CurrentValue.Equals(allCallTypeValue))
            {
                if (CallIdInfo.CurrentValue.Equals(allCallIdValue))
                {
                    CallIdInfo.CurrentValue = "1";
                }
                
            }
            else//呼叫类型是全呼时候，会重复 此时设置呼叫ID唯一
            {
                // UsedValues is looked up by call type here. Once type "2" already has used IDs
                // recorded, a second all-call row would repeat, so both items restart their search
                // from type "0" and ID "1" and set their start values to match.
                if (CallIdInfo.UsedValues.ContainsKey(allCallTypeValue))//如果值已经存在
                {
                    CallTypeInfo.StartValue = CallTypeInfo.CurrentValue = "0";
                    CallIdInfo.StartValue = CallIdInfo.CurrentValue = "1";
                }
                else
                {
                    CallIdInfo.CurrentValue = allCallIdValue;
                }
            }
            // If the base step finds no free combination, the method fails at once without the
            // second check.
            if (!base.MoveNextUniqueParamsValues(template, searchItems))
            {
                return false;
            }
            if (!CallTypeInfo.CurrentValue.Equals(allCallTypeValue) &&
                CallIdInfo.UsedValues.ContainsKey(CallTypeInfo.CurrentValue) &&
                CallIdInfo.UsedValues[CallTypeInfo.CurrentValue].Contains(allCallIdValue))//如果出现呼叫类型不是全呼，呼叫ID=16777215时候进行下列操作
            {
                CallIdInfo.UsedValues[CallTypeInfo.CurrentValue].Remove(allCallIdValue);//把16777215从当前类型下已经使用的呼叫ID中移除
                // The removed ID is not put back, and the result of this second base call becomes
                // the method's result.
                return base.MoveNextUniqueParamsValues(template, searchItems);//移动到下一个可用值
            }
            return true;

        }
    }
}
