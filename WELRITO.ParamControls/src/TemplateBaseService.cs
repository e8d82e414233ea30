/*
 * Applies a template's complex linkage rules to a table and collects the affected rows, and adds
 * or inserts default rows into a table. AppliedLink asks ComplexLinkService for the affected
 * collections, flattens their rows into the caller's collection and reports the outcome in a
 * ResultMessage, which GetComplexParams simply passes through. AddRowItem reports through a ref
 * flag whether the table's row count changed.
 */
using BaseDefine = CommonBase.BaseDefine;
using CommonBase;
using DotNet.Language;
using DotNet.Log4Net;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 胚体服务接口 
    /// </summary>
    public class TemplateBaseService
    {
        #region 联动显示操作
        
        /// <summary>
        /// 联动申请
        /// </summary>
        /// <param name="template">模板表</param>
        /// <param name="tableParam">当前表</param>
        /// <param name="rowItems">联动后的行数据</param>
        /// <returns>处理结果</returns>
        public static ResultMessage AppliedLink(TemplateBase template, TableParam tableParam, ref ObservableCollection<RowItemParam> rowItems)
        {
            ResultMessage re = new ResultMessage();

            // Because rowItems is passed by ref, a null argument is replaced, and the caller
            // receives the new, empty collection even when the link fails below.
            if (null == rowItems)
            {
                rowItems = new ObservableCollection<RowItemParam>();
            }

            //获取所有关联影响的数据集合
            List<BaseDefine.LinkAffectedCollection> affectedList = new List<BaseDefine.LinkAffectedCollection>();

            affectedList = ComplexLinkService.Instance.TryAppliedLink(template, new BaseDefine.QueryTableDataArgs(tableParam, null,false));

            // A null result is reported as failure with the localized ComplexRelationError text,
            // and rowItems is left as it was.
            if (null == affectedList)
            {
                re.Sucesses = false;
                re.ErrorMsg = string.Format("{0}", LanguagePackage.FindKey("ComplexRelationError"));
                return re;
            }
            // Rows are appended, not replaced: existing items in rowItems stay, and null rows from
            // any affected collection are skipped.
            List<RowItemParam> rowItemParamsTemp = affectedList.SelectMany(x => x.AffectedRowDatas).ToList();

            foreach (var item in rowItemParamsTemp)
            {
                if (item != null)
                {
                    rowItems.Add(item);
                }
            }

            return re;
        }
        #endregion

        /// <summary>
        /// 设置复杂参数显示列
        /// </summary>
        /// <param name="template">模板表</param>
        /// <param name="tableParam">当前表</param>
        /// <param name="rowItems">联动后的行数据</param>
        /// <returns>返回设置结果</returns>
        public static ResultMessage GetComplexParams(TemplateBase template, TableParam tableParam, ref ObservableCollection<RowItemParam> rowItems)
        {
            return AppliedLink(template, tableParam, ref rowItems);
        }

        /// <summary>
        /// 新增或插入行数据
        /// </summary>
        /// <param name="table">当前表</param>
        /// <param name="newRow">新增的行</param>
        /// <param name="isNeedUpdata">行数是否发生变化</param>
        /// <param name="index">插入位置</param>
        /// <param name="isInsertRow">是否插入行</param>
        public static void AddRowItem(TableParam table, ref RowItemParam newRow, ref bool isNeedUpdata, int index = 0, bool isInsertRow = false)
        {
            // The add error is discarded, so the caller judges the outcome from isNeedUpdata.
            TableParam.AddRowErrorEnum error = new TableParam.AddRowErrorEnum(); //不存返回error
            int rowCountBefore = table.RowParams.Count;
            if (isInsertRow)
            {
                newRow = table.InsertDefaultRow(ref error, index, true,null);
            }
            else
            {
                newRow = table.AddDefaultRow(ref error, true, null);
            }

            //如果行数发生变化，则完成了插入或新增操作
            int rowCountAfter = table.RowParams.Count;

            // Compares row counts instead of checking the error: 5 rows before and 6 after gives
            // true, while an add that leaves 5 gives false; index is used only when isInsertRow is
            // true.
            isNeedUpdata = rowCountBefore != rowCountAfter;
        }
    }
}
