/*
 * Turns each configured CommonLinkItem into a tree of runtime links that decide from a source
 * event whether to fire, and then run their setters. The constructor turns the item's single
 * Condition or condition group into Conditons. It stamps LinkId onto every condition and setter
 * and wraps child items into Links recursively. Callers ask CanTrigger first and then ApplyLink,
 * which runs the setters in order. ApplyLink returns follow-up args that ConvetBaseSourceArgs
 * builds for the setters' parameters. NeedExecuteAtInit, GetTriggerInformation and
 * GetInitAffectInformation query the same conditions and setters with null args or as trigger and
 * affect data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using CommonBase.CommonLinkServer.BaseImplement;
using CommonBase.LinkBase;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data.BusinessData;

namespace CommonBase.CommonLinkServer
{
    public class CommonLinkBase : ILink
    {
        public int LinkId
        {
            get;
            set;
        }
        public ConditionLinkItem Conditons { get; set; }

        public IList<ISetter> Setters { get; set; }
        public IList<CommonLinkBase> Links { get; set; }
        /// <summary>
        /// Returns one code per condition, in condition order; a missing or empty condition group
        /// gives an empty list rather than null.
        /// </summary>
        public ICollection<string> UniqueCode()
        {
            var list = new List<string>();
            if (Conditons == null || Conditons.MultiConditions == null || Conditons.MultiConditions.Any() == false)
            {
                return list;
            }
            foreach (var cond in Conditons.MultiConditions)
            {
                list.Add(cond.UniqueCode());
            }
            return list;
        }
        public CommonLinkBase(CommonLinkItem item)
        {
            // A null item returns at once and leaves Conditons, Setters and Links unset.
            if (item == null)
            {
                return;
            }
            // A single Condition takes precedence and is wrapped in a new group with ConditionType
            // 0; otherwise the item's own group object is used as is.
            Conditons = item.Condition != null ?
                new ConditionLinkItem() { MultiConditions = new List<IConditon> { item.Condition }, ConditionType = 0 } :
                item.MultiConditions;
            Setters = item.MultiSetters;
            this.LinkId = item.LinkId;
            // LinkIndex lets conditions and setters find their link again. These are the same
            // objects held in the configuration, so building links again stamps them again.
            this.Conditons.MultiConditions.ToList().ForEach(con => con.LinkIndex = LinkId);
            // Setters also receive the source item as LinkItem, which AffectParamSetterImpl reads
            // to find its compare condition.
            this.Setters.ToList().ForEach(set => { set.LinkIndex = LinkId; set.LinkItem = item; });
            if (Links == null)
            {
                Links = new List<CommonLinkBase>();
            }
            // Child items become child links recursively, so a nested item tree yields a matching
            // CommonLinkBase tree.
            item.MultiLinkItems.ToList().ForEach(lnk => Links.Add(new CommonLinkBase(lnk)));
        }

        public virtual bool CanTrigger(TemplateBase template, BaseSourceArgs args)
        {
            try
            {
                // First stage: at least one condition must accept the args through
                // TriggerCondition, so an empty group never triggers. Each condition must be a
                // BaseConditionImplement, or the cast throws and the catch returns false.
                if (Conditons.MultiConditions.Any(x => ((BaseConditionImplement)x).TriggerCondition(args)) == false)
                {
                    return false;
                }
                // ConditionType 1 requires every condition's CheckCondition to pass; any other
                // value needs only one passing condition.
                if (Conditons.ConditionType == 1)
                {
                    foreach (var con in Conditons.MultiConditions)
                    {
                        if (con.CheckCondition(template, args) == false)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return Conditons.MultiConditions.ToList().Where(con => con.CheckCondition(template, args)).Any();
            }
            catch (Exception ee)
            {
                // Any exception is logged with the link id and treated as not triggered.
                Logger.Error("CanTrigger error:link:" + LinkId + ",error info:" + ee.Message + ee.InnerException);
                return false;
            }
        }

        public virtual IList<BaseSourceArgs> ApplyLink(TemplateBase template, BaseSourceArgs args)
        {
            var allaffect = new List<BaseSourceArgs>();
            try
            {
                // Setters run in list order on one shared args variable. CheckArgsNeedToRetrigger
                // may replace args by ref, and later setters and ConvetBaseSourceArgs then see the
                // replacement.
                this.Setters.ToList().ForEach(setter=>{
                    setter.ApplySetter(template, args);
                    setter.CheckArgsNeedToRetrigger(ref args);
                    var bsa = ConvetBaseSourceArgs(args, template, setter);
                    setter.GetInitAffectData();
                    if (bsa != null)
                    {
                        allaffect.Add(bsa);
                    }
                });
            }
            catch (Exception ee)
            {
                Logger.Error("ApplyLink error:link:" + LinkId + ",error info:" + ee.Message + ee.InnerException);
                // A failure in any setter drops the follow-up args gathered so far and returns an
                // empty list, while setters already applied keep their effects.
                return new List<BaseSourceArgs>();
            }
            return allaffect;
        }

        public virtual bool NeedExecuteAtInit(TemplateBase template)
        {
            // Runs CanTrigger with null args, so a link executes at start-up only if some
            // condition's TriggerCondition accepts null.
            return this.CanTrigger(template, null);
        }

        public virtual TriggerInformation GetTriggerInformation()
        {
            var infos = new TriggerInformation();
            // Concatenates the trigger data of all conditions in order, regardless of
            // ConditionType.
            this.Conditons.MultiConditions.ToList().ForEach(con =>
                {
                    infos.Triggers.AddRange(con.GetTriggerData());
                }
            );
            return infos;
        }

        public virtual AffectInformation GetInitAffectInformation()
        {
            var infos = new AffectInformation();
            // Collects init affect data from every setter, in setter order.
            foreach (var setter in this.Setters.ToList())
            {
                infos.Affects.AddRange(setter.GetInitAffectData());
            }
            return infos;
        }

        /// <summary>
        /// Builds follow-up args from the setter's ParamId. ValueChanged uses the parameter's
        /// current value, and RowValueChanged uses that parameter in the current row. Null args and
        /// every other source give null, so nothing is re-triggered.
        /// </summary>
        private BaseSourceArgs ConvetBaseSourceArgs(BaseSourceArgs args, TemplateBase template, ISetter setter)
        {
            BaseSourceArgs bsa = null;
            if (args == null)
            {
                return bsa;
            }
            int paramId = setter.ParamId;
            args.GetBlockId();
            switch (args.Source)
            {
                case UpdateSource.ValueChanged:
                    ParamBase pb = template.GetParamBase(paramId);
                    if (pb != null)
                    {
                        string changedValue = pb.Value;
                        bsa = new ValueChangedArgs(pb, changedValue);
                    }
                    break;
                case UpdateSource.RowValueChanged:
                    if (args is RowValueChangedArgs)
                    {
                        // This case needs args of type RowValueChangedArgs. The new args keep the
                        // same row but point at the setter's ParamId, with that parameter's value
                        // read from the row.
                        RowItemParam rip = (args as RowValueChangedArgs).CurrentRow;
                        ParamBase pbase = rip.GetParamByParamId(paramId);
                        if (pbase != null)
                        {
                            string changedValue = pbase.Value;
                            bsa = new RowValueChangedArgs(rip, paramId, changedValue, null);
                        }
                    }
                    break;
                case UpdateSource.QueryTableData:
                    break;

                case UpdateSource.AddRow:
                    break;

                case UpdateSource.DeleteRow:
                    break;

                case UpdateSource.BatchDeleteRow:
                    break;

                default:
                    break;
            }

            return bsa;
        }
    }
}
