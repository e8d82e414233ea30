/*
 * Handles removal of a zone table from the block 7 2D table on S35 custom models by bringing
 * related data in line with the smaller zone list. It adjusts params 1741 and 1742 of block 606
 * and renumbers and renames later zones of the same type as the removed one. It copies each
 * visible zone's type into the tables of block 619 and refreshes the add and delete state through
 * S35Helper. On S35U1B7 models it also limits page adding according to an initiative param.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class DeletedZoneTableRule : ComlpexRuleBase
    {
       
        public override int GetLinkType()
        {
            return 20138;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.S35;
        }

        /// <summary>
        /// Returns the passive blocks unchanged after the updates, or null when inputs are missing,
        /// args are not DeleteTableArgs, or the model and block checks fail.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
                                                                             ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any())
            {
                return null;
            }

            DeleteTableArgs deleteTableArgs = args as DeleteTableArgs;
            if (deleteTableArgs == null)
            {
                return null;
            }

            #region S35b3/b7
            if (!ModelNumberHelper.IsS35CustomMN(template.ModelNumber) ||
                deleteTableArgs.CurrentTable2dParam.BlockID != 7)
            {
                return null;
            }
            #region 获取条件
            
            // The removed table's type ("0" or another value) picks the digital or analog label
            // and the channel table, and limits renumbering to zones of that type.
            ParamBase zoneTypeParam = deleteTableArgs.DeletedTable.AttachedData.First(x => x.Id == 6908);                       
            List<TableParam> filteredTableParams = S35Helper.GetZoneTypeTableParams(deleteTableArgs.CurrentTable2dParam, zoneTypeParam.Value);
            #endregion

            BlockData table1BlockData = BlockDataFactory.Instance.FindBlockData(606, template, false);
            Table2dParam table2D = BlockDataFactory.Instance.FindBlockData(619, template, false).Table2D;
            TableParam channelTable = BlockDataFactory.Instance.FindBlockData(zoneTypeParam.Value == "0" ? (int)BlockIDType.errLogCfg : (int)BlockIDType.errLogCfg_Digital, template, false).Table;
            string digitalZoneTypeMsg = zoneTypeParam.Value == "0" ? LanguagePackage.FindKey("Digital") : LanguagePackage.FindKey("Analog");
            ParamBase maxZoneNumberParam = table1BlockData.Params.First(x => x.Id == 1741);
            ParamBase deleteZoneNumberParam = table1BlockData.Params.First(x => x.Id == 1742);
            int cachedMaxZoneNumber = System.Convert.ToInt32(maxZoneNumberParam.Value);

            // This finds the initiative param whose id matches the relation's initiative entry
            // with Index 1. Its value is read only in the S35U1B7 branch.
            var paramBase = initiativeParamBases.FirstOrDefault(pb => relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId == pb.Id);
            

            // For example, a stored 5 with deleted index 2 becomes 4. When the two are equal, the
            // value becomes the list position of the first remaining table of this type, and 1742
            // is reset to "0". A smaller stored value is left as is.
            if (cachedMaxZoneNumber > deleteTableArgs.DeletedIndex)
            {
                maxZoneNumberParam.Value = (cachedMaxZoneNumber - 1).ToString();
            }
            else if (cachedMaxZoneNumber == deleteTableArgs.DeletedIndex)
            {
                //告警区域总数
                maxZoneNumberParam.Value = (deleteTableArgs.CurrentTable2dParam.TableParams.IndexOf(filteredTableParams.First(x => x.AttachedData.First(m => m.Id == 6908).Value == zoneTypeParam.Value))).ToString();
                deleteZoneNumberParam.Value = "0";
            }

            // The removed table is put back at its old index in a copy, so positions are compared
            // in the order before removal. The live list is not changed.
            var newZoneTableList = new List<TableParam>(deleteTableArgs.CurrentTable2dParam.TableParams);
            newZoneTableList.Insert(deleteTableArgs.DeletedIndex, deleteTableArgs.DeletedTable);

            for (int i = 0; i < filteredTableParams.Count; i++)
            {
                int indexCache = newZoneTableList.IndexOf(filteredTableParams[i]);
                ParamBase zoneNumberParam = filteredTableParams[i].AttachedData.First(x => x.Id == 6906);

              
                // Only tables that came after the removed one move down by one number.
                if (indexCache > deleteTableArgs.DeletedIndex)
                {

                    // The first character is kept as a prefix and the rest is read as a number and
                    // decremented, so "X4" becomes "X3". A tail that is not a number makes
                    // Convert.ToInt32 throw.
                    string idString = zoneNumberParam.Value.Substring(1);
                    string newId = (System.Convert.ToInt32(idString) - 1).ToString();
                    
                    zoneNumberParam.Value = zoneNumberParam.Value.Substring(0, 1) + newId;

                    // The name is the localized Zone text, a space except under zh-CN, the new
                    // number, a dash and the type label.
                    string blank = LanguagePackage.CurrentLanguageType == "zh-CN" ? "" : " ";
                    filteredTableParams[i].Name = LanguagePackage.FindKey("Zone") + blank + (newId) + "-" + digitalZoneTypeMsg;

                    
                }
            }

            var displayZoneTableParamList = deleteTableArgs.CurrentTable2dParam.TableParams.Where(x => x.Visiable).ToList();
            // Tables of block 619 are matched to visible zone tables by position. Tables beyond
            // the visible count keep their param 1191.
            for (int i = 0; i < table2D.TableParams.Count; i++)
            {
                if (i < displayZoneTableParamList.Count)
                {
                    ParamBase p1191 = table2D.TableParams[i].AttachedData.First(x => x.Id == 1191);
                    ParamBase p6908 = displayZoneTableParamList[i].AttachedData.First(x => x.Id == 6908);
                    p1191.Value = p6908.Value;
                }
            }

            
            S35Helper.RefreshZoneCanAddOrDeleteStatus(deleteTableArgs.CurrentTable2dParam, template.ModelNumber, zoneTypeParam.Value);
            
            // For S35U1B7 models, any initiative value other than "1" or "0" leaves CanAddPage
            // unchanged here.
            if (ModelNumberHelper.IsS35U1B7(template.ModelNumber))
            {
                List<TableParam> showTableParams = S35Helper.GetZoneTypeTableParams(deleteTableArgs.CurrentTable2dParam, zoneTypeParam.Value);
                //通道1的配置模式 1 : 3  
                if (paramBase.Value == "1")
                {
                    //可以增加页面 = 区域数 >= 1 ? 0 : 1
                    deleteTableArgs.CurrentTable2dParam.CanAddPage = (showTableParams.Count >= 1 ? false : true);
                }
                //通道1的配置模式 1 : 3  
                else if (paramBase.Value == "0")
                {
                    //可以增加页面 = 区域数 >= 3 ? 0 : 1
                    deleteTableArgs.CurrentTable2dParam.CanAddPage = (showTableParams.Count >= 3 ? false : true);
                }
            }
            #endregion

            return passivityBlockDatas;
        }
    }
}
