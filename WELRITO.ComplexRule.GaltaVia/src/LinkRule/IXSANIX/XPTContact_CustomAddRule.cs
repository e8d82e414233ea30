/*
 * Fits XPT contact rows to their contact type. It sets the allowed id range on the contact id
 * param and limits how many more rows the table may take. With RowValueChangedArgs, it acts only
 * when the changed column is the initiative Index 0 param: it uses that row and table and rewrites
 * the id range. For other events it reads the initiative block's table and its DataTemplate row,
 * and only recomputes the add limit. Type values "0", "1", "2" and "8" select private, group, all
 * and emergency group calls. Any other value leaves both the range and the limit untouched.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace  WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class XPTContact_CustomAddRule : ComlpexRuleBase
    {
        /// <summary>
        /// These type codes are compared with Equals against the contact type param's string value.
        /// </summary>
        readonly string _privateCallTypeValue = "0";
        readonly string _groupCallTypeValue = "1";
        readonly string _allCallTypeValue = "2";
        readonly string _emergencyGroupCallTypeValue = "8";

        public override int GetLinkType()
        {
            return 2073;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GENERAL;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The template is required because the non-row path looks up the block through it.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||template == null)
            {
                return null;
            }

            // The initiative entry with Index 0 names the contact type column and its block.
            InitiativeParam initiativeParamInfo = relation.InitiativeParamCollection.FirstOrDefault(x=>x.Index == 0);
            RowItemParam currentRow = null;
            TableParam currentTable = null;
            bool needUpdateRange = false;
            if (args is RowValueChangedArgs)
            {
                RowValueChangedArgs rowChangeArgs = args as RowValueChangedArgs;
                currentRow = rowChangeArgs.CurrentRow;
                currentTable = rowChangeArgs.CurrentTable;

                // Edits to any other column of the row are ignored.
                if (rowChangeArgs.ParamId != initiativeParamInfo.ParamId)
                {
                    return null;
                }
                // Only a real row edit rewrites the id range; other events just refresh the add
                // limit.
                needUpdateRange = true;
            }
            else
            {
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(initiativeParamInfo.BlockId, template);
                if (blockData == null)
                {
                    return null;
                }

                currentTable = blockData.Table;
                // Without a row event, the table's DataTemplate row supplies the contact type that
                // drives the limit.
                currentRow = currentTable.DataTemplate;
            }

            if (currentRow == null ||
                currentTable == null)
            {
                return null;
            }

            PassivityParam passivityParamInfo = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            if (passivityParamInfo == null)
            {
                return null;
            }

            // Both params are read from the same row, so the range follows that row's own type.
            ParamBase contactTypeParam = currentRow.GetParamByParamId(initiativeParamInfo.ParamId);
            ParamBase contactIdParam = currentRow.GetParamByParamId(passivityParamInfo.ParamId);


            // The range is set before the limit, but neither depends on the other.
            SetContactIdParamRange(contactTypeParam, contactIdParam, needUpdateRange);
            SetCanAddRowsCount(currentTable, contactTypeParam, initiativeParamInfo.ParamId);

            return null;
        }

        /// <summary>
        /// Set countable of contact can be added
        /// </summary>
        /// <param name="currentTable">contact table</param>
        /// <param name="contactTypeParam">contact type</param>
        /// <param name="contactTypeParamInfoId">contact type param info id</param>
        private void SetCanAddRowsCount(TableParam currentTable, ParamBase contactTypeParam, int contactTypeParamInfoId)
        {
            if (contactTypeParam.Value.Equals(_privateCallTypeValue))
            {
                //private call no limit add count
                currentTable.SetCanAddRowsCount(null);
            }
            else if (contactTypeParam.Value.Equals(_groupCallTypeValue))
            {
                // Group calls are capped at 240 rows in total. For example, 230 existing group
                // rows give 10. If Count is 250 and MaxRow 255, then 250+10 > 255, so the limit is
                // cut to 5.
                int canAddCount = 240 - GetExistValuesCount(currentTable, contactTypeParamInfoId, _groupCallTypeValue);

                // More than 240 existing rows would give a negative count, so it is clamped to 0
                // and the MaxRow check is skipped.
                if (canAddCount < 0)
                {
                    canAddCount = 0;
                }
                else if (currentTable.Count + canAddCount > currentTable.MaxRow)
                {
                    canAddCount = currentTable.MaxRow - currentTable.Count;
                }
                currentTable.SetCanAddRowsCount(canAddCount);
            }
            else if (contactTypeParam.Value.Equals(_allCallTypeValue))
            {
                // Only one all-call row may exist; once one is present, no more rows can be added.
                int existAllCallValueCount = GetExistValuesCount(currentTable, contactTypeParamInfoId, _allCallTypeValue);

                if (existAllCallValueCount > 0)
                {
                    currentTable.SetCanAddRowsCount(0);
                }
                else
                {
                    currentTable.SetCanAddRowsCount(1);
                }
            }
            else if (contactTypeParam.Value.Equals(_emergencyGroupCallTypeValue))
            {
                // Emergency group calls are capped at 5 rows, with the same clamping as group
                // calls.
                int canAddCount = 5 - GetExistValuesCount(currentTable, contactTypeParamInfoId, _emergencyGroupCallTypeValue);
                if (canAddCount < 0)
                {
                    canAddCount = 0;
                }
                else if (currentTable.Count + canAddCount > currentTable.MaxRow)
                {
                    canAddCount = currentTable.MaxRow - currentTable.Count;
                }
                currentTable.SetCanAddRowsCount(canAddCount);
            }
        }

        /// <summary>
        /// set contact id range
        /// </summary>
        /// <param name="contactTypeParam">contact type</param>
        /// <param name="contactIdParam">contact id</param>
        /// <param name="needUpdateRange">whether need to update parameter range value</param>
        private void SetContactIdParamRange(ParamBase contactTypeParam, ParamBase contactIdParam, bool needUpdateRange)
        {
            // Each branch builds one range string in which the RAM and UI bounds are equal and the
            // step is 1. The string is applied only when needUpdateRange is true.
            if (contactTypeParam.Value.Equals(_privateCallTypeValue))
            {
                //private call id range
                if (needUpdateRange)
                {
                    // This formats to "RAM:[1,65023],UI:[1, 65023], Step:1".
                    string rangeValue = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", 1, 65023, 1, 65023);
                    contactIdParam.SetRange(new List<string>() { rangeValue }, true);
                }
            }
            else if (contactTypeParam.Value.Equals(_groupCallTypeValue))
            {
                //group call id range
                if (needUpdateRange)
                {
                    string rangeValue = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", 1, 240, 1, 240);
                    contactIdParam.SetRange(new List<string>() { rangeValue }, true);
                }
            }
            else if (contactTypeParam.Value.Equals(_allCallTypeValue))
            {
                //all call id range
                if (needUpdateRange)
                {
                    // 0xff formats as 255, so the only allowed id is 255.
                    string rangeValue = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", 0xff, 0xff, 0xff, 0xff);
                    contactIdParam.SetRange(new List<string>() { rangeValue }, true);
                }
            }
            else if (contactTypeParam.Value.Equals(_emergencyGroupCallTypeValue))
            {
                //emergency group call id range
                if (needUpdateRange)
                {
                    // Emergency group ids are limited to 250 through 254.
                    string rangeValue = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", 250, 254, 250, 254);
                    contactIdParam.SetRange(new List<string>() { rangeValue }, true);
                }
            }

        }

        /// <summary>
        /// Get exist value in xpt contact table
        /// </summary>
        /// <param name="xptContact">xpt contact table</param>
        /// <param name="typeParamId">contact type paramId</param>
        /// <param name="typeValue">contact type value</param>
        /// <returns></returns>
        private int GetExistValuesCount(TableParam xptContact, int typeParamId, string typeValue)
        {
            // Counts rows whose type param equals typeValue; rows without that param are skipped.
            int existValuesCount = 0;
            foreach (RowItemParam row in xptContact.RowParams)
            {
                ParamBase typeParam = row.GetParamByParamId(typeParamId);
                if (typeParam != null &&
                    typeParam.Value.Equals(typeValue))
                {
                    existValuesCount++;
                }
            }

            return existValuesCount;
        }
    }
}
