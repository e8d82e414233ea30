/*
 * Flags a table row whose three key columns all hold the same values as another row's. It only
 * runs on a row-value change. It finds the table from the relation's first initiative entry and
 * reads the initiative parameters mapped to indexes 0, 1 and 2. It then compares their values with
 * the matching cells of every other row. On the first match it writes the event's changed value to
 * whichever key parameter the event names and raises a Fail message with that column's alias.
 */
namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataManager;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class DMOGroupListUniqueRule : ComlpexRuleBase
    {
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Only RowValueChangedArgs are handled; null or empty collections, a null relation or
            // any other kind of args yield null rather than the passive collection.
            if ((((initiativeParamBases == null) || (passivityParamBases == null)) || (((relation == null) || !initiativeParamBases.Any<ParamBase>()) || !passivityParamBases.Any<ParamBase>())) || !(args is RowValueChangedArgs))
            {
                return null;
            }
            // All three key columns are looked up in the table of the block named by the first
            // initiative entry.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template, false);
            if ((blockData == null) || (blockData.Table == null))
            {
                return null;
            }
            TableParam table = blockData.Table;
            if ((table.RowParams == null) || !table.RowParams.Any<RowItemParam>())
            {
                return null;
            }
            // Each key is picked by the ParamId that the relation assigns to Index 0, 1 or 2, so
            // the entries' order in InitiativeParamCollection does not matter.
            ParamBase paramBase0 = (from u in initiativeParamBases
                                    where u.Id == relation.InitiativeParamCollection.FirstOrDefault<InitiativeParam>(x => 0 == x.Index).ParamId
                                    select u).FirstOrDefault<ParamBase>();
            ParamBase paramBase1 = (from u in initiativeParamBases
                                    where u.Id == relation.InitiativeParamCollection.FirstOrDefault<InitiativeParam>(x => 1 == x.Index).ParamId
                                    select u).FirstOrDefault<ParamBase>();
            ParamBase paramBase2 = (from u in initiativeParamBases
                                    where u.Id == relation.InitiativeParamCollection.FirstOrDefault<InitiativeParam>(x => 2 == x.Index).ParamId
                                    select u).FirstOrDefault<ParamBase>();
            RowItemParam currentRow = (args as RowValueChangedArgs).CurrentRow;
            bool isDuplicate = false;
            foreach (RowItemParam row in table.RowParams)
            {
                // The edited row is skipped by reference, so it is never counted as its own
                // duplicate.
                if (currentRow == row)
                {
                    continue;
                }
                ParamBase rowParam0 = row.GetParamByParamId(paramBase0.Id);
                ParamBase rowParam1 = row.GetParamByParamId(paramBase1.Id);
                ParamBase rowParam2 = row.GetParamByParamId(paramBase2.Id);
                // All three values must be equal; for example, rows (A,1,X) and (A,1,Y) do not
                // match.
                if (((rowParam0.Value == paramBase0.Value) && (paramBase1.Value == rowParam1.Value)) && (rowParam2.Value == paramBase2.Value))
                {
                    isDuplicate = true;
                    break;
                }
            }
            if (isDuplicate)
            {
                RowValueChangedArgs rowArgs = args as RowValueChangedArgs;
                ParamBase changedParam = null;
                // Only the key whose Id equals the event's ParamId receives the value and names
                // the message; if the changed column is none of the three keys, null is returned
                // and no message is raised.
                if (rowArgs.ParamId == paramBase0.Id)
                {
                    changedParam = paramBase0;
                }
                else if (rowArgs.ParamId == paramBase1.Id)
                {
                    changedParam = paramBase1;
                }
                else if (rowArgs.ParamId == paramBase2.Id)
                {
                    changedParam = paramBase2;
                }
                if (changedParam == null)
                {
                    return null;
                }
                changedParam.SetRamValue(rowArgs.ChangedValue, false);
                // AliasCn is used when the current language is zh-CN and AliasEn otherwise; the
                // alias fills the placeholder of the GSSIExist text.
                string arg = (LanguagePackage.CurrentLanguageType == "zh-CN") ? changedParam.AliasCn : changedParam.AliasEn;
                string message = string.Format(LanguagePackage.FindKey("GSSIExist"), arg);
                base.OnMessageHandler(new MessageEventArgs(message, MessageTypeEnum.Fail));
            }
            // The passive parameters come back unchanged whether or not a duplicate was found.
            return passivityParamBases;
        }

        public override int GetLinkType()
        {
            return 0xfc2;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DMO;
        }
    }
}
