/*
 * A single shared entry point that forwards each call to a helper. Setting up virtual params goes
 * to LinkRuleInitHelper, queries for a row's options go to LinkRuleQueryRelateHelper, deleting
 * related rows goes to LinkRuleDeleteRelateHelper, and finding the index param of a related row
 * goes to LinkRuleHelper. It holds no state beyond its own instance.
 */
using System;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using DBService.Common;
using System.Collections.Generic;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class LinkRuleService
    {
        /// <summary>
        /// Backing field for the lazily created instance; it is public and can be replaced from
        /// outside.
        /// </summary>
        public static LinkRuleService _instance;
        public static LinkRuleService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LinkRuleService();
                }
                return _instance;
            }
        }

        #region Init调用Helper
        public void InitAllVirtualParams(TemplateBase template, ComplexLink relation, int blockID)
        {
            // Fills the virtual params of the rule block linked to blockID.
            LinkRuleInitHelper.Instance.UpdateAllVirtualParams(template, relation, blockID);
        }

        public void InitTableVirtualParams(TemplateBase template, ComplexLink relation, TableParam table)
        {
            // Refreshes the virtual params for the rule found through the table's own block ID.
            LinkRuleInitHelper.Instance.UpdateTableVirtualParams(template, relation, table);
        }
        #endregion

        #region 查询
        /// <summary>
        /// BussinessLogic调用的接口
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="func"></param>
        public void SetRelateRowsWithFilter(TemplateBase template, ComplexLink relation, QueryTableDataArgs args,
            Func<TemplateBase, ComplexLink, QueryTableDataArgs, List<CanUseItem>, List<CanUseItem>> func)
        {
            // The result is written into the current row's first virtual param rather than
            // returned. A null func leaves the computed options unchanged.
            LinkRuleQueryRelateHelper.Instance.SetRelateRowsWithFilter(template, relation, args, func);
        }

        /// <summary>
        /// 不需要特色过滤处理时调用QueryRelatedRow接口
        /// </summary>
        public List<CanUseItem> QueryRelatedRows(TemplateBase template, TableParam table, RowItemParam row)
        {
            // Returns the options without setting them on the row.
            List<CanUseItem> canUseList = LinkRuleQueryRelateHelper.Instance.QueryRelatedRows(template, table, row);
            return canUseList;
        }
        #endregion

        #region 删除关联的行数据

        public void DeleteRelateTableRow(TemplateBase template, BaseSourceArgs args, ComplexLink relation)
        {
            LinkRuleDeleteRelateHelper.Instance.DeleteRelateTableRow(template, args, relation);
        }

        #endregion

        #region Helper方法-推荐使用这个方法

        public ParamBase GetIndexPbOfRelateRow(int blockId, CanUseItem item)
        {
            return LinkRuleHelper.Instance.GetIndexPbOfRelateRow(blockId, item);
        }

        #endregion
    }
}
