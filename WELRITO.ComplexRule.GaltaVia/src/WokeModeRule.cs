/*
 * A link rule (type 20137, project product) that runs when the work mode (parameter 6841) changes
 * on templates passing IsS35. It refreshes whether zone pages can be added or deleted and writes
 * the mode into the zone-type fields of the zone table from block 7. By model variant, it then
 * sets parameters 1741 and 1742 of block 606. For IsS35U1B7 it also caps the number of zone pages
 * of the selected type. The block path does nothing beyond returning an empty list when args is
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class WokeModeRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20137;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Project;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            if (!(args is ValueChangedArgs))
            {
                return null;
            }
            if (!template.ModelNumber.IsS35())
            {
                return null;
            }

            ParamBase workMode = initiativeParamBases.First(x => x.Id == 6841);
            // tempP is the initiative parameter whose id equals the ParamId of the relation's
            // initiative entry with Index 1.
            ParamBase tempP = initiativeParamBases.FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            Table2dParam boxZoneTable = BlockDataFactory.Instance.FindBlockData(7, template).Table2D;

            //刷新区域符的增删
            S35Helper.RefreshZoneCanAddOrDeleteStatus(boxZoneTable, template.ModelNumber, workMode.Value);


            // The work mode is written to both the attached-data template (6908) and the row data
            // template (136), so both carry the same zone type.
            var zoneTypeParam = boxZoneTable.AttachDataTemplate.First(x => x.Id == 6908);
            var zoneTypeParam2 = boxZoneTable.DataTemplate.GetParamByParamId(136);
            zoneTypeParam.Value = workMode.Value;
            zoneTypeParam2.Value = workMode.Value;

            var blockData = BlockDataFactory.Instance.FindBlockData(606, template);

            ParamBase param = blockData.Params.First(x => x.Id == 1741);
            ParamBase scrambleParam = blockData.Params.First(x => x.Id == 1742);
            if (template.ModelNumber.IsS35B3())
            {
                // For B3 models, mode "0" maps to "3" and any other mode maps to "0".
                param.Value = workMode.Value == "0" ? "3" : "0";
                scrambleParam.Value = "0";
            }
            else if (template.ModelNumber.IsS35CustomMN())
            {
                // Parameter 1741 receives the index, among all zone pages including hidden ones,
                // of the first visible page whose type 6908 equals the work mode. For example, if
                // that page is the eighth one, the value is "7". If no page matches, the value is
                // left unchanged.
                var selected2tableParam = boxZoneTable.TableParams.Where(x => x.Visiable).ToList().FirstOrDefault(x => x.AttachedData.First(m => m.Id == 6908).Value == workMode.Value);
                if (selected2tableParam != null)
                {
                    param.Value = boxZoneTable.TableParams.IndexOf(selected2tableParam).ToString();
                }
                scrambleParam.Value = "0";


                if (template.ModelNumber.IsS35U1B7())
                {
                    //最多允许设置条数
                    IList<TableParam> repeaterTypeTableParams = S35Helper.GetZoneTypeTableParams(boxZoneTable, workMode.Value);
                    // With tempP "1", only one page of this type is kept: adding is allowed only
                    // when none exist, and every page after the first is removed. For example,
                    // with 3 such pages, those at positions 1 and 2 are removed and CanAddPage is
                    // false.
                    if (tempP.Value == "1")
                    {
                        boxZoneTable.CanAddPage = repeaterTypeTableParams.Count < 1 ? true : false;
                        if (repeaterTypeTableParams.Count > 1)
                        {
                            for (int i = 1; i < repeaterTypeTableParams.Count; i++)
                                boxZoneTable.TableParams.Remove(repeaterTypeTableParams[i]);
                        }
                    }
                    else if (tempP.Value == "0")
                    {
                        // With tempP "0", pages can be added until three of this type exist.
                        boxZoneTable.CanAddPage = repeaterTypeTableParams.Count < 3 ? true : false;
                    }
                }
            }
            // The passive parameters are returned as they were, and the rule's effect lies in the
            // writes above.
            return passivityParamBases;
        }

        protected override ICollection<WELRITO.Data.BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // As in the other rules of this kind, the block path continues only when args is null.
            if (args != null)
            {
                return null;
            }
            if (!template.ModelNumber.IsS35())
            {
                return null;
            }
            return new List<WELRITO.Data.BlockData>();
        }
    }
}
