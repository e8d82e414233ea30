/*
 * Decides which fields of a row in block 546 count as repeats, choosing between ID 283 and phone
 * number 1644 by type parameter 280. It follows the same steps as MPTPrivateCallRowRepeat, except
 * that the base rule finds the repeats. The chosen unique group gains the type parameter before
 * that call, and afterwards the field that does not apply to the row's type is removed.
 */
using System;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data;
using System.Linq;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// 中继专线
    /// </summary>
    class TrunkingPrivateRowRepeat : RowRepeatDataBase
    {
        /// <summary>
        /// 类型 1347特殊值
        /// </summary>
        private readonly int _privateCallTypeValue;
        private readonly int _privateCallTypeParamId = 280;
        /// <summary>
        /// Table中的专线ID
        /// </summary>
        private readonly int _privateCallIDParamId = 283;
        /// <summary>
        /// Table中的专线号码
        /// </summary>
        private readonly int _phoneNumParamId = 1644;
        /// <summary>
        /// 专线类型为PSTN
        /// </summary>
        private readonly int _pstnTypeValue = 1;
        /// <summary>
        /// 专线类型为PABX
        /// </summary>
        private readonly int _pabxTypeValue = 2;
        /// <summary>
        /// 构造函数
        /// </summary>
        public TrunkingPrivateRowRepeat()
        {
            BlockId = 546;
        }

        /// <summary>
        /// 得到重复的项
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <param name="uniqueItems"></param>
        /// <param name="mes"></param>
        /// <param name="IsContinue"></param>
        public override List<int> GetRepeatRowDataIds(TableParam table, RowItemParam row, List<List<int>> uniqueItems, ref string mes, ref bool IsContinue)
        {
            var privateCallType = row.GetParamByParamId(_privateCallTypeParamId);
            if (privateCallType == null)
            {
                return base.GetRepeatRowDataIds(table, row, uniqueItems, ref mes, ref IsContinue);
            }
            List<int> repeatList = null;
            // _privateCallTypeValue holds the int default 0, so the ID group applies to type "0"
            // and the phone group to every other type.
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
                return base.GetRepeatRowDataIds(table, row, uniqueItems, ref mes, ref IsContinue);
            }
            // The type is appended to the group inside the caller's uniqueItems list, so the base
            // check below sees it as part of that group.
            if (!repeatList.Contains(_privateCallTypeParamId))
            {
                repeatList.Add(_privateCallTypeParamId);

            }
            // mes and IsContinue carry whatever the base rule sets.
            var result = base.GetRepeatRowDataIds(table, row, uniqueItems, ref mes, ref IsContinue);
           
            // The base result may list both the ID and the phone number; the one that does not
            // apply to the row's type is dropped.
            if (_privateCallTypeValue.ToString() == privateCallType.Value&&result.Contains(_phoneNumParamId) )
            {
                result.Remove(_phoneNumParamId);
            }
            else if(_privateCallTypeValue.ToString() != privateCallType.Value&&result.Contains(_privateCallIDParamId))
            {
                result.Remove(_privateCallIDParamId);
            }
            return result;
        }
    }
}
