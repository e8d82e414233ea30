/*
 * Holds two link rules for home group tables. HomeGroupListRule works only on initialization. It
 * locks row updates on a 2D table and turns the passive column in every row and in the data
 * template into a home group dial item. HomeGroupReportRule uses an initiative "1"/other selection
 * to enable a passive 2D table. It then sets which cells of a subgroup 2D table can be edited,
 * based on each row's contact type cell and on whether the subgroup already allowed row updates
 * before this call. Each subgroup row's CanEdit then follows whether any cell with a positive Id
 * remains editable.
 */
using CommonBase.BaseDefine;
using DBService.Common;
using WELRITO.ComplexRule;
using WELRITO.ComplexRule.Common;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using G2CPS.DataManager.StandardComponents;
using G2CPS.DataManager.TableComponents;
using G2CPS.DBService;
using G2CPS.CommonUtility.Ex;
using WELRITO.Controls.CanvasComponents.Ex;
using G2CPS.InstanceDataUtility;
using WELRITO.Special;
using G2CPS.StandardComponentUtility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WELRITO.ComplexRule.LinkRule.PDT
{
    /// <summary>
    /// 选择家庭群组时更新GSM链路家庭群组列表数据
    /// </summary>
    public class HomeGroupListRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2041;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GSM;
        }

        /// <summary>
        /// Returns an empty collection in every case where template and relation are present; only
        /// a null args (initialization) triggers any work.
        /// </summary>
        public override LinkAffectedCollection AppliedRule(TemplateBase template, ComplexLink relation, BaseSourceArgs args)
        {
            if (template == null || relation == null)
            {
                return null;
            }

            LinkAffectedCollection collection = new LinkAffectedCollection();

            if (args == null)
            {
                PassivityParam passivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0); ;
                if (passivityParam == null)
                {
                    return collection;
                }

                InitHomeGroupList(template, passivityParam);
            }

            return collection;
        }

        private void InitHomeGroupList(TemplateBase template, PassivityParam passivityParam)
        {
            BlockData bd = BlockDataFactory.Instance.FindBlockData(passivityParam.BlockId, template);
            if (bd == null)
            {
                return;
            }

            if (bd.BlockType == DBService.Common.EnumsDefine.BlockType.Table2D && bd.Table2D != null)
            {
                // Row updates are switched off on the 2D table itself and on each of its
                // subtables.
                bd.Table2D.CanUpdateRow = false;
                bd.Table2D.TableParams.ToList().ForEach(x => x.CanUpdateRow = false);
                List<RowItemParam> allRows = bd.Table2D.TableParams.SelectMany(x => x.RowParams).ToList();
                // The data template is included, so it is configured the same way as existing
                // rows.
                allRows.Add(bd.Table2D.DataTemplate);

                allRows.ForEach(row =>
                {
                    if (row != null)
                    {
                        ParamBase pb = row.GetParamByParamId(passivityParam.ParamId);
                        // Every non-null row is expected to contain the passive column, since pb
                        // is used without a null check.
                        pb.DialIdType = DialIdType.HomeGroup;
                        pb.SetUiType(ParamUiType.CommonDialItem);
                    }
                });
            }
        }
    }

    /// <summary>
    ///北美报告--家庭群组列表
    /// </summary>
    public class HomeGroupReportRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 3035;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Report;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            //被激活block数据
            var isSelected = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId).Value.Equals("1");

            var passivityBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            var passivityBlockData = BlockDataFactory.Instance.FindBlockData(passivityBlockConfig.BlockId, template);
            if (passivityBlockData == null)
            {
                return null;
            }
            // The passive Index 0 block's 2D table is enabled or disabled to match the selection.
            passivityBlockData.Table2D.Enable = isSelected;

            //子网块数据
            var subgroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
            var subgroup = BlockDataFactory.Instance.FindBlockData(subgroupConfig.BlockId, template);
            if (subgroup == null || subgroup.Table2D == null)
            {
                return null;
            }
            // CanUpdateRow is captured before it may be switched on below, so the branches that
            // follow depend on the state from before this call.
            var canUpdateRow = subgroup.Table2D.CanUpdateRow;
            if (isSelected)
            {
                // Selecting turns row updates on; deselecting does not turn them off here.
                subgroup.Table2D.TableParams.ToList().ForEach(x => x.CanUpdateRow = isSelected);
                subgroup.Table2D.CanUpdateRow = isSelected;
            }
            //行数据联系人类型参数
            var contacttypepb = template.GetParamBase(relation.PassivityBlockCollection.FirstOrDefault(u => u.Index == 2).ParamId);
            var paramBases = subgroup.Table2D.DataTemplate.GetParamList();

            // If updates were off before and the selection is on, contact type "1" leaves only the
            // subgroup column editable, and any other type locks every cell. If the selection is
            // off, edit rights stay as they are.
            if (!canUpdateRow)
            {
                if (isSelected)
                {
                    if ("1" == contacttypepb.Value)
                    {
                        UpdateAllParamsIsAllowEdit(paramBases, subgroupConfig.ParamId);
                    }
                    else
                    {
                        paramBases.ForEach(x => x.IsAllowEdit = false);
                    }
                }
            }
            else
            {
                // When updates were already on, only the subgroup column is changed: it is
                // editable when selected and the contact type is "1".
                var pb = paramBases.FirstOrDefault(x => x.Id == subgroupConfig.ParamId);
                //未激活时不触发控制事件
                if (pb != null)
                {
                    pb.IsAllowEdit = isSelected && "1" == contacttypepb.Value;
                }
            }

            foreach (var row in subgroup.Table2D.TableParams.SelectMany(x => x.RowParams))
            {
                List<ParamBase> pbs = row.GetParamList();
                // Virtual params are added so the row's contact type cell can be found even when
                // it is not a regular param.
                pbs.AddRange(row.GetVirtualParamList());
                ParamBase currentpb = pbs.FirstOrDefault(x => x.Id == contacttypepb.Id);
                if (!canUpdateRow)
                {
                    if (isSelected)
                    {
                        if ("1" == currentpb.Value)
                        {
                            UpdateAllParamsIsAllowEdit(pbs, subgroupConfig.ParamId);
                        }
                        else
                        {
                            pbs.ForEach(x => x.IsAllowEdit = false);
                        }
                    }
                }
                else
                {
                    var pb = pbs.FirstOrDefault(x => x.Id == subgroupConfig.ParamId);
                    //未激活时不触发控制事件
                    if (pb != null)
                    {
                        pb.IsAllowEdit = isSelected && "1" == currentpb.Value;
                    }
                    //未激活时清空网段
                    if (pb != null && !isSelected && !pb.Value.Equals("0"))
                    {
                        pb.Value = "0";
                    }
                }

                // Only params with a positive Id count, so a row stays editable when at least one
                // of them does.
                if (!pbs.Where(p => p.Id > 0).Any(pb => pb.IsAllowEdit))
                {
                    row.CanEdit = false;
                }
                else
                {
                    row.CanEdit = true;
                }
            }
            return passivityBlockDatas;
        }

        /// <summary>
        /// Exactly the params whose Id equals paramId become editable; all others are locked. Null
        /// input leaves everything unchanged.
        /// </summary>
        private void UpdateAllParamsIsAllowEdit(List<ParamBase> parambases, int paramId)
        {
            if (parambases == null)
            {
                return;
            }
            parambases.ForEach(x =>
            {
                if (x.Id != paramId)
                {
                    x.IsAllowEdit = false;
                }
                else
                {
                    x.IsAllowEdit = true;
                }

            });
        }
    }
}
