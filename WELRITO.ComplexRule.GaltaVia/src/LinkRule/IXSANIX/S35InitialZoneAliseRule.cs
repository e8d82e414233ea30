/*
 * For S35 custom model numbers, when called without source args and not while the template is
 * being created, this rule renames the zone tables of the source block. Zones of type "0" and "1",
 * as chosen by S35Helper, each get a normalized alias (attached parameter 6906) and a display name
 * built from the alias number and a translated Digital or Analog label. It then copies the 6908
 * value of each visible zone table into the 1191 value of the table at the same position in block
 * 619. The passive blocks are returned as received; all edits are made on the source block and
 * block 619.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Config;
using WELRITO.ComplexRule;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 网络盒：初始化数字信道和模拟信道的区域别名
    /// </summary>
    public class S35InitialZoneAliseRule: ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20153;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIXSeries;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //判断参数是否为空，无需进行限制处理
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any() || args != null)
                return null;

            // Templates flagged IsCreate are skipped, and so are model numbers that are not S35
            // custom.
            if (!ModelNumberHelper.IsS35CustomMN(template.ModelNumber) || template.IsCreate)
                return null;//通过模板创建时不处理

            // The source block is the one named by the first initiative entry of the relation.
            int sourceBlockId = relation.InitiativeParamCollection.FirstOrDefault().BlockId;
            BlockData sourceBlockData = BlockDataFactory.Instance.FindBlockData(sourceBlockId, template);
            if (sourceBlockData == null || sourceBlockData.Table2D == null || sourceBlockData.Table2D.TableParams == null)
            {
                return null;
            }

            // These strings are the zone-type selectors passed to S35Helper; the language keys
            // below give the matching name suffixes.
            string digitalType = "0";
            string anologType = "1"; 

            List<TableParam> allDigitalParamTable = S35Helper.GetZoneTypeTableParams(sourceBlockData.Table2D, digitalType);
            List<TableParam> allAnologParamTable = S35Helper.GetZoneTypeTableParams(sourceBlockData.Table2D, anologType);

            List<TableParam> tableParamList = new List<TableParam >( sourceBlockData.Table2D.TableParams);

            string digitalAlias= LanguagePackage.FindKey("Digital"); //数字通道 
            string anologAlias = LanguagePackage.FindKey("Analog");  //模拟通道
            
            InitialZoneAlies(allDigitalParamTable, tableParamList, digitalAlias);
            InitialZoneAlies(allAnologParamTable, tableParamList, anologAlias);

            // Block 619 is the target whose table aliases are synchronized below.
            BlockData sourceVideoOutput = BlockDataFactory.Instance.FindBlockData(619, template);

            Table2dParam vidoutTable = sourceVideoOutput.Table2D;
            // Only visible zone tables are used, so table i of block 619 pairs with the i-th
            // visible zone, not the i-th zone overall.
            List<TableParam> curTabParams1 = sourceBlockData.Table2D.TableParams.Where(x => x.Visiable).ToList();//获取的是可见的参数

            for (int i = 0; i < vidoutTable.TableParams.Count; i++)
            {//同步信道和区域名称
                // Tables in block 619 beyond the number of visible zones keep their 1191 value.
                if (i < curTabParams1.Count)
                {
                    // First throws if a table lacks attached parameter 1191, or 6908 on the zone
                    // side.
                    ParamBase zoneAlias = vidoutTable.TableParams[i].AttachedData.First(x => x.Id == 1191);
                    ParamBase zoneAliasSelect = curTabParams1[i].AttachedData.First(x => x.Id == 6908);
                    zoneAlias.Value = zoneAliasSelect.Value; ;
                }

            }
            return passivityBlockDatas;
        }

        // 赋值别名
        private void InitialZoneAlies(List<TableParam> tabParams, List<TableParam> zoneTablesAll, string zoneAliasSuffix)
        {
            for (int i = 0; i < tabParams.Count; i++)
            {
                int tabidx = zoneTablesAll.IndexOf(tabParams[i]);//找到所有区域 序号
                ParamBase zoneAlias = tabParams[i].AttachedData.First(x => x.Id == 6906);//别名
                string defaultAlias = Convert.ToInt32(zoneAlias.Value.Substring(1)).ToString();

                zoneAlias.Value = zoneAlias.Value.Substring(0, 1) + defaultAlias;

                string name = tabParams[i].Name;
                var prefix = LanguagePackage.CurrentLanguageType == "zh-CN" ? "" : " ";
                tabParams[i].Name = LanguagePackage.FindKey("Zone") + prefix + defaultAlias + "-" + zoneAliasSuffix;                
            }            
        }
    }
}
