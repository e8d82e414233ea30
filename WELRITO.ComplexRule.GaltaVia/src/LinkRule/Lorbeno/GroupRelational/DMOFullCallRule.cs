/*
 * Trims the option keyed "1" from an organization-address parameter's range while rows are added
 * under the LORBENO link type 4271. The trigger is a marker row whose first initiative parameter
 * holds the string "16777215". For a single-row add, and for batch adds to the DMOFolder block,
 * RelationDeal finds the marker row in the initiative parameter's block, reads its name, and trims
 * only those added rows whose group-name parameter (-13) matches that name. For batch adds to the
 * DMOGroup block, the marker row is looked up in the table being filled, and that row's own
 * address parameter is trimmed. The passive collection is returned when a branch handles the
 * event, and null otherwise.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// Full Call-DMO群组
    /// </summary>
    public class DMOFullCallRule : ComlpexRuleBase
    {

        /// <summary>
        /// DMOGroup页表ID
        /// </summary>
        private int dmogroupblockid = 561;

        /// <summary>
        /// DMOFolder页表ID
        /// </summary>
        private int dmofoloderblockid = 24;

        /// <summary>
        /// DMOFolder组名参数
        /// </summary>
        private int foldergroupnameid = -13;


        #region 重写父类方法

        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LORBENO;
        }

        /// <summary>
        /// 获取业务类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 4271;
        }
     
        /// <summary>
        /// 应用被动模块参数关系规则   
        /// </summary>
        /// <param name="initiativeParamBases">主动模块参数</param>
        /// <param name="passivityParamBases">被动模块参数</param>
        /// <param name="relation">关联</param>
        /// <param name="template">当前操作的模板,如果关联设置有赋值在第一个页面，关联行增加会导致找不到块异常，当前模板查询未保存的块数据时候会用到（默认为空）</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input returns null before any lookup is made.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }
            else
            {
                #region 参数设置只在DMOFolder页，修改参数RowParams值

                // A single-row add goes through RelationDeal for that one row, whatever block it
                // belongs to.
                if (args is AddRowArgs)
                {
                    AddRowArgs arg = args as AddRowArgs;
                    RelationDeal(arg.CurrentRow, initiativeParamBases, passivityParamBases, relation, template);
                    return passivityParamBases;
                }
                else if (args is BatchAddRowArgs)
                {
                    BatchAddRowArgs arg = args as BatchAddRowArgs;
                    if (arg.CurrentTable.BlockID == dmogroupblockid)//DMOGroup页排除地址1
                    {
                        InitiativeParam findGSSI = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

                        // In this branch the passive address is the relation entry with index 1,
                        // whereas RelationDeal takes it from index 2.
                        PassivityParam passivityOrganizationAddress = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);//本行组地址

                        // Takes the first row whose value for the index-1 initiative parameter is
                        // exactly the string "16777215". If no row matches, nothing is changed and
                        // null is returned.
                        RowItemParam findRow = arg.CurrentTable.RowParams.FirstOrDefault(r => r.GetParamByParamId(
                            findGSSI.ParamId).Value == "16777215");
                        if (findRow == null)
                        {
                            return null;
                        }
                        ParamBase passOrganizationAddress = findRow.GetParamByParamId(passivityOrganizationAddress.ParamId);
                        if (passOrganizationAddress != null)
                        {
                            // The range is copied into a new dictionary before key "1" is removed,
                            // so the parameter's existing Values are not edited directly. Remove
                            // simply returns false when "1" is absent.
                            Dictionary<string, string> valuesDic = new Dictionary<string, string>(passOrganizationAddress.CollectionRange.Values);
                            valuesDic.Remove("1");

                            // SetRange applies the trimmed range to the marker row's own address
                            // parameter.
                            passOrganizationAddress.SetRange(valuesDic, true);
                            return passivityParamBases;
                        }
                    }
                    else if (arg.CurrentTable.BlockID == dmofoloderblockid)
                    {
                        // A batch with no added rows returns null.
                        if (arg.AddRows == null)
                        {
                            return null;
                        }
                        // Every added folder row is checked on its own against the same marker-row
                        // name.
                        foreach (var row in arg.AddRows)
                        {
                            RelationDeal(row, initiativeParamBases, passivityParamBases, relation, template);
                        }
                        return passivityParamBases;
                    }
                }
                 #endregion

               
                    // Reached for other argument types, for other blocks, or for a DMOGroup batch
                    // whose marker row lacks the address parameter.
                    return null;
            }

        }

        private void RelationDeal(RowItemParam row, ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            // Index 1 on the initiative side is the column searched for the marker value, and
            // index 2 is the name column read from the same row.
            InitiativeParam initiativeGSSI = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam initiativeGSSIName = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            // The marker row is searched in the initiative parameter's own block, located with the
            // current template, and not in the table of the row being added.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(initiativeGSSI.BlockId, template, false);

            PassivityParam passivityFolderName = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            // In this path the address parameter is the passive entry with index 2.
            PassivityParam passivityOrganizationAddress = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);

            RowItemParam findRow = blockData.Table.RowParams.FirstOrDefault(r => r.GetParamByParamId(
                initiativeGSSI.ParamId).Value == "16777215");
            if (findRow == null)
            {
                return;
            }

            // Example: if the marker row's name column holds "A", only added rows whose parameter
            // -13 equals "A" lose option "1".
            string folderName = findRow.GetParamByParamId(initiativeGSSIName.ParamId).Value;

            ParamBase currentFolderNmaeParam = row.GetParamByParamId(foldergroupnameid);

            // A row without the group-name parameter, or with a different name, keeps its full
            // range.
            if (currentFolderNmaeParam != null && currentFolderNmaeParam.Value == folderName)
            {
                ParamBase passOrganizationAddress = row.GetParamByParamId(passivityOrganizationAddress.ParamId);
                if (passOrganizationAddress != null)
                {
                    // Same copy-and-remove as in the DMOGroup branch: drop key "1", then apply the
                    // result with SetRange.
                    Dictionary<string, string> valuesDic = new Dictionary<string, string>(passOrganizationAddress.CollectionRange.Values);
                    valuesDic.Remove("1");

                    passOrganizationAddress.SetRange(valuesDic, true);
                }
            }

        }
        #endregion
         
    }
}
