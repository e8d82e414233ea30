/*
 * Turns the dial-rules parameter off or on depending on whether any row of a zone block holds "2"
 * in a configured column, and raises a prompt when RadioId is set above 65023 while such a row
 * exists. The link configuration gives three initiative entries by Index: 0 for dial rules, 1 for
 * RadioId, and 2 for the block and column that IsZoneContainsXPT scans. With no args, only Enable
 * is set and null is returned. Otherwise RadioId is parsed and checked, and both parameters are
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BlockDB;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.XPTLinkRule
{
    /// <summary>
    /// <para>软禁操作值是区域内XPT参数时</para>
    /// <para>RadioId(65024-65535) 作为联动主参数时，如下规则联动生效: 区域(0-15)内包含XPT 不允许修改。 </para>
    /// </summary>
    public class XPT_ZoneRadioIDRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2070;
        }

        public override WELRITO.ComplexRule.LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override void SetSerialNumber()
        {
            SerialNumber = (int)LinkRuleNum.One;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null ||
                relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() ||
                relation.PassivityParamCollection == null ||
                !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            //1.从主参数集合拿到已经准备好的主参数的配置实体：根据主参数ID从主参数配置项集合中获取，然后获取主参数实体
            var DialRulesConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var RadioIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var DialRules = initiativeParamBases.FirstOrDefault(x => x.Id == DialRulesConfig.ParamId);
            var RadioId = initiativeParamBases.FirstOrDefault(x => x.Id == RadioIDConfig.ParamId);
            //软禁拨号规则
            if (args == null)
            {
                if (IsZoneContainsXPT(relation, template))
                {
                    DialRules.Enable = false;
                }
                else
                {
                    DialRules.Enable = true;
                }

                return null;
            }


            //3、修改后的参数集合
            var rsList = new List<ParamBase> { DialRules, RadioId };

            //4、解析当前RadioId
            int groupValue = 0;
            // A RadioId whose UiValue is not an integer, such as "abc", returns null before Enable
            // is changed.
            if (!int.TryParse(RadioId.UiValue, out groupValue)) return null;

            var isZoneContainsXPT = IsZoneContainsXPT(relation, template);
            //源值判断
            if (args.Source == UpdateSource.CheckedRule)
            {
                var valueChangeArgs = args as ValueChangedArgs;

                #region ValueChanged

                if (valueChangeArgs.CurrentParamBase.Id.Equals(RadioIDConfig.ParamId))
                {
                    // Example: with a matching zone row, a RadioId of 65024 shows the prompt and
                    // 65023 does not; this bound agrees with the 65024-65535 range in the class
                    // summary.
                    if (groupValue > 65023 & isZoneContainsXPT)
                    {
                        promptMessage();
                        // After the prompt, ChangedValue is written back into the changed
                        // parameter through SetUIValue with false.
                        valueChangeArgs.CurrentParamBase.SetUIValue(valueChangeArgs.ChangedValue, false);
                    }
                } 
                #endregion
            }


            //修改表格数据 
            if (isZoneContainsXPT)
            {
                DialRules.Enable = false;
            }
            else
            {
                DialRules.Enable = true;
            }

            return rsList;
        }

        private void promptMessage()
        {

            // The text is looked up by key in the language package and raised as an Info message
            // through OnMessageHandler.
            var message = new MessageEventArgs(LanguagePackage.FindKey("RadioIDErrorMessage"), MessageTypeEnum.Info);
            OnMessageHandler(message);

        }

        private bool  IsZoneContainsXPT(ComplexLink relation,TemplateBase template =null)
        {
            var blockConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            // If the block or its 2D table cannot be found for the given template, the result is
            // false, so dial rules end up enabled.
            var zoneBlock = BlockDataFactory.Instance.FindBlockData(blockConfig.BlockId, template, false);
            if (zoneBlock == null || zoneBlock.Table2D == null) return false;
            foreach (var item in zoneBlock.Table2D.TableParams)
            {
                foreach (var row in item.RowParams)
                {
                    // The scan stops at the first row whose configured column equals the string
                    // "2"; when none matches, every table and row is checked.
                    if (row.GetParamByParamId(blockConfig.ParamId).Value.Equals("2"))
                        return true;
                }
            }
            return false;

        }
    }
}
