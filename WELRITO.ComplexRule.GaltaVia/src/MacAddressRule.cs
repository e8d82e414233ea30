/*
 * Enforces a colon-separated MAC address format on linked fields. For a single parameter, the
 * index-0 initiative value is rewritten in upper case and returned as a one-item list. For a
 * linked block, work happens only on the initial pass, when args is null. The bound column gets a
 * password UI type, a MAC regex and a locked input method. This is applied both in the block's
 * data template and in every existing row. Later calls leave the block untouched and return null.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 重新规定Mac地址的界面样式和UI(使用下拉自动补全不允许改变)
    /// </summary>
    public class MacAddressRule : ComlpexRuleBase
    {
        /// <summary>
        /// Matches six two-digit hex groups joined by colons. "00:1a:2B:3c:4D:5e" passes, while
        /// "001A2B3C4D5E" or a dash-separated form fails.
        /// </summary>
        private const string _regexString = @"^([0-9a-fA-F]{2}:){5}[0-9a-fA-F]{2}$";
        private const bool _canChangeInputMethod = false;
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GRBSL2;
        }

        public override int GetLinkType()
        {
            return (int)LinkType.MacAddress;
        }

        /// <summary>
        /// 对依赖参数应用规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (template == null)
            {
                return null;
            }

            var activitParamBase = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0)).ParamId);

            /*格式化MAC地址字符串*/
            activitParamBase.SetRamValue(activitParamBase.Value.ToUpper(), false);
            return new List<ParamBase> { activitParamBase };
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Any change event returns null, so the UI settings are applied only during the
            // argument-free initial pass.
            if (args != null)
            {
                return null;
            }

            /*这里的前提假设只有一个绑定block*/

            var passivityBlock = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault();

            if (passivityBlock == null)
            {
                return passivityBlockDatas;
            }

            var passivityBlockData =
                passivityBlockDatas.Where(x => x.ID == passivityBlock.BlockId).FirstOrDefault();

            if (passivityBlockData == null || passivityBlockData.Table == null)
            {
                return passivityBlockDatas;
            }

            // The ids of every link entry for this block's table are collected. This query is
            // deferred, so it is evaluated again by each Contains call below.
            var passivityParamIdList = relation.PassivityBlockCollection.Where(a => a.BlockId == passivityBlockData.Table.BlockID).Select(a => a.ParamId);

            // The first matching parameter in the data template is configured here. Every existing
            // row is then configured the same way, so both the template and the rows carry
            // identical UI, regex and input-method settings.
            var passivityParam = passivityBlockData.Table.DataTemplate.GetParamList().Where(b => passivityParamIdList.Contains(b.Id)).FirstOrDefault();
            if (passivityParam != null)
            {
                passivityParam.SetUiType(ParamUiType.Password);
                passivityParam.RegexString = _regexString;
                passivityParam.CanChangeInputMethod = _canChangeInputMethod;
            }

            passivityBlockData.Table.RowParams.ToList().ForEach(a =>
                                                                    {
                                                                        var passivityRowParam =
                                                                            a.
                                                                                GetParamList().
                                                                                Where(b => passivityParamIdList.Contains(b.Id)).
                                                                                FirstOrDefault();
                                                                        if (passivityRowParam != null)
                                                                        {
                                                                            passivityRowParam.SetUiType(ParamUiType.Password);
                                                                            passivityRowParam.RegexString = _regexString;
                                                                            passivityRowParam.CanChangeInputMethod = _canChangeInputMethod;
                                                                        }
                                                                    });

            return passivityBlockDatas;
        }
    }
}
