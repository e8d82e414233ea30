/*
 * Offers a hunt-mode choice made of the two built-in modes, keyed "0" and "1", and one entry for
 * each named parameter of a 2D table block, keyed by position from "2". Table-level calls set
 * RulePattern to the short pattern whenever args are given, while value-change calls always use
 * the default pattern. AppliedPassivityParamRule reads RulePattern to decide how to correct the
 * first passivity parameter before applying the range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DotNet.Language;

using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
namespace WELRITO.ComplexRule
{
    public class HuntModeRule : ComlpexRuleBase
    {
        private const int CHunt = 0;
        private const int shortHunt = 1;
        public override int GetLinkType()
        {
            return 2058;
        }

        public override  LinkProductType GetProdcutType()
        {
            return LinkProductType.HDC1200_2014;
        }


        /// <summary>
        /// A null e selects CHunt; any non-null e selects shortHunt.
        /// </summary>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            if (e != null)
            {
                 this.RulePattern = shortHunt;
            }
            else
            {
                 this.RulePattern = CHunt;
            }
        }
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            base.RulePattern = CHunt;
            return;
        }


        protected override System.Collections.Generic.ICollection<ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null ||  relation == null ||
                !initiativeParamBases.Any() || passivityParamBases == null)
            {
                return null;
            }

           Dictionary<string, string> HuntModeDic = new Dictionary<string, string>();
           HuntModeDic.Add(CHunt.ToString(), LanguagePackage.FindKey("ComprehHunt"));
           HuntModeDic.Add(shortHunt.ToString(), LanguagePackage.FindKey("shortHunt"));

           int PilotNumberblockId = relation.InitiativeParamCollection.FirstOrDefault().BlockId;

           BlockData PilotNumberBlock = BlockDataFactory.Instance.FindBlockData(PilotNumberblockId, template, false);
           if (PilotNumberBlock == null || PilotNumberBlock.Table2D == null || PilotNumberBlock.Table2D.TableParams == null)
           { return null; }
           //设置HuntMode的Range
           for (int i = 1; i <= PilotNumberBlock.Table2D.TableParams.Count; i++)
           {
               // The parameter at position i gets key i+1, so names fill keys 2, 3 and so on. An
               // empty name leaves its key unused: names A, "", B give keys 2 and 4.
               String PilotNumber = PilotNumberBlock.Table2D.TableParams[i - 1].Name;
               if (!string.IsNullOrEmpty(PilotNumber))
               {
                   if (!HuntModeDic.ContainsKey((i + 1).ToString()))
                   {
                       HuntModeDic.Add((i + 1).ToString(), PilotNumber);
                   }
               }
           }

           ParamBase AimPb = passivityParamBases.FirstOrDefault();
           if (AimPb == null) { return null; }


           if (this.RulePattern == CHunt)
           {//默认
               // The value must parse as an integer, and it is reset to the default when it is not
               // below the entry count. Example: with three named parameters the keys run 0 to 4,
               // so "5" is reset.
               if (int.Parse(AimPb.Value) >= HuntModeDic.Count)
               {
                   AimPb.Value = AimPb.DefaultValue;
               }
           }
           else
           {//判断存储中是否有Dic中没有的值，有说明这个HuntMode没有专用模板，则设为默认行
               // Keys follow table position, so the same named entry can get a new key after rows
               // change. Matching on the displayed text (UiValue) maps it back to that entry, and
               // an unmatched text takes the default value.
               string aim = HuntModeDic.ContainsValue(AimPb.UiValue)?HuntModeDic.FirstOrDefault(x => x.Value == AimPb.UiValue).Key.ToString():AimPb.DefaultValue;
               AimPb.SetRamValue(aim, false);

               // A value still outside the keys falls back to "1", the short hunt entry.
               if (!HuntModeDic.ContainsKey(AimPb.Value))
               {
                   AimPb.SetRamValue(shortHunt.ToString(), false);
               }

           }

           AimPb.SetRange(HuntModeDic, true);
 
           return passivityParamBases;
        }




        
    }
}
