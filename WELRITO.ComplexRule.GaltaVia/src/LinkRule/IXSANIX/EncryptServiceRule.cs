/*
 * Sets the enable state, and in some cases the value, of four BSAD passive parameters from two
 * initiative parameters: encrypt service and encryption method. It runs when args is null or comes
 * from a batch data update, and it ignores every other source. The four parameters are changed in
 * place. Only a call with args returns them as affected; a call with null args applies the same
 * changes and then returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 加密业务关联联动
    /// </summary>
    public class EncryptServiceRule : ComlpexRuleBase
    {
        #region ComlpexRuleBase members

        /// <summary>
        /// 规则类型
        /// </summary>
        /// <returns>规则类型</returns> 
        public override int GetLinkType()
        {
            return 2085;
        }

        /// <summary>
        /// 获取业务类型
        /// </summary>
        /// <returns>业务类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Radios_SpecialPurpose;
        }

        /// <summary>
        /// 设置序列号
        /// </summary>
        public override void SetSerialNumber()
        {
            SerialNumber = 1;
        }
        #region sample
        /// <summary>
        /// 被动参数关联逻辑
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">被动参数</param>
        /// <param name="relation">复杂规则</param>
        /// <param name="args">传输参数</param>
        /// <param name="template">当前模板</param>
        /// <returns>被关联的参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() ||
                !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            #region 定义输入参数
            // Null args passes this check, so the state below is also applied on a full refresh.
            if (args != null && args.Source != UpdateSource.BATCH_DATA_UPDATE)
            {
                return null;
            }

            // 加密业务
            ParamBase encryptServicePb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0x00).ParamId);
            // 加密方式
            ParamBase methodPb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0x01).ParamId);
            // BSAD预置
            ParamBase bsadPresetPb = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0x00).ParamId);
            // BSAD 加载方式
            ParamBase bsadLoadMethodPb = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0x01).ParamId);
            // BSAD选择框
            ParamBase bsadComboxPb = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0x02).ParamId);
            // BSAD自动检测
            ParamBase bsadAutoDectectPb = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0x03).ParamId);
            #endregion
            // Initiative Index 0 and 1 map to service and method. Passive Index 0 to 3 map to
            // preset, load method, combo box and auto-detect. If any of these six is absent from
            // the passed collections, nothing changes.
            if (encryptServicePb == null || methodPb == null || bsadPresetPb == null || bsadLoadMethodPb == null || bsadComboxPb == null || bsadAutoDectectPb == null)
            {
                return null;
            }

            // Service "0" takes precedence over the method. All four parameters are disabled and
            // their RAM values are reset to "0", whatever the method is.
            if (encryptServicePb.Value.Equals("0"))
            {
                bsadPresetPb.Enable = false;
                bsadPresetPb.SetRamValue("0", false);
                bsadLoadMethodPb.Enable = false;
                bsadLoadMethodPb.SetRamValue("0", false);
                bsadComboxPb.Enable = false;
                bsadComboxPb.SetRamValue("0", false);
                bsadAutoDectectPb.Enable = false;
                bsadAutoDectectPb.SetRamValue("0", false);
            }
            else if (methodPb.Value.Equals("1"))
            {
                // With method "1", preset and load method are disabled and reset to "0", while
                // combo box and auto-detect are enabled with their values kept.
                bsadPresetPb.Enable = false;
                bsadPresetPb.SetRamValue("0", false);
                bsadLoadMethodPb.Enable = false;
                bsadLoadMethodPb.SetRamValue("0", false);
                bsadComboxPb.Enable = true;
                bsadAutoDectectPb.Enable = true;
            }
            else if (methodPb.Value.Equals("0"))
            {
                // Method "0" is the reverse of method "1", but no value is reset, so combo box and
                // auto-detect keep their last values while disabled.
                bsadComboxPb.Enable = false;
                bsadAutoDectectPb.Enable = false;
                bsadPresetPb.Enable = true;
                bsadLoadMethodPb.Enable = true;
            }
            else
            {
                // Any method value other than "0" or "1" enables all four parameters.
                bsadComboxPb.Enable = true;
                bsadAutoDectectPb.Enable = true;

                bsadPresetPb.Enable = true;
                bsadLoadMethodPb.Enable = true;

            }
            #region 若传入的参数不正确则不影响其他功能
            // This check comes after the changes are made, so a full refresh updates the
            // parameters without returning them.
            if (args == null)
            {
                return null;
            }
            #endregion
            return passivityParamBases;
        }
        #endregion
        #endregion
    }
}
