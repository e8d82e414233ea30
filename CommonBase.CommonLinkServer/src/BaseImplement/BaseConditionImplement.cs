/*
 * Holds the shared state and default behaviour of a link condition: the parameter, block, property
 * and value it refers to, plus the trigger kind it answers to. TriggerCondition filters incoming
 * edit arguments before CheckCondition is asked, and the base CheckCondition accepts everything,
 * so subclasses supply the real test. GetTriggerData turns the block's layout into the set of
 * triggers the condition listens for. UniqueCode gives a key for spotting duplicate conditions,
 * and GetParamIDFromInputValue strips the "@" that marks a value as a reference to another
 * parameter.
 */
using System;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using System.ComponentModel;
using CommonBase.CommonLinkServer.Conditions;
using CommonBase.BaseDefine;
using CommonBase.LinkBase;
using CommonBase.CommonLib;

namespace CommonBase.CommonLinkServer.BaseImplement
{
    /// <summary>
    /// 联动条件继承的基类
    /// </summary>
    public class BaseConditionImplement : IConditon
    {
        public TriggerType triggerType
        {
            get;
            protected set;
        }

        /// <summary>
        /// The default trigger kind is a plain parameter property change; TriggerCondition compares
        /// table-operation triggers against whatever kind is stored here.
        /// </summary>
        public BaseConditionImplement()
        {
            this.triggerType = TriggerType.CommonParamPropertyChange;
        }

        public BaseConditionImplement(TriggerType type)
        {
            this.triggerType = type;
        }

        /// <summary>
        /// Accepts every template and argument; subclasses override it with their own comparison.
        /// </summary>
        public virtual bool CheckCondition(TemplateBase template,BaseSourceArgs args = null)
        {
            return true;
        }

        /// <summary>
        /// Whether the edit in args is one this condition reacts to. The init pass (null args) and a
        /// changed parameter always are, and CheckCondition then looks at the parameter; a table
        /// operation is when its trigger kind is this condition's triggerType.
        /// </summary>
        public virtual bool TriggerCondition(BaseSourceArgs args)
        {
            if (args == null || args is IAffectedParamBase)
            {
                return true;
            }
            TriggerBase trigger = CommonLinkHelper.Instance.GetTrigger(args);
            return trigger != null && trigger.TriggerType == this.triggerType;
        }

        public virtual IList<TriggerBase> GetTriggerData()
        {
            TriggerInformation temp = new TriggerInformation();
            var blockType = TemplateHelper.Instance.GetBlockType(this.BlockId);
            // GetBlockType returns a nullable block type, so an unknown block yields an empty
            // trigger list and the condition listens to nothing.
            if(blockType != null)
            {
                switch(blockType)
                {
                    // A two-dimensional block reacts to table-wide property changes, to the
                    // Property on the block, and to changes in the number of tables; ParamId plays
                    // no part in these triggers.
                    case BlockType.TwoDimen:
                        temp.Triggers.Add(new TableTrigger(TriggerType.TablePropertyChange, this.BlockId));
                        temp.Triggers.Add(new TablePropertyTrigger(this.BlockId, this.Property));
                        temp.Triggers.Add(new TableTrigger(TriggerType.TableNumberChange, this.BlockId));
                        break;
                    // A one-dimensional block reacts to the Property on the parameter inside the
                    // table, on any row, and on the block.
                    case BlockType.OneDimen:
                        temp.Triggers.Add(new TableParamPropertyTrigger(this.BlockId,this.ParamId,this.Property));
                        temp.Triggers.Add(new TableRowPropertyTrigger(this.BlockId,this.Property));
                        temp.Triggers.Add(new TablePropertyTrigger(this.BlockId, this.Property));
                        break;
                    // Any other block type, including ordinary parameters, uses a single trigger
                    // keyed by ParamId and Property.
                    default:
                        temp.Triggers.Add(new CommonParamPropertyTrigger(this.ParamId,this.Property));
                        break;
                }

            }
            return temp.Triggers;
        }

        /// <summary>
        /// 参数Id
        /// </summary>
        public int ParamId
        {
            get;
            set;
        }

        /// <summary>
        /// 块ID
        /// </summary>
        public int BlockId
        {
            get;
            set;
        }

        /// <summary>
        /// 联动的顺序
        /// </summary>
        public int? LinkIndex { get; set; }

        /// <summary>
        /// 设定的值
        /// </summary>
        [DefaultValue("")]
        public string Value
        {
            get;
            set;
        }

        /// <summary>
        /// 属性值
        /// </summary>
        [DefaultValue("")]
        public string Property
        {
            get;
            set;
        }

        public string Comment { get; set; }

        /// <summary>
        /// Forwards to GetXmlTypeName, which by default yields the runtime class name, so each
        /// subclass reports its own name unless it overrides that method.
        /// </summary>
        public string TagName
        {
            get
            {
                return GetXmlTypeName();
            }
        }

        /// <summary>
        /// 返回值类型的名称
        /// </summary>
        public virtual string GetXmlTypeName()
        {
            return this.GetType().Name;
        }

        /// <summary>
        /// 从参数设置的值中获取参数Id
        /// </summary>
        protected string GetParamIDFromInputValue(string value)
        {
            // Removes one leading "@": "@12" becomes "12". Null, empty or unmarked text comes back
            // unchanged.
            if (!string.IsNullOrEmpty(value) && value.StartsWith("@"))
            {
                return value.Remove(0, 1);
            }

            return value;
        }

        /// <summary>
        /// 获取该条件的唯一字符串，主要用于判断重复
        /// </summary>
        public string UniqueCode()
        {
            // With BlockId 0 the key is just the parameter id, for example "7". With BlockId 3,
            // ParamId 7 and Value "@12" it is "3_7,3_12", so the referenced parameter is part of
            // the key; with any other Value it is "3_7".
            if (this.BlockId == 0)
            {
                return string.Format("{0}", ParamId);
            }
            else
            {
                if (!string.IsNullOrEmpty(Value) && Value.StartsWith("@"))
                {
                    return string.Format("{0}_{1},{0}_{2}", this.BlockId, this.ParamId, this.Value.Remove(0, 1));
                }

                return string.Format("{0}_{1}", this.BlockId, this.ParamId);
            }
        }
    }
}
