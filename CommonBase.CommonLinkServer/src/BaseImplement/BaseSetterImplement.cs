/*
 * A base ISetter that resolves its ParamId and BlockId to parameters in a template and applies
 * caller-supplied actions to them. ApplySetter records the source args and, only when they are
 * null, runs the DoInitSetter hook, which subclasses override and which can call DoCommonSetter.
 * DoCommonSetter picks a single template parameter when BlockId is 0, otherwise every row of the
 * block's table or tables. GetInitAffectData describes the same targets as affect entries.
 * GetInitConditionResult evaluates the link conditions configured under LinkIndex.
 */
using CommonBase.BaseDefine;
using CommonBase.BaseDefine.CommonDefines;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonBase.CommonLinkServer.BaseImplement
{
    /// <summary>
    /// 基本 ISetter 的实现
    /// </summary>
    public class BaseSetterImplement:ISetter
    {
        /// <summary>
        /// Overwritten by every ApplySetter call, including with null, so subclasses see the args
        /// of the latest application.
        /// </summary>
        protected BaseSourceArgs curArgs;

        #region ISetter

        public string Property { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// 参数ID（单一数据）
        /// </summary>
        public int ParamId { get; set; }

        /// <summary>
        /// 表格模板ID（表格数据）
        /// </summary>
        public int BlockId { get; set; }

        /// <summary>
        /// 影响项 LinkId 
        /// </summary>
        public int? LinkIndex { get; set; }
        /// <summary>
        /// 关联 LinkItem 
        /// </summary>
        public CommonLinkItem LinkItem { get; set; }

        /// <summary>
        /// 发送字符串消息
        /// </summary>
        public Action<MessageEventArgs> MessageHandler { get; set; }      
        /// <summary>
        /// 消息处理
        /// </summary>
        /// <param name="args"></param>
        protected void OnMessageHandler(MessageEventArgs args)
        {
            if (this.MessageHandler != null)
            {
                MessageHandler(args);
            }
        }
        /// <summary>
        /// 属性是否初始完成
        /// </summary>
        public bool IsInit { get; set; }

        public BaseSetterImplement()
        {
            // Starts as true and nothing in this class changes it.
            this.IsInit = true;
        }

        public CommonLinkConfig Config
        {
            get
            {
                // Read from the shared singleton on every access, so all setters use the same link
                // configuration.
                return InstanceBase<CommonLinkConfigHelper>.Instance.Config;
            }
        }

        /// <summary>
        /// 应用 Setter
        /// </summary>
        /// <param name="template"></param>
        /// <param name="args"></param>
        public virtual void ApplySetter(TemplateBase template, BaseSourceArgs args)
        {
            // Stored before the null check, so curArgs is replaced even when non-null args skip
            // the init work.
            this.curArgs = args;

            if (args == null)//第一屏的时候希望只做准确的操作 只有显示的时候才会不为空
            {
                DoInitSetter(template);
            }
        }

        /// <summary>
        /// 获取初始化影响信息
        /// </summary>
        /// <returns></returns>
        public virtual IList<AffectBase> GetInitAffectData()
        {
            IList<AffectBase> list = new List<AffectBase>();

            // A BlockId of 0 means a single parameter, for which no affect entry is produced.
            if (this.BlockId != 0)
            {
                var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(this.BlockId);
                // A nonzero ParamId targets one table column. Otherwise the property applies to
                // the whole 2D table or to the rows of any other known block type.
                if (ParamId != 0)
                {
                    list.Add(new TableParamPropertyAffect(BlockId, ParamId, this.Property));
                }
                else if (blockType != null)
                {
                    if (blockType.Value == BlockType.TwoDimen)
                    {
                        list.Add(new TablePropertyAffect(BlockId, this.Property));
                    }
                    else
                    {
                        list.Add(new TableRowPropertyAffect(BlockId, this.Property));
                    }
                }
            }
            // Empty when BlockId is 0, or when ParamId is 0 and the block type cannot be resolved.
            return list;
        }

        /// <summary>
        /// 检查如果是行参数是否变化
        /// </summary>
        public virtual void CheckArgsNeedToRetrigger(ref BaseSourceArgs args)
        {
        }

        /// <summary>
        /// 注释
        /// </summary>
        public string Comment { get; set; }


        /// <summary>
        /// actionParamBase handles the single-parameter case, actionTableRow each row's parameter,
        /// and actionDataTemplate the column definition in the table's data template. The table
        /// paths call actionTableRow without a null check, so callers with a nonzero BlockId pass
        /// one.
        /// </summary>
        protected virtual void DoCommonSetter(TemplateBase template, Action<ParamBase> actionParamBase,
            Action<ParamBase> actionDataTemplate = null, Action<ParamBase> actionTableRow = null)
        {
            //通用参数
            if (BlockId == 0)
            {
                var param = template.GetParamBase(this.ParamId);
                actionParamBase(param);
            }
            else
            {
                var bo = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(this.BlockId, template);

                // Missing block data, table or rows end the call without running any action.
                if (bo == null || bo.Table == null || bo.Table.RowParams == null)
                    return;
                //二维表格特殊处理
                if (bo.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)
                {
                    // Each table param of a 2D block is handled on its own: its rows first, then
                    // its template column.
                    foreach (var item in bo.Table2D.TableParams)
                    {
                        DoCommonSetter(item, actionTableRow);

                        // The template action runs only when the template has a parameter with
                        // this ParamId and an actionDataTemplate was given.
                        var templateParam = item.DataTemplate.GetParamList().Find(x => x.Id == this.ParamId);
                        if (templateParam != null && actionDataTemplate != null)
                        {
                            actionDataTemplate(templateParam);
                        }
                    }
                }
                else
                {
                    //全部进行操作
                    if (this.ParamId != 0)
                    {
                        // For other block types a ParamId of 0 runs nothing here, although
                        // GetInitAffectData still adds a row affect for it.
                        DoCommonSetter(bo.Table, actionTableRow);

                        var templateParam = bo.Table.DataTemplate.GetParamList().Find(x => x.Id == this.ParamId);
                        if (templateParam != null && actionDataTemplate != null)
                        {
                            actionDataTemplate(templateParam);
                        }
                    }
                }
            }
        }

        private void DoCommonSetter( TableParam bo,Action<ParamBase> actionTableRow)
        {
            foreach (var item in bo.RowParams)
            {
                // Each row is looked up by the same ParamId and the result is passed on as
                // returned.
                var param = item.GetParamByParamId(this.ParamId);
                actionTableRow(param);
            }
        }

        protected virtual void DoInitSetter(TemplateBase template)
        {
        }

        protected virtual bool GetInitConditionResult(TemplateBase template)
        {
            // Picks the link configuration whose LinkId equals this setter's LinkIndex.
            var config = Config.CommonLinkItems.Find(x => x.LinkId == this.LinkIndex);
            // Zero or one condition is wrapped into an "any" item with a single entry. With zero,
            // FirstOrDefault yields null, which the null check below skips, so the result is
            // false.
            var conLinkItem = config.GetRealConditons().Count() <=1 ?
                new ConditionLinkItem()
                {
                    ConditionType = 0,
                    MultiConditions = new List<IConditon>() { config.GetRealConditons().FirstOrDefault() }
                }
                : config.MultiConditions;
            // ConditionType 0 needs one passing condition, and any other value needs all of them
            // to pass.
            if (conLinkItem.ConditionType == 0)//满足任意
            {
                if (conLinkItem.MultiConditions.Any(con => con != null && con.CheckCondition(template)))
                {
                    return true;
                }
            }
            else//需要都满足
            {
                if (conLinkItem.MultiConditions.All(con => con.CheckCondition(template)))
                {
                    return true;
                }
            }
            return false;
        }


        public string UniqueCode()
        {
            if (this.BlockId == 0)
                return string.Format("{0}", this.ParamId);
            // BlockId 0 with ParamId 15 gives "15", while BlockId 3 with ParamId 15 gives "3_15".
            return string.Format("{0}_{1}", this.BlockId, this.ParamId);
        }

        #endregion
    }

}
