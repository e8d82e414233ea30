/*
 * On first application only, when args is null, this rule locks the home group list table block
 * against row changes. It also marks the group parameter in every row, and in the block's data
 * template, as a group-dial parameter. The passive parameter at index 0 in the relation supplies
 * both the block id and the parameter id. Later calls return an empty collection and change
 * nothing.
 */
using System;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using DBService;
using DBService.Common;
using Common2 = DBService.Common;

namespace WELRITO.ComplexRule.LinkRule.PDT
{
    /// <summary>
    /// 初始化时禁止群列表表格增删条目，
    /// 并将各条目（含数据模板）的群参数设为群呼号类型
    /// </summary>
    public class HomeGroupListRule : ComlpexRuleBase
    {      
        public override int GetLinkType()
        {
            return 2041;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DigitalEnclosureRepeater;
        }

        public override LinkAffectedCollection AppliedRule(TemplateBase template, ComplexLink relation, BaseSourceArgs args)
        {
            // Null input returns null, while every other exit returns an empty collection.
            if (template == null || relation == null)
            {
                return null;
            }
            var linkedData = new LinkAffectedCollection();

            // Only initialization takes effect; value changes after it leave the block as it is.
            if (args == null)
            {
                //第一次初始时修改被动项
                //被动参数不存在直接返回
                var passivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
                if (passivityParam == null)
                {
                    return linkedData;
                }
                InitHomeGroupList(template, passivityParam);
            }          
            return linkedData;
        }       

        private void InitHomeGroupList(TemplateBase template, PassivityParam passivityParam)
        {
            var homeGroup = BlockDataFactory.Instance.FindBlockData(passivityParam.BlockId, template, false);
            if (homeGroup == null)
            {
                return;
            }
            if (homeGroup.BlockType == Common2.EnumsDefine.BlockType.Table2D && homeGroup.Table2D != null)
            {
                // Row updates are turned off both on the block and on each of its tables.
                homeGroup.Table2D.CanUpdateRow = false;
                homeGroup.Table2D.TableParams.ToList().ForEach(x => x.CanUpdateRow = false);
                var rows = homeGroup.Table2D.TableParams.SelectMany(x => x.RowParams).ToList();
                // The data template is added next to the existing rows so that it gets the same
                // group-dial settings.
                rows.Add(homeGroup.Table2D.DataTemplate);
                rows.ForEach(row =>
                {
                    if (row != null)
                    {
                        // The result is used without a null check, so every row and the data
                        // template must contain this parameter.
                        var pb = row.GetParamByParamId(passivityParam.ParamId);
                        pb.DialIdType = DialIdType.Group;
                        pb.SetUiType(ParamUiType.GroupDial);
                    }
                });
            }
        }      
    }
}
