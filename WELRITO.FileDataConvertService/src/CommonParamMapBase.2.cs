/*
 * Base for maps that write one named parameter into a destination parameter group. It holds the
 * filter list, the optional source map and the template-copy switch. It also provides the shared
 * steps derived maps use: finding or creating the destination parameter by the language's
 * destination alias, and copying the matching template parameter's UiValue into it.
 */
using log4net;
using WELRITO.ErrorService;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using WELRITO.DataMapService;
using System.Xml.Serialization;
using WELRITO.Base;
using LanguageType = WELRITO.FileDataDefine.LanguageType;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 物理参数映射基类
    /// </summary>
    public abstract class CommonParamMapBase : ParamMapBase
    {
        public abstract void MapParamData(FileData fileData, FileBusinessData businessData, TemplateBase template, ParamGroupInformation destGroupInfo);
        
        /// <summary>
        /// In XML, each filter is stored as a ParamFilterItem element declared as
        /// CommonParamFilterBase.
        /// </summary>
        [XmlArrayItem(ElementName = "ParamFilterItem", Type = typeof(CommonParamFilterBase))]
        public List<CommonParamFilterBase> ParamFilterItems { get; set; }
        public SourceBase SourceMap { get; set; }

        public bool NeedCopyFromTemplate { get; set; }

        #region SolveBusinessData
        /// <summary>
        /// 获取直属组参数，没有则创建
        /// </summary> 
        protected ParamInformation GetOrCreatParamInformation(ParamGroupInformation destGroupInfo,LanguageType languageType)
        {
            // Returns null for a null group or for a language that is neither CN nor EN. An
            // existing parameter with the alias as Name is reused, the first one if there are
            // several, so repeated calls never add duplicates. Otherwise a new parameter with that
            // Name is appended to ParamsData.
            if (destGroupInfo == null)
            {
                return null;
            }
            ParamInformation destParam = null;

            //查找目标参数有则不创建
            if (languageType == LanguageType.CN)
            {
                destParam = destGroupInfo.ParamsData.FirstOrDefault(p => this.DestAliasCn == p.Name);
                if (destParam == null)
                {
                    destParam = new ParamInformation();
                    destParam.Name = this.DestAliasCn;
                    destGroupInfo.ParamsData.Add(destParam);
                }
            }
            else if (LanguageType.EN == languageType)
            {
                destParam = destGroupInfo.ParamsData.FirstOrDefault(p => this.DestAliasEn == p.Name);
                if (destParam == null)
                {
                    destParam = new ParamInformation();
                    destParam.Name = this.DestAliasEn;
                    destGroupInfo.ParamsData.Add(destParam);
                }
            }
            return destParam;
        }


        /// <summary>
        /// The destination parameter is created before the template lookup, so it stays in the
        /// group with its old or empty value when the template has no matching parameter.
        /// </summary>
        protected void CopyTemplateParamValue(TemplateBase template, ParamGroupInformation destGroupInfo, LanguageType languageType)
        {
            ParamInformation destParam = GetOrCreatParamInformation(destGroupInfo, languageType);
            if (destParam == null)
            {
                return;
            }
            ParamBase templateParam = GetTemplateParam(template, languageType);
            if (templateParam == null)
            {
                return;
            }
            destParam.Value = templateParam.UiValue;
        }

        /// <summary>
        /// Reloads the template's alias data on each call and maps the file language to the
        /// alias-map language, with EN as the default. A null id from GetParamId returns null
        /// without calling the template.
        /// </summary>
        protected ParamBase GetTemplateParam(TemplateBase template, LanguageType languageType)
        {
            AliasMapHelper.Instance.LoadTemplateAliasData(template);
            string name = DestAliasEn;
            WELRITO.DataMapService.LanguageType alLanguageType = WELRITO.DataMapService.LanguageType.EN;
            if (languageType == WELRITO.FileDataDefine.LanguageType.CN)
            {
                name = DestAliasCn;
                alLanguageType = WELRITO.DataMapService.LanguageType.CN;
            }
            int? paramId = AliasMapHelper.Instance.GetParamId(name, alLanguageType, TemplateType.NoType);
            if (!paramId.HasValue)
            {
                return null;
            }
            return template.GetParamBase(paramId.Value);
        }


        #endregion
    }
}
