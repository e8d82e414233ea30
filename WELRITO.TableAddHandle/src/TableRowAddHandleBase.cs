/*
 * Builds new rows for a table block and supplies the value-stepping callbacks used while doing so.
 * GetNewTableRowData checks the block's free capacity, reads any custom add rule from
 * SerializeRowAddHandleConfig, gathers the values already used by the affected parameters, and
 * passes them to TableRowAddHelper.CreatRowItems together with ParamValueHandleServer's value
 * generator and MoveNextUniqueParamsValues. That callback in turn steps the first search item
 * using GetNextUniqueParamValue. Members are virtual so block-specific handlers can replace single
 * steps.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// 表批量添加接口
    /// </summary>
    internal interface ITableRowAdd
    {
        /// <summary>
        /// 塊号
        /// </summary>
        int BlockId { get; set; }

        /// <summary>
        /// 获得表(块)内部需要的行数据
        /// </summary>
        List<RowItemParam> GetNewTableRowData(TemplateBase template, int blockId, int count);

        /// <summary>
        /// 检查表内部数据的合理性
        /// </summary>
        /// <returns></returns>
        bool CheckTableData(TemplateBase template, int blockId);
    }


    /// <summary>
    /// 批量添加基类
    /// (添加表格（橙色表格）)
    /// </summary>
    internal class TableRowAddHandleBase : ITableRowAdd
    {
        /// <summary>
        /// BlockId 0 marks the shared handler; TableRowAddHandleServer's scan also registers this
        /// class under key 0, which its blockId check never reaches.
        /// </summary>
        public TableRowAddHandleBase()
        {
            BlockId = 0;
        }

        /// <summary>
        /// 表序号
        /// </summary>
        public virtual int BlockId { get; set; }


        /// <summary>
        /// 添加塊行
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public virtual List<RowItemParam> GetNewTableRowData(TemplateBase template, int blockId, int count)
        {
            List<RowItemParam> rows = new List<RowItemParam>();
            if (template == null || blockId <= 0 || count <= 0)
                return rows;

            TableParam table = TemplateBaseHelper.GetTable(template, blockId);
            // All requested rows must fit in the free space or nothing is added: with MaxRow 16
            // and 10 existing rows, a count of 6 goes on and a count of 7 returns an empty list.
            if (table == null || table.RowParams.Count >= table.MaxRow || count > table.MaxRow - table.RowParams.Count)
                return rows;


            //获得批量添加设置 中自定义添加数据的设置
            CustomAddItem customAdd = null;
            if (SerializeRowAddHandleConfig.Instance.ExistBatchAddItem(table.BlockID))
                customAdd = SerializeRowAddHandleConfig.Instance.FirstBatchAddItem(table.BlockID);


            //获得已使用的参数及其已存在的值
            HashSet<int> allUsedParams = TableRowAddHelper.GetUsedParamIds(table.DataTemplate, customAdd);
            // Values are gathered per parameter id so the row builder can see what the table
            // already holds.
            Dictionary<int, List<string>> usedValues = GetUsedValues(template, blockId, allUsedParams);


            //完成添加塊数据
            rows = TableRowAddHelper.CreatRowItems(
                template,
                table.DataTemplate,
                usedValues,
                count,
                ParamValueHandleServer.Instance.GetNoRepeatParamValues,//参数的添加值的方法
                MoveNextUniqueParamsValues,//对已有值中的组合进行基于当前值上的递增移动值
                customAdd);//自定义更改添加规则界面

            return rows;
        }


        /// <summary>
        /// 检查表内部数据的合理性
        /// </summary>
        /// <param name="blockId"></param>
        public virtual bool CheckTableData(TemplateBase template, int blockId)
        {
            return true;
        }

        /// <summary>
        /// 获得已存在的参数数据
        /// </summary>
        /// <param name="blockId"></param>
        /// <param name="ids"></param>
        protected virtual Dictionary<int, List<string>> GetUsedValues(TemplateBase template, int blockId, HashSet<int> ids)
        {
            Dictionary<int, List<string>> usedValues = new Dictionary<int, List<string>>();
            // An empty id set returns an empty map without looking the table up.
            if (!ids.Any())
                return usedValues;

            usedValues = CommomHelper.GetUsedValues(TemplateBaseHelper.GetTable(template, blockId), ids);
            return usedValues;
        }


        /// <summary>
        /// 递增参数的值
        /// </summary>
        protected virtual bool MoveNextUniqueParamsValues(TemplateBase template, List<SearchItem> searchItems)
        {
            // Returns false on an empty list or when TableRowAddHelper cannot move the first item,
            // taken as the unique parameter, to a new value.
            if (searchItems == null || !searchItems.Any())
                return false;

            //第一个就是唯一参数
            if (!TableRowAddHelper.Instance.MoveNextValue(
                template,
                searchItems.FirstOrDefault(),
                searchItems,
                GetNextUniqueParamValue))
                return false;

            return true;
        }


        /// <summary>
        /// 获得参数随机数字值记录已经使用的
        /// </summary>
        /// <param name="paramBase"></param>
        /// <param name="startValue"></param>
        /// <param name="usedValues"></param>
        /// <returns></returns>
        protected virtual string GetNextUniqueParamValue(TemplateBase template, ParamBase param, string startValue, SortedSet<string> usedValues, double step = 1)
        {
            // Null is returned for a missing parameter, an empty start value, or one that fails
            // the parameter's own CheckRamValue test.
            if (param == null || string.IsNullOrEmpty(startValue))
                return null;
            if (!param.CheckRamValue(startValue))//这里检查值
                return null;


            // A registered special handler is asked for one unused value first; if it returns
            // none, the general rules below still run.
            if (ParamValueHandleServer.Instance.ContainsParam(param))
            {
                List<string> values = ParamValueHandleServer.Instance.GetNoRepeatParamValues(template, param, usedValues, 1);
                if (values.Any())
                    return values.FirstOrDefault();
            }


            string nextValue = null;

            // Hex string parameters ignore startValue and generate one unused value from the
            // parameter's current Value with the given step.
            if (ParamUiType.UiHexStringType == param.UiType || ParamUiType.UiFixedHexStringType == param.UiType)
            {
                //数值转换成长度为length的字符串信息list
                var values = ParamValueHelper.Instance.CreateStringParamValues(param, param.Value, usedValues, 1, step);
                if (values != null && values.Any())
                    nextValue = values.FirstOrDefault();
            }
            else
            {
                //获得切换到下一个起始位置的值
                nextValue = TableRowAddHelper.Instance.GetNextNumberValue(param, startValue, null, usedValues);
                // The first search starts at startValue with no bound; a hit is returned at once.
                if (nextValue != null)
                    return nextValue;

                //遍历正常的数值范围
                string minValue = TableRowAddHelper.Instance.GetNumberParamMinValue(param);
                // Otherwise the search wraps, restarting at the parameter's minimum with
                // startValue passed as the bound. If the minimum equals startValue, the first
                // search already began there, so null is returned.
                if (minValue.Equals(startValue))
                    return null;
                nextValue = TableRowAddHelper.Instance.GetNextNumberValue(param, minValue, startValue, usedValues);
            }

            return nextValue;
        }
    }
}
