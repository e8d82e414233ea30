/*
 * Sets a property on a param inside a block's table rows: for the row or attached data named by an
 * event, or, at initialisation, on each row that passes the link's row conditions. DoInitSetter
 * finds the block, picks the table or tables holding ParamId and hands each to DoRowParamSetter.
 * That method asks TableParamHelper how the param exists in the table and runs the matching
 * handler from DicProcessMap on the selected rows. Handlers and event paths share the Value field,
 * which SourceProperty can overwrite, so it carries over to later calls.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLinkServer.BaseImplement;
using CommonBase.CommonLinkServer.Conditions;
using CommonBase.CommonLinkServer.Defines;
using CommonBase.LinkBase;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;
using DBService.Common;
using Sharp.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine.Helpers;

namespace CommonBase.CommonLinkServer.Setters
{
    public class CurrentParamInBlockSetter : BaseSetterImplement
    {

        /// <summary>
        /// Maps each ParamExistState to the handler run on a selected row; a state that is not a
        /// key makes the lookup in DoRowParamSetter throw KeyNotFoundException.
        /// </summary>
        protected Dictionary<ParamExistState, Action<RowItemParam, int>> DicProcessMap;

        public CurrentParamInBlockSetter()
        {
            DicProcessMap = new Dictionary<ParamExistState, Action<RowItemParam, int>>()
            {
                {ParamExistState.ParamStateError, ParamStateNotExitSetter  },
                {ParamExistState.ParamStateNotExist, ParamStateNotExitSetter  },
                {ParamExistState.ParamStateAttach, ParamStateAttachSetter  },
                {ParamExistState.ParamStateNormal, ParamStateNormalSetter  },
                {ParamExistState.ParamStateVirtual, ParamStateVirtualSetter  },
            };
        }

        /// <summary>
        /// Error and NotExist rows hold no param to set, so they are left as they are.
        /// </summary>
        protected void ParamStateNotExitSetter(RowItemParam rowItem, int index)
        {

        }

        /// <summary>
        /// For an attached param in the row: when SourceProperty is set, Value is replaced by that
        /// property of the same param (null if it is not a string), then Property is written with
        /// Value.
        /// </summary>
        protected void ParamStateAttachSetter(RowItemParam rowItem, int index)
        {
            ParamBase param = rowItem.GetParamByParamId(ParamId);
            if (param != null)
            {
                if (!string.IsNullOrEmpty(SourceProperty))
                {
                    this.Value = InstanceBase<ClassHelper>.Instance.GetPropertyValue<ParamBase>(param, SourceProperty) as string;
                }
                InstanceBase<ClassHelper>.Instance.SetPropertyValue(param, Property, Value);
            }
        }

        /// <summary>
        /// Same steps as the attached case, for a virtual param in the row.
        /// </summary>
        protected void ParamStateVirtualSetter(RowItemParam rowItem, int index)
        {
            ParamBase param = rowItem.GetParamByParamId(ParamId);
            if (param != null)
            {
                if (!string.IsNullOrEmpty(SourceProperty))
                {
                    this.Value = InstanceBase<ClassHelper>.Instance.GetPropertyValue<ParamBase>(param, SourceProperty) as string;
                }
                InstanceBase<ClassHelper>.Instance.SetPropertyValue(param, Property, Value);
            }
        }


        /// <summary>
        /// Same steps again, for a param that is a normal member of the row.
        /// </summary>
        protected void ParamStateNormalSetter(RowItemParam rowItem, int index)
        {
            ParamBase param = rowItem.GetParamByParamId(ParamId);
            if (param != null)
            {
                if (!string.IsNullOrEmpty(SourceProperty))
                {
                    this.Value = InstanceBase<ClassHelper>.Instance.GetPropertyValue<ParamBase>(param, SourceProperty) as string;
                }
                InstanceBase<ClassHelper>.Instance.SetPropertyValue(param, Property, Value);
            }
        }

        /// <summary>
        /// Names a property of the target param whose string value replaces Value before Property
        /// is written; when empty, the configured Value is used as is.
        /// </summary>
        public string SourceProperty { get; set; }

        public override void ApplySetter(TemplateBase template, BaseSourceArgs args = null)
        {
            // The base call runs first even when the method then returns; with no args while
            // IsInit holds, none of the type checks below match.
            base.ApplySetter(template, args);
            if (args == null && !IsInit)
            {
                return;
            }
            // A changed row value targets the param with ParamId in that same row.
            if (args is RowValueChangedArgs)
            {
                ParamBase param = (args as RowValueChangedArgs).CurrentRow.GetParamByParamId(ParamId);
                if (param != null)
                {
                    if (!string.IsNullOrEmpty(SourceProperty))
                    {
                        this.Value = InstanceBase<ClassHelper>.Instance.GetPropertyValue<ParamBase>(param, SourceProperty) as string;
                    }
                    InstanceBase<ClassHelper>.Instance.SetPropertyValue(param, Property, Value);
                }
            }
            if (args is QueryTableDataArgs)
            {
                ParamBase param = (args as QueryTableDataArgs).CurrentRow.GetParamByParamId(ParamId);
                if (param != null)
                {
                    if (!string.IsNullOrEmpty(SourceProperty))
                    {
                        this.Value = InstanceBase<ClassHelper>.Instance.GetPropertyValue<ParamBase>(param, SourceProperty) as string;
                    }
                    InstanceBase<ClassHelper>.Instance.SetPropertyValue(param, Property, Value);
                }
            }
            else if (args is ValueChangedArgs)
            {
                // For a plain value change, the table containing the changed param is found and
                // the param with ParamId is searched among its attached data; Value is written
                // without reading SourceProperty.
                ParamBase currentParam = (args as ValueChangedArgs).CurrentParamBase;
                TableParam blkTable = WELRITO.Data.TemplateHelper.Instance.GetTable(template, currentParam);
                if (blkTable != null)
                {
                    if (blkTable.AttachedData != null)
                    {
                        if (blkTable.AttachedData.Count > 0)
                        {
                            ParamBase param = blkTable.AttachedData.Find(x => x.Id == ParamId);
                            if (param != null)
                            {
                                InstanceBase<ClassHelper>.Instance.SetPropertyValue(param, Property, Value);
                            }
                        }
                    }
                }
            }
        }


        protected override void DoInitSetter(TemplateBase template)
        {
            // The link item with LinkIndex supplies the row conditions; with at most one real
            // condition it is wrapped into an any-of item (ConditionType 0), otherwise the item's
            // own MultiConditions and its ConditionType are used.
            var linkInfo = Config.CommonLinkItems.Find(x => x.LinkId == LinkIndex);
            ConditionLinkItem conInfo;
            if (linkInfo.GetRealConditons().Count() <= 1)
            {
                conInfo = new ConditionLinkItem()
                {
                    ConditionType = 0,
                    MultiConditions = new List<IConditon>() { linkInfo.GetRealConditons().FirstOrDefault() }
                };
            }
            else
            {
                conInfo = linkInfo.MultiConditions;
            }


            // Nothing is set when the block is not found.
            var blkData = BlockDataFactory.Instance.FindBlockData(this.BlockId, template, false);
            if (blkData != null)
            {
                //过滤一次参数所处的环境
                //1.先确定该参数所属的模块(模型)类型
                //1.1 如果参数在该块类型下，是一维的处理， 直接在Table下查找参数下表
                //1.2 如果该参数不参数该块类型的是二维的处理，则从该块类型为附加的参数进行查找
                //2.之后再从二维结构遍历查找筛选出参数存在的Table

                if (BlockTypeBase.IsBlockTwoDimen(blkData.BlockType))
                {
                    // In a two-dimensional block, a param outside the row template is looked for
                    // among the attached params; if found, every page table is processed,
                    // otherwise the miss is only logged.
                    if (blkData.Table.DataTemplate.GetParamByParamId(ParamId) == null)
                    {
                        if (blkData.Table2D.AttachDataTemplate.Exists(x => x.Id == ParamId))
                        {
                            foreach (var tbParam in blkData.Table2D.TableParams)
                            {
                                DoRowParamSetter(tbParam, conInfo);
                            }
                        }
                        else
                        {
                            Logger.Error(@"DoInitSetter error:" + this.LinkIndex + @",ParamId:" + this.ParamId);
                        }
                    }
                    else
                    {
                        DoRowParamSetter(blkData.Table, conInfo);
                    }
                }
                else
                {
                    DoRowParamSetter(blkData.Table, conInfo);
                }

            }
        }

        /// <summary>
        /// Selects rows by the conditions and runs the state handler on them; index counts every
        /// row from 0 in RowParams order, so it matches the row position passed to
        /// CheckRowCondition.
        /// </summary>
        private void DoRowParamSetter(TableParam tpData, ConditionLinkItem conInfo)
        {
            ParamExistState state = TableParamHelper.Instance.TableParamExistState(tpData, this.ParamId);
            var action = DicProcessMap[state];
            int index = 0;
            // ConditionType 0 takes a row when any TableRowParamCompareConditionImpl passes for
            // it; other values need every condition to be of that type and to pass. With one
            // wrapped condition of another type, or a null one, no row is selected.
            if (conInfo.ConditionType == 0)
            {
                foreach (RowItemParam rowItem in tpData.RowParams)
                {
                    if (conInfo.MultiConditions.Any(con => con is TableRowParamCompareConditionImpl &&
                        (con as TableRowParamCompareConditionImpl).CheckRowCondition(tpData, index)))
                    {
                        action(rowItem, index);
                    }
                    index++;
                }
            }
            else
            {
                foreach (RowItemParam rowItem in tpData.RowParams)
                {
                    if (conInfo.MultiConditions.All(con => con is TableRowParamCompareConditionImpl &&
                        (con as TableRowParamCompareConditionImpl).CheckRowCondition(tpData, index)))
                    {
                        action(rowItem, index);
                    }
                    index++;
                }
            }
        }
    }
}
