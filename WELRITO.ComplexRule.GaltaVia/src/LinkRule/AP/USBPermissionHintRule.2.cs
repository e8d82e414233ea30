/*
 * Warns before a two-state parameter of AP link type 1008 is cleared, using _unSelect "0" and
 * _select "1" as its states. It runs only for LocalDataUpdate args. It finds the index-0
 * initiative parameter and, when its Value is "0", shows a question dialog with the localized
 * "USBPermissionHint" text. If the user cancels, the parameter is set back to "1".
 */
using DotNet.Language;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    public class USBPermissionHintRule : ComlpexRuleBase
    {
        private const string _unSelect = "0";
        private const string _select = "1";

        public override int GetLinkType()
        {
            return 1008;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AP;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The relation's passive collection must be non-empty to go on, even though only
            // initiative data is read after this point.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any()
                || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            //联动逻辑只有在选中时才生效
            if (args != null && args.Source != UpdateSource.LocalDataUpdate)
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }

            var ramList = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            // The returned list holds only the initiative parameter, not the passive collection,
            // whether or not the dialog was shown.
            ICollection<ParamBase> changedRamList = new List<ParamBase> { ramList };

            if (ramList.Value == _unSelect)
            {
                MessageEventArgs messageEventArgs = new MessageEventArgs(LanguagePackage.FindKey("USBPermissionHint"), MessageTypeEnum.QuestDialog);
                OnMessageHandler(messageEventArgs);

                //取消
                if (messageEventArgs.IsCancel)
                {
                    ramList.Value = _select;
                }
            }

            return changedRamList;
        }
    }
}
