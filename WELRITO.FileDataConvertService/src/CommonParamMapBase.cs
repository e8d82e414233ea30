/*
 * Defines the base class for mappers that fill one named parameter in a destination parameter
 * group. Besides MapParamData for subclasses, it offers helpers that work together.
 * GetOrCreatParamInformation finds or adds the destination entry for the language.
 * GetTemplateParam resolves the same destination alias to a template parameter through the shared
 * AliasMapHelper. CopyTemplateParamValue chains the two to copy the template's UI value into the
 * group. ParamFilterItems, SourceMap and NeedCopyFromTemplate are settable configuration, read
 * from XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;
using System.Xml.Serialization;
using LanguageType = WELRITO.FileDataDefine.LanguageType;

namespace WELRITO.FileDataConvertService
{
    public abstract class CommonParamMapBase : ParamMapBase
    {
        public abstract void MapParamData(FileData fileData, FileBusinessData businessData, TemplateBase template, ParamGroupInformation destGroupInfo);

        /// <summary>
        /// When serialized, each entry is written as a ParamFilterItem element of type
        /// CommonParamFilterBase.
        /// </summary>
        [XmlArrayItem(ElementName = "ParamFilterItem", Type = typeof(CommonParamFilterBase))]
        public List<CommonParamFilterBase> ParamFilterItems { get; set; }

        /// <summary>
        /// 数据来源模式
        /// </summary>
        public SourceBase SourceMap { get; set; }

        public bool NeedCopyFromTemplate { get; set; }

        #region Functions
        /// <summary>
        /// 获取目标参数信息
        /// </summary>
        /// <param name="destGroupInfo">目标参数组信息</param>
        /// <param name="languageType">语言类型</param>
        protected ParamInformation GetOrCreatParamInformation(ParamGroupInformation destGroupInfo,LanguageType languageType)
        {
            // A null group yields null, so callers can stop without a separate check.
            if (destGroupInfo == null)
            {
                return null;
            }
            ParamInformation destParamInfo = null;
            // Lookup is by the exact Name for the language's destination alias. Any language other
            // than Chinese or English returns null and leaves the group unchanged.
            if (languageType == LanguageType.Chinese)
            {
                destParamInfo = destGroupInfo.ParamsData.FirstOrDefault(p => DestAliasCn == p.Name);
                if (destParamInfo == null)
                {
                    destParamInfo = new ParamInformation();
                    destParamInfo.Name = DestAliasCn;
                    destGroupInfo.ParamsData.Add(destParamInfo);
                }
            }
            else if (languageType == LanguageType.English)
            {
                destParamInfo = destGroupInfo.ParamsData.FirstOrDefault(p => DestAliasEn == p.Name);
                if (destParamInfo == null)
                {
                    destParamInfo = new ParamInformation();
                    destParamInfo.Name = DestAliasEn;
                    destGroupInfo.ParamsData.Add(destParamInfo);
                }
            }
            return destParamInfo;
        }

        /// <summary>
        /// 从模板获取参数值
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="destGroupInfo">目标参数组</param>
        /// <param name="languageType">语言类型</param>
        protected void CopyTemplateParamValue(TemplateBase template, ParamGroupInformation destGroupInfo, LanguageType languageType)
        {
            // The destination entry is created before the template is consulted. If the template
            // has no matching parameter, the group still gains an entry with an unset Value.
            ParamInformation destParamInfo = GetOrCreatParamInformation(destGroupInfo, languageType);
            if (destParamInfo == null)
            {
                return;
            }
            ParamBase templateParam = GetTemplateParam(template, languageType);
            if (destParamInfo == null || templateParam == null)
            {
                return;
            }
            destParamInfo.Value = templateParam.UiValue;
        }

        /// <summary>
        /// 获取模板参数
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="languageType">语言类型</param>
        protected ParamBase GetTemplateParam(TemplateBase template, LanguageType languageType)
        {
            // The template's aliases are loaded into the singleton AliasMapHelper first, so the id
            // lookup below can see them.
            AliasMapHelper.Instance.LoadTemplateAliasData(template);
            // English is the default; any language that is not Chinese uses the English alias and
            // the English alias map.
            string DestAlias = DestAliasEn;
            DataMapService.LanguageType dataMapLanguageType = DataMapService.LanguageType.English;
            if (languageType == LanguageType.Chinese)
            {
                DestAlias = DestAliasCn;
                dataMapLanguageType = DataMapService.LanguageType.Chinese;
            }
            // Looks up the parameter id for the alias with TemplateType.None. If no id is found,
            // the result is null and the template is never queried.
            int? paramUuid = AliasMapHelper.Instance.GetParamId(DestAlias, dataMapLanguageType, TemplateType.None);
            if (!paramUuid.HasValue)
            {
                return null;
            }
            return template.GetParamBase(paramUuid.Value);
        }
        #endregion
    }
}
