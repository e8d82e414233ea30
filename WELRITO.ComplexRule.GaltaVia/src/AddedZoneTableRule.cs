/*
 * Renames and renumbers a table just added to the zone table, for S35 custom model numbers and
 * only when the current 2D table has BlockID 7. The zone type value "0" or "1" chooses the
 * localized Digital or Analog label. The rule then refreshes the add/delete state of the zone
 * pages and copies each visible page's zone type into the table of block data 619. On S35U1B7
 * models it also decides whether another page may be added. It returns null if any guard fails;
 * otherwise it returns the passive parameters unchanged.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class AddedZoneTableRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20139;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.B3;
        }

        /// <summary>
        /// Static, so every instance of the rule shares this one lock, and the zone edits below run
        /// one at a time across instances.
        /// </summary>
        private static object objlock = new object();

        /// <summary>
        /// The result comes from side effects: the added table, its 2D table and the block 619
        /// table are changed in place.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            if (!(args is AddTableArgs baseArgs))
            {
                return null;
            }

            if (!ModelNumberHelper.IsS35CustomMN(template.ModelNumber))
            {
                return null;
            }            

            if (baseArgs.CurrentTable2dParam.BlockID != 7)
            {
                return null;
            }

            // Tables carrying this tag are left exactly as they are.
            if (baseArgs.AddTable.Tag?.ToString() == "isBackgroundAdded")
            {
                return null;
            }

            lock (AddedZoneTableRule.objlock)
            {
                var tableParam = baseArgs.AddTable;
                tableParam.IsAllowEdit = false;
                var table2dParam = baseArgs.CurrentTable2dParam;
                var zoneTypeParam = tableParam.AttachedData.First(x => x.Id == 6908);
                var zoneIndexParam = tableParam.AttachedData.First(x => x.Id == 6906);

                var zoneTableParams = S35Helper.GetZoneTypeTableParams(table2dParam, zoneTypeParam.Value);
              
                var maxzonecount = S35Helper.GetMNWorkModeMaxZoneCount(template.ModelNumber);

                var bandwidthname = zoneTypeParam.Value == "0" ? DotNet.Language.LanguagePackage.FindKey("Digital") : DotNet.Language.LanguagePackage.FindKey("Analog");
                // The number comes from the count of same-type tables. If two are found, the index
                // becomes "Z2" and the name below contains "2-" followed by the bandwidth text.
                zoneIndexParam.Value = $"Z{zoneTableParams.Count}";

                // For zh-CN the zone word and the number are joined directly; every other language
                // puts a space between them.
                var blank = DotNet.Language.LanguagePackage.CurrentLanguageType == "zh-CN" ? "" : " " ;
                tableParam.Name = $"{DotNet.Language.LanguagePackage.FindKey("Zone")}{blank}{zoneTableParams.Count}-{bandwidthname}";

                S35Helper.RefreshZoneCanAddOrDeleteStatus(table2dParam, template.ModelNumber, zoneTypeParam.Value);

                var sourcedataparam = BlockDataFactory.Instance.FindBlockData(619, template, false);
                var sourceTable2dParam = sourcedataparam.Table2D;

                var newrow = table2dParam.TableParams.Where(x => x.Visiable).ToList();

                var sourceZoneIndexParam = initiativeParamBases.FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

                // Pairs tables by position. Source tables beyond the number of visible zone pages
                // keep their 1191 value.
                for (int i = 0; i < sourceTable2dParam.TableParams.Count; i++)
                {
                    if (i < newrow.Count)
                    {
                        var param1 = sourceTable2dParam.TableParams[i].AttachedData.First(x => x.Id == 1191);
                        var param = newrow[i].AttachedData.First(x => x.Id == 6908);
                        param1.Value = param.Value;
                    }
                }

                if (ModelNumberHelper.IsS35U1B7(template.ModelNumber))
                {
                    // Re-queried after the refresh call rather than reusing the earlier list. With
                    // source value "1" a page may be added only while no table of this type
                    // exists. With "0" this holds while fewer than three exist, so at a count of 3
                    // CanAddPage becomes false. Any other value leaves CanAddPage untouched.
                    var zoneTableParams1 = S35Helper.GetZoneTypeTableParams(table2dParam, zoneTypeParam.Value);
                    if (sourceZoneIndexParam.Value== "1")
                    {
                        table2dParam.CanAddPage = zoneTableParams1.Count >= 1 ? false : true;
                    }
                    else if (sourceZoneIndexParam.Value == "0")
                    {
                        table2dParam.CanAddPage = zoneTableParams1.Count >= 3 ? false : true;
                    }
                }                
            }

            return passivityParamBases;
        }
    }
}
