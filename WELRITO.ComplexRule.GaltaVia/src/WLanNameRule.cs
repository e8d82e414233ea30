/*
 * Marks one table column as a wireless LAN name field by giving it that UI type and a validation
 * pattern. Both the table's data template and every existing row are updated. The rule acts only
 * when args is null and both parameter collections are non-empty, and the target is the passive
 * parameter at Index 0 of the relation. It always returns null, so its whole effect is these
 * in-place changes to the block's parameters.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 无线局域网络名称
    /// </summary>
    public class WLanNameRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.无线局域网络名称;
        }
        public override int GetLinkType()
        {
            return 1006;
        }

        /// <summary>
        /// Matches 1 to 32 characters drawn from digits, ASCII letters, hyphen and underscore. The
        /// pattern is one character, optionally followed by up to 30 more and one final character.
        /// It has no ^ or $ anchors of its own.
        /// </summary>
        private const string _regexString = @"[0-9a-zA-Z\-_]{1}([0-9a-zA-Z\-_]{0,30}[0-9a-zA-Z\-_]{1})?";

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // 检查参数的合法性
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Only calls without event args are handled; any call that carries args leaves the
            // parameters unchanged.
            if (args != null)
            {
                return null;
            }

            // 需要对接收参数进行规则应用的参数列表
            var passivityParams = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            if (passivityParams == null)
            {
                return null;
            }

            var blockData = BlockDataFactory.Instance.FindBlockData(passivityParams.BlockId, template, false);

            if (blockData == null)
            {
                return null;
            }

            var state = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            // The template's parameter is updated here, and the same settings are applied to each
            // existing row below.
            var parambase = blockData.Table.DataTemplate.GetParamByParamId(state);

            if (parambase != null)
            {
                parambase.SetUiType(ParamUiType.无线局域网络名称);
                parambase.RegexString = _regexString;
            }

            if (blockData.Table != null && blockData.Table.RowParams.Any())
            {
                foreach (var rowparam in blockData.Table.RowParams)
                {
                    // Null rows, and rows that lack the parameter, are skipped.
                    if (rowparam == null)
                    {
                        continue;
                    }

                    var temp = rowparam.GetParamByParamId(state);

                    if (temp == null)
                    {
                        continue;
                    }
                    temp.SetUiType(ParamUiType.无线局域网络名称);
                    temp.RegexString = _regexString;
                }
            }


            // Returns null even after parameters have been changed; the effect is the in-place
            // updates.
            return null;
        }
    }
}
