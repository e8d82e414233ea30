/*
 * Registered as link type 13, the rule reacts only to row events on the initiative block and sends
 * matching passive one-touch rows to UpdateRowValueHelper.RevertRowsValue. It matches a passive
 * row by comparing its parameter at relation index 0 with a key from the affected initiative row.
 * In Index mode the key is that row's index; in Code mode it is the value of the initiative
 * parameter at index 0. Row edits revert rows only in Code mode and only when that value changed.
 * Single and batch deletions revert rows in both modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using G2CPS.SetUpProcedure;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using G2CPS.ControlData;
using G2CPS.DBService.Common.EnumsDefine;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// [当拉出/拉入状态信息的回源行数据发生变化，把拉出/拉入状态信息[绑定设备名或者绑定功能分机号]匹配的一键拨号[状态]恢复成[默认值]]
    /// </summary>
    public class OneTouchCallStatusMessageChangedRule : ComlpexRuleBase
    {
        /// <summary>
        /// These numeric values are compared with relation.Mode to choose how passive rows are
        /// matched.
        /// </summary>
        private enum ModelType
        {
            /// <summary>
            /// 始发方式
            /// </summary>
            Index = 0,

            /// <summary>
            /// 识别码
            /// </summary>
            Code = 1
        }



        /// <summary>
        /// 获取规则ID
        /// </summary>
        /// <returns>规则ID</returns>
        public override int GetLinkType()
        {

            return 13;
        }

        /// <summary>
        /// 获取适用产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2All;
        }

        /// <summary>
        /// 被动方参数规则
        /// </summary>
        /// <param name="initiativeParamBases">主动方参数</param>
        /// <param name="passivityParamBases">被动方参数</param>
        /// <param name="relation">规则配置</param>
        /// <param name="args">主动方事件触发参数</param>
        /// <param name="template">数据模板对象</param>
        /// <returns>数据发生发生更改的被动方参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A null args, as on the initialization pass, returns at once, because this rule has
            // nothing to do without an event.
            if (relation == null||initiativeParamBases == null||passivityParamBases == null||template == null||args == null)
            {
                return null;
            }

            var initiativePb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);

            var initiativeDataBlock = GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0, template, false);
            if (initiativePb == null||initiativeDataBlock == null)
            {
                return null;
            }

            var passivityDataBlock = GetPassivityBlockDataByRelationIndex(relation,
                                                                         passivityParamBases, 0, template, false);
            var passivtyPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
            

            /*主动方块不相同直接返回*/
            if (args.GetBlockId() != initiativeDataBlock.ID)
            {
                return null;
            }

            if (args is RowChangedArgs)
            {
                // Editing a row does not change its index, so Index mode ignores row edits.
                if (relation.Mode == (int)ModelType.Index)
                {
                    return null;
                }
 
                //区分行数据改变和当前值改变
                string value = ((RowChangedArgs)args).SourceRow.GetParamByParamId(initiativePb.Id).Value;
                // The value is read from SourceRow, so the passive rows found are those still
                // holding the old value. For example, a change from "A" to "B" reverts the rows
                // holding "A".
                var list = GetOneTouchRows(passivityDataBlock, passivtyPb.Id, value);
                //回源数据和当前值都发生改变
                if (ValueIsChanged((RowChangedArgs)args,initiativePb.Id))
                {
                    // An edit that leaves this parameter equal in both rows reverts nothing, even
                    // if other columns changed.
                    UpdateRowValueHelper.Instance.RevertRowsValue(template,list);
                }
                
            }
            else if (args is DeleteRowArgs)
            {
                List<RowItemParam> list = null;
                if (relation.Mode == (int)ModelType.Index)
                {
                    // The deleted index is matched as text, so deleting index 3 reverts the
                    // passive rows whose parameter holds "3".
                    list = GetOneTouchRows(passivityDataBlock, passivtyPb.Id, ((DeleteRowArgs)args).DeletedIndex.ToString());
                }
                else
                {
                    list = GetOneTouchRows(passivityDataBlock, passivtyPb.Id, ((DeleteRowArgs)args).DeletedRow.GetParamByParamId(initiativePb.Id).Value);
                }
  
                UpdateRowValueHelper.Instance.RevertRowsValue(template, list);
            }
            else if(args is BatchDeleteRowArgs)
            {
                    if (relation.Mode == (int)ModelType.Index)
                    {
                        // Each deleted index or row is matched and reverted on its own.
                        foreach (var index in ((BatchDeleteRowArgs)args).DeletedIndexs)
                        {
                            var list = GetOneTouchRows(passivityDataBlock, passivtyPb.Id, index.ToString());
                            UpdateRowValueHelper.Instance.RevertRowsValue(template, list);
                        }
                    }
                    else
                    {
                        foreach (var row in ((BatchDeleteRowArgs)args).DeletedRows)
                        {
                            var list = GetOneTouchRows(passivityDataBlock, passivtyPb.Id, row.GetParamByParamId(initiativePb.Id).Value);
                            UpdateRowValueHelper.Instance.RevertRowsValue(template, list);
                        }
                    }
            }
            // Once past the block check, the whole passive collection is returned whether or not
            // any row was reverted.
            return passivityParamBases;
        }

        /// <summary>
        /// 判断源进相关参数是否发生改变
        /// </summary>
        private bool ValueIsChanged(RowChangedArgs args,int paramId)
        {
            if (args==null)
            {
                return false;
            }

            // A parameter missing from either row counts as unchanged.
            var sourceParam = args.SourceRow.GetParamByParamId(paramId);
            var currentParam = args.CurrentRow.GetParamByParamId(paramId);
            if (sourceParam==null||currentParam==null)
            {
                return false;
            }

            // string.Equals compares ordinally and is case-sensitive.
            if (sourceParam.Value.Equals(currentParam.Value))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取符合条件的记录参数
        /// </summary>
        /// <param name="block">数据块</param>
        /// <param name="paramId">参数ID</param>
        /// <param name="value">参数值</param>
        /// <returns>符合条件的记录集</returns>
        private List<RowItemParam> GetOneTouchRows(BlockData block, int paramId, string value)
        {
            // Every failed check returns this empty list, so callers can pass the result on
            // without a null test.
            List<RowItemParam> rows = new List<RowItemParam>();

            //判断参数合法性
            if (block == null||(block.BlockType!=BlockType.TableBlock&&block.BlockType!=BlockType.RowItem))
            {
                return rows;
            }

            if (block.Table==null)
            {
                return rows;
            }

            // The parameter must exist in the table template before the rows are filtered.
            var param = block.Table.DataTemplate.GetParamByParamId(paramId);

            if (param==null)
            {
                return rows;
            }

            // The filter collects every row holding the value, not just the first one.
            rows = block.Table.RowParams.Where(x => x.GetParamByParamId(paramId).Value == value).ToList();
            
            return rows;
        }
    }
}
