/*
 * Builds the help text for one parameter into the bindable CurrentParamDoc. SetCurrentParamDoc
 * chooses a path by the product type of the model number. Both paths look up the parameter's
 * document in ParamDocumentFactory by Id and copy the name, description, declaration and notice in
 * English or Chinese, following the current language. They then fill the default value and value
 * range from ParamBaseHelper. Most updates write into the existing model, and the CurrentParamDoc
 * setter notifies only when a different instance is assigned.
 */
using GalaSoft.MvvmLight;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.Data.ParamDocument;
using WELRITO.DataManager;
using WELRITO.Data.Helpers;

namespace WELRITO.ParamControls
{
    public class ParameterDocumentViewModel : ViewModelBase
    {
        private ParamDocumentModel currentParamDoc;
        public ParameterDocumentViewModel()
        {
            // The factory is initialised here, before any lookup by parameter Id can be made.
            ParamDocumentFactory.Instance.Init();
            this.CurrentParamDoc = new ParamDocumentModel();
        }
        public ParamDocumentModel CurrentParamDoc
        {
            get { return currentParamDoc; }
            set
            {
                // Assigning the same model again raises no change notification.
                if (currentParamDoc != value)
                {
                    this.currentParamDoc = value;
                    this.RaisePropertyChanged("CurrentParamDoc");
                }
            }
        }

        #region 设置当前需要说明的参数

        /// <summary>
        /// A null parameter shows a blank document. IXSANIX products use the plain texts; every other
        /// product type prefers the Lorbeno variants.
        /// </summary>
        public void SetCurrentParamDoc(ParamBase paramBase, string modelNumber = null)
        {
            if (paramBase == null)
            {
                CurrentParamDoc = new ParamDocumentModel();
                return;
            }
            if (ModelNumberAdapter.Instance.GetModelNumber_ProductType(modelNumber) == ProductType.IXSANIX)
            {
                this.SetIxsanixParamDoc(paramBase);
            }
            else
            {
                this.SetLorbenoParamDoc(paramBase);
            }
        }

        private void SetIxsanixParamDoc(ParamBase paramBase)
        {
            var paramDoc = ParamDocumentFactory.Instance.GetParamDocumentByParamId(paramBase.Id);
            // With no document for this Id, a fresh model replaces the current one and a new,
            // empty ParamDocument is read below. No text from the previous parameter carries over,
            // and the copies need no null checks.
            if (paramDoc == null)
            {
                this.CurrentParamDoc = new ParamDocumentModel();
                paramDoc = new global::WELRITO.Data.ParamDocument.ParamDocument();
            }
            // Any language other than English reads the CN fields.
            if (LanguageSetting.CurrentLanguage == Language.English)
            {
                CurrentParamDoc.ParamName = paramBase.AliasEn;
                CurrentParamDoc.ParamDesc = paramDoc.DescriptionEN;
                CurrentParamDoc.ParamDeclare = paramDoc.DeclareEN;
                CurrentParamDoc.ParamId = paramBase.Id.ToString();
                CurrentParamDoc.ParamNotice = paramDoc.NoticeEN;
            }
            else
            {
                CurrentParamDoc.ParamName = paramBase.AliasCn;
                CurrentParamDoc.ParamDesc = paramDoc.DescriptionCN;
                CurrentParamDoc.ParamDeclare = paramDoc.DeclareCN;
                CurrentParamDoc.ParamId = paramBase.Id.ToString();
                CurrentParamDoc.ParamNotice = paramDoc.NoticeCN;
            }
            // Without a default value the field is set to an empty string rather than left alone,
            // because a reused model may still hold the previous parameter's default.
            if (paramBase.HadDefaultValue)
            {
                this.CurrentParamDoc.ParamDefaultValue = WELRITO.Data.Helpers.ParamBaseHelper.GetDefaultUiValueByRamValue(paramBase);
            }
            else
            {
                this.CurrentParamDoc.ParamDefaultValue = string.Empty;
            }
            CurrentParamDoc.ParamValueRange = WELRITO.Data.Helpers.ParamBaseHelper.GetParamValueRangeDescription(paramBase);
        }

        private void SetLorbenoParamDoc(ParamBase paramBase)
        {
            var paramDoc = ParamDocumentFactory.Instance.GetParamDocumentByParamId(paramBase.Id);
            // Unlike the IXSANIX path, the model is kept here. The three texts are blanked because
            // the language branches below assign them only when a document exists.
            if (paramDoc == null)
            {
                this.CurrentParamDoc.ParamDesc = string.Empty;
                this.CurrentParamDoc.ParamDeclare = string.Empty;
                this.CurrentParamDoc.ParamNotice = string.Empty;
            }
            if (LanguageSetting.CurrentLanguage == Language.English)
            {
                CurrentParamDoc.ParamName = paramBase.AliasEn;
                CurrentParamDoc.ParamId = paramBase.Id.ToString();
                // Name and Id are written even when no document exists; only the three texts
                // depend on it.
                if (paramDoc != null)
                {
                    // The Lorbeno text wins unless it is null or whitespace; a DescriptionENLorbeno of
                    // "  " falls back to DescriptionEN.
                    CurrentParamDoc.ParamDesc = string.IsNullOrWhiteSpace(paramDoc.DescriptionENLorbeno)
                                                    ? paramDoc.DescriptionEN
                                                    : paramDoc.DescriptionENLorbeno;
                    CurrentParamDoc.ParamDeclare = string.IsNullOrWhiteSpace(paramDoc.DeclareENLorbeno)
                                                       ? paramDoc.DeclareEN
                                                       : paramDoc.DeclareENLorbeno;
                    CurrentParamDoc.ParamNotice = string.IsNullOrWhiteSpace(paramDoc.NoticeENLorbeno)
                                                      ? paramDoc.NoticeEN
                                                      : paramDoc.NoticeENLorbeno;
                }
            }
            else
            {
                CurrentParamDoc.ParamName = paramBase.AliasCn;
                CurrentParamDoc.ParamId = paramBase.Id.ToString();
                if (paramDoc != null)
                {
                    // Chinese texts follow the same rule: the Lorbeno text unless it is null or
                    // whitespace, otherwise the plain CN text.
                    CurrentParamDoc.ParamDesc = string.IsNullOrWhiteSpace(paramDoc.DescriptionCNLorbeno)
                                                    ? paramDoc.DescriptionCN
                                                    : paramDoc.DescriptionCNLorbeno;
                    CurrentParamDoc.ParamDeclare = string.IsNullOrWhiteSpace(paramDoc.DeclareCNLorbeno)
                                                       ? paramDoc.DeclareCN
                                                       : paramDoc.DeclareCNLorbeno;
                    CurrentParamDoc.ParamNotice = string.IsNullOrWhiteSpace(paramDoc.NoticeCNLorbeno)
                                                      ? paramDoc.NoticeCN
                                                      : paramDoc.NoticeCNLorbeno;
                }
            }
            if (paramBase.HadDefaultValue)
            {
                // Only this path can show DefaultValue as stored. Every other parameter with a
                // default goes through GetDefaultUiValueByRamValue, as on the IXSANIX path.
                if (this.IsSamValueToShow(paramBase))
                {
                    this.CurrentParamDoc.ParamDefaultValue = paramBase.DefaultValue;
                }
                else
                {
                    this.CurrentParamDoc.ParamDefaultValue = WELRITO.Data.Helpers.ParamBaseHelper.GetDefaultUiValueByRamValue(paramBase);
                }
            }
            else
            {
                this.CurrentParamDoc.ParamDefaultValue = string.Empty;
            }
            // Recomputed on every call, so the range always matches the parameter just set.
            CurrentParamDoc.ParamValueRange = WELRITO.Data.Helpers.ParamBaseHelper.GetParamValueRangeDescription(paramBase);
        }

        /// <summary>
        /// 判断是否直接显示参数值
        /// </summary>
        private bool IsSamValueToShow(ParamBase param)
        {
            // True for exactly two parameter Ids, and then only when the UI type is Value or
            // Dictionary. For example, Id 4190 with ParamUiType.Value gives true, while the same
            // Id with any other UI type, or any other Id, gives false.
            if ((param.Id == 4190) || (param.Id == 4258))
            {
                if ((param.UiType == ParamUiType.Value) || (param.UiType == ParamUiType.Dictionary))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
