/*
 * Enforces per-type limits on contact rows, keyed by the ContactType value in each row. When a row
 * edit changes the type parameter, the rule rewrites the allowed range of that row's contact ID
 * parameter. On any other trigger it works on the contact table's data template row and leaves the
 * ID range alone. On both paths it then counts existing rows of the same type and tells the table
 * how many more rows may be added. The method always returns null, so all effects are side effects
 * on the table and its parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;
using CommonBase.BaseDefine;


namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// XPT规则：【联系人】自动添加行：XPTContact.ContactType（大于等于2）
    /// </summary>
    public class XPTContact_CustomAddRule : ComlpexRuleBase
    {
        #region 私有变量
        /// <summary>
        /// ContactType values, compared as strings with a parameter's Value. A type matching none
        /// of these four leaves both the ID range and the addable row count unchanged.
        /// </summary>
        readonly string _privateCallTypeValue = "0";
        readonly string _groupCallTypeValue = "1";
        readonly string _allCallTypeValue = "2";
        readonly string _emergencyGroupCallTypeValue = "8";
        #endregion
        public override int GetLinkType() => 2073;

        public override LinkProductType GetProdcutType() => LinkProductType.XPT遥控终端;

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                   ICollection<ParamBase> passivityParamBases, ComplexLink relation,BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null|| template == null)
            {
                return null;
            }

            // The index-0 initiative config gives both the ParamId of the type parameter and the
            // BlockId used to find the contact block when there is no row edit.
            var pb_InitiativeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0); //【联系人】类型 InitiativeParam(ContactType)
            RowItemParam currentRow = null;
            TableParam currentTable = null;
            bool needUpdateRange = false;
            //联系人被修改，需要更新
            if (args is RowValueChangedArgs)
            {
                // Only an edit of the type parameter itself goes on; edits to any other column
                // return at once. This is the only path that sets needUpdateRange, so only a real
                // type change rewrites the ID range.
                var rowArgs = args as RowValueChangedArgs;
                currentRow = rowArgs.CurrentRow;
                currentTable = rowArgs.CurrentTable;

                if (rowArgs.ParamId != pb_InitiativeConfig.ParamId)
                    return null;
                needUpdateRange = true;
            }
            else
            {
                //查找联系人blockData
                var blockData = BlockDataFactory.Instance.FindBlockData(pb_InitiativeConfig.BlockId,template);
                if (blockData == null)
                    return null;
                // With no row edit the data template row stands in for the current row, so the row
                // limit follows the template's type value.
                currentTable = blockData.Table;
                currentRow = currentTable.DataTemplate;
            }

            if (currentRow == null || currentTable == null)
                return null;

            //获取被动参数配置
            var pb_PassivityConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);//2） 被动配置1：【联系人】ID号 PassivityParam(ContactID)
            if (pb_PassivityConfig == null)
                return null;
            //获取当前Row的两个PB占位符
            var initiativePb = currentRow.GetParamByParamId(pb_InitiativeConfig.ParamId);
            // Both parameters are read from the same row, so the range written below applies to
            // the ID of the row whose type was read.
            var passivityPb = currentRow.GetParamByParamId(pb_PassivityConfig.ParamId);
            //更新ContactId的范围
            SetContactIdParamRange(initiativePb, passivityPb, needUpdateRange);
            //更新可添加行数
            SetCanAddRowsCount(currentTable, initiativePb, pb_InitiativeConfig.ParamId);
            return null;
        }


        /// <summary>
        /// 根据不同的Type和当前表格数据设置可添加行数
        /// </summary>
        /// <param name="currentTable"></param>
        /// <param name="contactTypeParam"></param>
        /// <param name="contactTypeParamInfoId"></param>
        private void SetCanAddRowsCount(TableParam currentTable, ParamBase contactTypeParam, int contactTypeParamInfoId)
        {
            //私呼：ContactType=0
            if (contactTypeParam.Value.Equals(_privateCallTypeValue))
            {
                // For private calls no count is computed, and null is passed instead of a number.
                currentTable.SetCanAddRowsCount(null);
            }
            //组呼：ContactType=1
            else if (contactTypeParam.Value.Equals(_groupCallTypeValue))
            {
                int existGroupCallCount = GetExistValuesCount(currentTable, contactTypeParamInfoId, _groupCallTypeValue);
                // At most 240 group-call rows, further clipped to the table's free space. With 238
                // group rows, Count 250 and MaxRow 255, canAddCount is 2 and 252 fits. With Count
                // 254, 256 exceeds 255, so it becomes 1.
                int canAddCount = 240 - existGroupCallCount;
                //刚进入2级窗口可能存在的情况
                if (canAddCount < 0)
                {
                    // Clamped at zero so that a surplus of existing group rows never yields a
                    // negative count.
                    canAddCount = 0;
                }
                else if((currentTable.Count + canAddCount) > currentTable.MaxRow)
                {
                    canAddCount = currentTable.MaxRow - currentTable.Count;
                }
                currentTable.SetCanAddRowsCount(canAddCount);
            }
            //全呼：ConactType=2
            else if (contactTypeParam.Value.Equals(_allCallTypeValue))
            {
                // Allows at most one all-call row: once one exists, no more may be added.
                int existAllCallCount = GetExistValuesCount(currentTable, contactTypeParamInfoId, _allCallTypeValue);
                //如果存在全呼行，则不允许增加
                if (existAllCallCount > 0)
                    currentTable.SetCanAddRowsCount(0);
                else
                    currentTable.SetCanAddRowsCount(1);
            }
            //紧急组呼：ContactType=8, ContactID=[250,254]
            else if (contactTypeParam.Value.Equals(_emergencyGroupCallTypeValue))
            {
                int existEmergencyGroupCallCount = GetExistValuesCount(currentTable, contactTypeParamInfoId, _emergencyGroupCallTypeValue);
                // Same scheme as group calls with a cap of 5: with 3 emergency rows, canAddCount
                // is 2 before the MaxRow clip.
                int canAddCount = 5 - existEmergencyGroupCallCount;
                //刚进入2级窗口可能存在的情况
                if (canAddCount < 0)
                {
                    canAddCount = 0;
                }
                else if ((currentTable.Count + canAddCount) > currentTable.MaxRow)
                {
                    canAddCount = currentTable.MaxRow - currentTable.Count;
                }
                currentTable.SetCanAddRowsCount(canAddCount);
            }
        }

        /// <summary>
        /// 设置符合条件的ContactID的Range范围
        /// </summary>
        /// <param name="contactTypeParam"></param>
        /// <param name="contactIdParam"></param>
        /// <param name="needUpdateRange"></param>
        private void SetContactIdParamRange(ParamBase contactTypeParam, ParamBase contactIdParam, bool needUpdateRange)
        {
            //私呼：ContactType=0
            if (contactTypeParam.Value.Equals(_privateCallTypeValue))
            {
                if (needUpdateRange == true)
                {
                    // Private-call IDs span 1 to 65023, with RAM and UI bounds equal and step 1.
                    string singleRangeString = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", 1, 65023, 1, 65023);
                    contactIdParam.SetRange(new List<string> { singleRangeString }, true);
                }
            }
            //组呼：ContactType=1
            else if (contactTypeParam.Value.Equals(_groupCallTypeValue))
            {
                if (needUpdateRange == true)
                {
                    // Group-call IDs span 1 to 240, which matches the 240-row cap used for group
                    // rows.
                    string groupRangeString = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", 1, 240, 1, 240);
                    contactIdParam.SetRange(new List<string> { groupRangeString }, true);
                }
            }
            //全呼：ConactType=2
            else if (contactTypeParam.Value.Equals(_allCallTypeValue))
            {
                if (needUpdateRange == true)
                {
                    // An all-call ID is pinned to the single value 255.
                    string allRangeString = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", 255, 255, 255, 255);
                    contactIdParam.SetRange(new List<string> { allRangeString }, true);
                }
            }
            //紧急组呼：ContactType=8, ContactID=[250,254]
            else if (contactTypeParam.Value.Equals(_emergencyGroupCallTypeValue))
            {
                if (needUpdateRange == true)
                {
                    // Emergency group IDs are limited to 250 through 254, which is five values,
                    // matching the cap of five emergency rows.
                    string emergencyGroupRangeString = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", 250, 254, 250, 254);
                    contactIdParam.SetRange(new List<string> { emergencyGroupRangeString }, true);
                }
            }
        }

        /// <summary>
        /// 获得XPT联系人TypeID对应Type类型的行数
        /// </summary>
        /// <param name="xptContact"></param>
        /// <param name="typeParamId"></param>
        /// <param name="typeValue"></param>
        /// <returns></returns>
        private int GetExistValuesCount(TableParam xptContact, int typeParamId, string typeValue)
        {
            // Counts only RowParams, not the data template row. Rows lacking the type parameter
            // are skipped, and the same counter serves whichever type value is passed.
            int existGroupCallCount = 0;
            foreach (RowItemParam row in xptContact.RowParams)
            {
                var pb = row.GetParamByParamId(typeParamId);
                if (pb != null && pb.Value.Equals(typeValue))
                {
                    existGroupCallCount++;
                }
            }
            return existGroupCallCount;
        }
    }
}
