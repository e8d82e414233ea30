/*
 * Gives callers one entry point for link-rule work by passing each call straight to a helper
 * singleton. Virtual-parameter setup goes to LinkRuleInitHelper, related-row queries and filtering
 * to LinkRuleQueryRelateHelper, deletion to LinkRuleDeleteRelateHelper, and index lookup to
 * LinkRuleHelper. It keeps no state beyond its lazily created instance.
 */
using System;
using System.Collections.Generic;

using CommonBase.BaseDefine;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 联合规则：服务
    /// </summary>
    public class LinkRuleService
    {
        /// <summary>
        /// Created on first read of Instance. The field is public, so it can also be set directly.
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

        public void InitAllVirtualParams(TemplateBase template, ComplexLink relation, int blockID)
        {
            LinkRuleInitHelper.Instance.UpdateAllVirtualParams(template, relation, blockID);
        }

        public void InitTableVirtualParams(TemplateBase template, ComplexLink relation, TableParam table)
        {
            LinkRuleInitHelper.Instance.UpdateTableVirtualParams(template, relation, table);
        }

        /// <summary>
        /// func is passed through untouched. It takes the template, relation, query args and a
        /// CanUseItem list, and returns a CanUseItem list.
        /// </summary>
        public void SetRelateRowsWithFilter(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, Func<TemplateBase, ComplexLink, QueryTableDataArgs, List<CanUseItem>, List<CanUseItem>> func)
        {
            LinkRuleQueryRelateHelper.Instance.SetRelateRowsWithFilter(template, relation, args, func);
        }

        public List<CanUseItem> QueryRelatedRows(TemplateBase template, TableParam table, RowItemParam row)
        {
            return LinkRuleQueryRelateHelper.Instance.QueryRelatedRows(template, table, row);
        }


        public void DeleteRelateTableRow(TemplateBase template, BaseSourceArgs args, ComplexLink relation)
        {
            LinkRuleDeleteRelateHelper.Instance.DeleteRelateTableRow(template, args, relation);
        }
        public ParamBase GetIndexPbOfRelateRow(int blockId, CanUseItem item)
        {
            return LinkRuleHelper.Instance.GetIndexPbOfRelateRow(blockId, item);

        }
    }
}
