/*
 * Narrows the used values of block 546 to the rows of one private call type. That type is read
 * from parameter 280 of the table's data template. Each row whose own parameter 280 parses to a
 * different DialIdType has its position removed from every used-value list. The base result comes
 * back unchanged when the table or the template parameter is missing, or when its value does not
 * parse.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;


namespace WELRITO.TableAddHandle
{
    class TrunkingPrivateCallContacts:TableRowAddHandleBase
    {
        //S280 私有呼叫类型
        private int _privateCallTypeParamId = 280;
        //S283 私有呼叫设备ID
        private int _privateCallIdParamId = 283;
        //S1644 私有呼叫电话号码
        private int _privatePhoneNumParamId = 1644;
        public TrunkingPrivateCallContacts()
        {
            this.BlockId = 546;
        }

        protected override System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<string>> GetUsedValues(WELRITO.Data.BusinessData.TemplateBase template, int blockId, System.Collections.Generic.HashSet<int> ids)
        {
            var usedValues= base.GetUsedValues(template, blockId, ids);
            var table = TemplateBaseHelper.GetTable(template, this.BlockId);
            if (table==null)
            {
                return usedValues;
            }
            var paramBase = table.DataTemplate.GetParamByParamId(this._privateCallTypeParamId);
            if (paramBase== null)
            {
                return usedValues;
            }
            int callType = 0;
            if (!int.TryParse(paramBase.Value, out callType))
            {
                return usedValues;
            }
            var dialType = (DialIdType)callType;
            //获取需要移除的行Indexs
            var removeIndexs = this.GetRemoveRowsIndexs(dialType, table);
            int removedCount = 0;
            // Position i in each list is treated as row i. The indexes come in ascending order, so
            // each earlier removal shifts later rows down by one, and removedCount corrects for
            // that. For example, indexes 1 and 3 remove positions 1 and then 2. Lists too short
            // for the adjusted position are skipped.
            for (int i = 0; i < removeIndexs.Count; i++)
            {
                foreach (var usedValue in usedValues.Values)
                {
                    if (usedValue.Count>removeIndexs[i]-removedCount)
                    {
                        usedValue.RemoveAt(removeIndexs[i] - removedCount);
                    }
                }
                removedCount++;
            }
            return usedValues;
        }

        /// <summary>
        /// 获取需要移除的行索引
        /// </summary>
        private List<int> GetRemoveRowsIndexs(DialIdType privateCallType, TableParam table)
        {
            // Rows whose parameter 280 is absent or not an integer are never listed, so their
            // values stay.
            var removeIndexs = new List<int>();
            for (int i = 0; i < table.RowParams.Count; i++)
            {
                var typeParam = table.RowParams[i].GetParamByParamId(this._privateCallTypeParamId);
                int callType = 0;
                if (typeParam == null || !int.TryParse(typeParam.Value, out callType))//无法解析
                {
                    continue;
                }
                var dialType = (DialIdType)callType;
                if (privateCallType!=dialType)
                {
                    removeIndexs.Add(i);
                }
            }
            return removeIndexs;
        }
    }
}
