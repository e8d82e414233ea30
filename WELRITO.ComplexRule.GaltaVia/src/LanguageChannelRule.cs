/*
 * Applies a contact-table rule when a value changes on S35 templates. It acts only when every
 * input is present and non-empty, args is a ValueChangedArgs, and the model is S35; in any other
 * case it returns null. Each contact with call type "1" is locked, hidden and renamed to a
 * numbered group name. Every rename is pushed through ComplexLinkService, and the affected block
 * data is collected and returned. The call type is disabled on the table template and on every
 * row, so it cannot be edited.
 */
namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.ProductDataService;
    using WELRITO.DataManager;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class LanguageChannelRule : ComlpexRuleBase
    {
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (((initiativeParamBases != null) && (passivityBlockDatas != null)) && ((relation != null) && initiativeParamBases.Any<ParamBase>()) && passivityBlockDatas.Any<BlockData>())
            {
                if (!(args is ValueChangedArgs))
                {
                    return null;
                }
                if (!ModelNumberHelper.IsS35(template.ModelNumber))
                {
                    return null;
                }
                List<BlockData> paraBases = new List<BlockData>();
                _ = relation.InitiativeParamCollection.FirstOrDefault<InitiativeParam>(x => x.Index == 1).ParamId;
                // The passivity entries are matched by Index. Index 1 gives the alias param and
                // the table's block id, and Index 3 gives the call-type param.
                int aliasId = relation.PassivityBlockCollection.FirstOrDefault<PassivityBlock>(x => x.Index == 1).ParamId;
                _ = relation.PassivityBlockCollection.FirstOrDefault<PassivityBlock>(x => x.Index == 2).ParamId;
                int callTypeId = relation.PassivityBlockCollection.FirstOrDefault<PassivityBlock>(x => x.Index == 3).ParamId;
                int blockId = relation.PassivityBlockCollection.FirstOrDefault<PassivityBlock>(x => x.Index == 1).BlockId;
                TableParam table = BlockDataFactory.Instance.FindBlockData(blockId, template, false).Table;
                table.DataTemplate.GetParamByParamId(callTypeId).Enable = false;
                // Only rows whose call type is exactly "1" are changed. Their numbering follows
                // their order in the table, starting at 1.
                List<RowItemParam> list = table.RowParams.Where<RowItemParam>(x => x.GetParamByParamId(callTypeId).Value == "1").ToList<RowItemParam>();
                // 0x492 is 1170, the same product-file param in store "18" that InitBase.InitData
                // compares with "2052".
                ParamBase languageParam = template.ParamStores.FirstOrDefault<ParamStore>(x => x.Key == "18").ProductFiles.FirstOrDefault<ProductFile>().FindParamById(0x492);
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i].CanRemove = false;
                        list[i].CanEdit = false;
                        list[i].IsHidden = true;
                        ParamBase aliasParam = list[i].GetParamByParamId(aliasId);
                        // The old alias is kept so the link below receives the value it replaced.
                        string defaultValue = aliasParam.Value;
                        if (languageParam.Value == "2052")
                        {
                            aliasParam.Value = "组" + (i + 1).ToString();
                        }
                        else
                        {
                            aliasParam.Value = "Group" + (i + 1).ToString();
                        }
                        // Each rename runs the row-value-changed links at once, so later renames
                        // see earlier results. All affected block data is collected into the
                        // returned list.
                        ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(list[i], aliasParam.Id, defaultValue, table, false, RowValueChangedOperate.Add)).ForEach(delegate (LinkAffectedCollection x) {
                            paraBases.AddRange(x.AffectedBlockDatas);
                        });
                    }
                    foreach (RowItemParam param4 in table.RowParams)
                    {
                        param4.GetParamByParamId(callTypeId).Enable = false;
                    }
                }
                return paraBases;
            }
            return null;
        }

        public override int GetLinkType()
        {
            return 0x4eaf;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.C7000;
        }
    }
}
