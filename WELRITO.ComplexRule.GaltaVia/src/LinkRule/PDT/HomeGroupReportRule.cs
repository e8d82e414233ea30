/*
 * For digital repeater products, this rule changes the home group and subgroup blocks when the
 * initiative parameter at index 0 changes; a value of "1" means selected. The selection enables or
 * disables the home group table (passive index 0). It also decides editing in the subgroup block
 * (passive index 1): in a selected row whose contact type (passive index 2) is "1", only the
 * subgroup parameter stays editable. The subgroup block's CanUpdateRow, read before any change,
 * picks the path. If it was false, edit flags change only on selection. Otherwise the subgroup
 * flag is recomputed and its value reset to "0" on deselection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;

namespace WELRITO.ComplexRule.LinkRule.PDT
{
    public class HomeGroupReportRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 3035;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DigitalRepeater;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
               !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // The parameter found here is dereferenced directly, so it must be present. Only "1"
            // counts as selected; "0" or any other value deselects.
            var initiativeParam = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                     relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            var isSelected = initiativeParam.Value.Equals("1");
            var homeGroup = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);


            var homeGroupBlockData = BlockDataFactory.Instance
                                        .FindBlockData(homeGroup.BlockId, template, false);
            if (homeGroupBlockData == null)
            {
                return null;
            }
            homeGroupBlockData.Table2D.Enable = isSelected;

            var subgroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);

            var block = BlockDataFactory.Instance.FindBlockData(subgroupConfig.BlockId, template, false);
            if (block == null || block.Table2D == null)
            {
                return null;
            }
            // This is captured before CanUpdateRow is set to true below, so selecting does not
            // change which path runs in this call.
            var isOriginalDone = block.Table2D.CanUpdateRow;
            if (isSelected)
            {
                //修改状态时能让子群组可变,如果没修改应该是记载CPS后续操作
                block.Table2D.TableParams.ToList().ForEach(x => x.CanUpdateRow = isSelected);
                block.Table2D.CanUpdateRow = isSelected;
            }

            //多了个ContactType
            var contacttypepb = template.GetParamBase(relation.PassivityBlockCollection.FirstOrDefault(u => u.Index == 2).ParamId, false);

            var paramBaseList = block.Table2D.DataTemplate.GetParamList();
            if (!isOriginalDone)//子群组信道已经在记载CPS时修改
            {
                if (isSelected)
                {
                    if ("1" == contacttypepb.Value)
                    {
                        UpdateAllParamsIsAllowEdit(paramBaseList, subgroupConfig.ParamId);
                    }
                    else
                    {
                        paramBaseList.ForEach(x => x.IsAllowEdit = false);
                    }
                }
            }
            else
            {
                var paramBase = paramBaseList.FirstOrDefault(x => x.Id == subgroupConfig.ParamId);
                if (paramBase != null)
                {
                    // For example, when selected with contact type "1" the subgroup parameter
                    // becomes editable; with contact type "0", or when deselected, it is locked.
                    paramBase.IsAllowEdit = isSelected && "1" == contacttypepb.Value;
                }
            }

            var rowitemparams = block.Table2D.TableParams.SelectMany(x => x.RowParams);
            foreach (var rowitemparam in rowitemparams)
            {
                var parambs = rowitemparam.GetParamList();
                // Virtual parameters are added so that the contact type is found even when it is
                // one of them; pb is then dereferenced, so every row must contain it.
                parambs.AddRange(rowitemparam.GetVirtualParamList());

                var pb = parambs.FirstOrDefault(x => x.Id == contacttypepb.Id);
                if (!isOriginalDone)//子群组信道已经在记载CPS时修改
                {
                    if (isSelected)
                    {
                        if ("1" == pb.Value)
                        {
                            UpdateAllParamsIsAllowEdit(parambs, subgroupConfig.ParamId);
                        }
                        else
                        {
                            parambs.ForEach(x => x.IsAllowEdit = false);
                        }
                    }
                }
                else
                {
                    var p = parambs.FirstOrDefault(x => x.Id == subgroupConfig.ParamId);
                    if (p != null)
                    {
                        p.IsAllowEdit = isSelected && "1" == pb.Value;
                    }

                    // On this path deselecting also resets the subgroup value. For example, a row
                    // holding "3" becomes "0" and is no longer editable.
                    if (p != null && !isSelected && !p.Value.Equals("0"))
                    {
                        p.Value = "0";
                    }
                }

                // Parameters with an id of zero or less are ignored, so a row stays editable only
                // if at least one positive-id parameter is still editable.
                if (!parambs.Where(p => p.Id > 0).Any(x => x.IsAllowEdit))
                {
                    rowitemparam.CanEdit = false;
                }
                else
                {
                    rowitemparam.CanEdit = true;
                }
            }
            return passivityBlockDatas;
        }

        /// <summary>
        /// Only the parameter whose id matches stays editable and every other one is locked; a null
        /// list is left as it is.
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
