/*
 * Keeps the index column of a row table in step with the list of tables in a 2D table block. When
 * a table is moved, each row's index is renumbered to follow the shift. When one or several tables
 * are deleted, the rows pointing at them are removed, higher indexes are shifted down, and the
 * table is topped up to its minimum row count. After each change an UpdateVirtualArgs for the
 * edited table is passed to ComplexLinkService.TryAppliedLink, so further link rules are applied
 * within the same template. The returned parameter list is never filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using DotNet.Language;
using ParamBase = WELRITO.Data.BusinessData.ParamBase;
using WELRITO.DBService.Common.EnumsDefine;
using WELRITO.DBServices;


namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 更新表格索引列到主动功能块。
    /// </summary>
    public class UpdateTable2dRelateRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取联动类型。
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2029;
        }

        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }

        /// <summary>
        /// 被动参数列表
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null args (project load) are rejected; the rule only reacts to move and delete
            // events.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || template == null || args == null)
            {
                return null;
            }
            List<ParamBase> ParamBaseList = new List<ParamBase>(); 

            //主动功能块(A功能块)。
            InitiativeParam initiative = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            
            //被动功能块(B功能块)。
            var passivity = relation.PassivityBlockCollection;
            // The initiative entry serves only as a guard: without one at index 0, the empty list
            // is returned.
            if (initiative == null)
            {
                return ParamBaseList;
            }


            #region 作用于主动参数

            //所属表格 发生变化

            if (args is Table2DMoveArgs)
            {
                //所属表格 发生了变化 被动参数只有所属表格！
                //1.如果所属表格移动时，出现在当前地址之前和之后。保留。
                PassivityBlock passivityBlock = passivity.FirstOrDefault();
                //2.计算行索引的index 如果 ColumnChangedArgs 的变化  前后 为 1--5，则相应的index 为3变为2，为6变为5，如果为前后<>时1--5 8不动，9变为8
                var data = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId, template);
                // Only the first passive entry is used: its BlockId names the row table and its
                // ParamId the index column. Only OneTable blocks are renumbered.
                if (data != null && data.BlockType == BlockType.OneTable)
                {
                    //主动参数所在表的 被动参数(行模板参数) 列值  action
                    var ip = data.Table.RowParams.SelectMany(x => x.GetParamList()).Where(x => x.Id == passivityBlock.ParamId);
                    //index 怎样变化
                    foreach (var parambase in ip)
                    {
                        var item = args as Table2DMoveArgs;
                        // current is the moved table's new position in the 2D list; IndexOf gives
                        // -1 if the table is not found.
                        var current = item.CurrentTable2dParam.TableParams.IndexOf(
                            item.CurrentTable);
                        // A value that does not parse falls back to the parameter's Min.
                        var index = GetInt(parambase.Value, int.Parse(parambase.Min.ToString()));
                        var mov = index;
                        // Example for a move from 1 to 5: a row holding 1 becomes 5, a row holding
                        // 3 meets the third branch and becomes 2, and a row holding 6 is left as
                        // it is. For a move from 5 to 1, a row holding 3 becomes 4.
                        if (item.PreviousPos == mov)
                        {
                            parambase.SetRamValue(current.ToString());
                        }
                        else if (item.PreviousPos > mov && current <= mov)
                        {
                            // index++
                            parambase.SetRamValue((++index).ToString());
                        }
                        else if (item.PreviousPos < mov && current >= mov)
                        {
                            // index--
                            parambase.SetRamValue((--index).ToString());
                        }
                    }


                    // The renumbered table is passed on as an UpdateVirtualArgs so that links
                    // triggered by it run on the same template.
                    var updateVirtualArgs = new UpdateVirtualArgs(data.Table);
                    ComplexLinkService.Instance.TryAppliedLink(template, updateVirtualArgs);
                    
                }
            }
                //删除表格
            else if (args is DeleteTableArgs)
            {
                DeleteTableArgs deleteTableArgs = args as DeleteTableArgs;
                PassivityBlock passivityBlock = passivity.FirstOrDefault();
                var data = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId, template);
                if (data == null || data.Table == null)
                {
                    return ParamBaseList;
                }
                //定位列不存在，那么直接退出。
                if (data.Table.DataTemplate.GetParamByParamId(passivityBlock.ParamId) == null)
                {
                    return ParamBaseList;
                }
                // Matching is by string, so only values equal to the deleted index's ToString form
                // are removed.
                var removeitems = data.Table.RowParams.Where(x => x.GetParamByParamId(passivityBlock.ParamId).Value == deleteTableArgs.DeletedIndex.ToString()).ToList();

                //1.删除表中被删除的行
                removeitems.ForEach(removeItem => data.Table.RowParams.Remove(removeItem));

                // The rows were removed first, so the renumbering below touches only the rows that
                // remain.
                var parambases = data.Table.RowParams.Select(x => x.GetParamByParamId(passivityBlock.ParamId)).ToList();
                //2.对尾进行-1 操作
                parambases.ForEach(x =>
                {
                    // Convert.ToInt32 treats a null value as 0 and throws on text that is not a
                    // number.
                    int temp = Convert.ToInt32(x.Value);
                    // Example with DeletedIndex 2: rows holding 0 and 1 keep their values, 3
                    // becomes 2 and 4 becomes 3.
                    if (temp > deleteTableArgs.DeletedIndex)
                    {
                        x.Value = (temp - 1).ToString();
                    }
                });

                //3.行数小于示教表所定义的最小行数
                if (data.Table.RowParams.Count() < data.Table.MinRowCount)
                {
                    //添加行，赋默认值
                    data.Table.AddDefaultRows(data.Table.MinRowCount);
                }
                // Rows below MinRowCount have been topped up with defaults by this point; the
                // edited table is then handed to ComplexLinkService.
                var updateVirtualArgs = new UpdateVirtualArgs(data.Table);
                ComplexLinkService.Instance.TryAppliedLink(template, updateVirtualArgs);
            }

                //批量删除表格
            else if (args is BatchDeleteTableArgs)
            {
                BatchDeleteTableArgs deleteTableArgs = args as BatchDeleteTableArgs;
                PassivityBlock passivityBlock = passivity.FirstOrDefault();
                var data = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId, template);
                if (data == null || data.Table == null)
                {
                    return ParamBaseList;
                }
                //定位列不存在，那么直接退出。
                if (data.Table.DataTemplate.GetParamByParamId(passivityBlock.ParamId) == null)
                {
                    return ParamBaseList;
                }
                // Values are parsed with int.Parse, so a non-numeric index in any row throws here.
                var removeitems = data.Table.RowParams.Where(x => deleteTableArgs.DeletedIndexs.Contains(int.Parse(x.GetParamByParamId(passivityBlock.ParamId).Value))).ToList();

                //1.删除表中被删除的行
                removeitems.ForEach(removeItem => data.Table.RowParams.Remove(removeItem));

                var parambases = data.Table.RowParams.Select(x => x.GetParamByParamId(passivityBlock.ParamId)).ToList();
                //2.对尾进行-1 操作
                parambases.ForEach(x =>
                {
                    int index = Convert.ToInt32(x.Value);
                    //需要减去多少。
                    var sub = deleteTableArgs.DeletedIndexs.Count(p => p < index);
                    // One is subtracted for each deleted index below this one. With DeletedIndexs
                    // {1, 3}, index 2 becomes 1, 4 becomes 2 and 0 stays. A duplicate in
                    // DeletedIndexs is counted twice.
                    if (sub > 0)
                    {
                        x.Value = (index - sub).ToString();
                    }
                });

                //3.行数小于示教表所定义的最小行数
                if (data.Table.RowParams.Count() < data.Table.MinRowCount)
                {
                    //添加行，赋默认值
                    data.Table.AddDefaultRows(data.Table.MinRowCount);
                }
                // Same follow-up as the single delete: the edited table is handed back to
                // ComplexLinkService.
                var updateVirtualArgs = new UpdateVirtualArgs(data.Table);
                ComplexLinkService.Instance.TryAppliedLink(template, updateVirtualArgs);
            }

            #endregion

            // Nothing is added to this list, so callers get an empty collection whenever the
            // guards pass.
            return ParamBaseList;
        }

        /// <summary>
        /// 被动功能块列表
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Block-level handling is left to the base class unchanged.
            return base.AppliedPassivityBlockRule(initiativeParamBases, passivityBlockDatas, relation, args, template);
        }

        //====================={辅助内容}=============================
        private int GetInt(string value, int defaultValue)
        {
            int index = defaultValue;
            bool success = false;
            try
            {
                success = int.TryParse(value, out index);
            }
            catch
            {
            }

            // int.TryParse sets index to 0 on failure, so the default has to be returned
            // explicitly here.
            if (!success)
            {
                return defaultValue;
            }
            return index;
        }
    }
}
