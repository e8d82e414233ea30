/*
 * Maps one ordinary parameter from the file data into a destination parameter group. The source
 * parameter is found by group and parameter aliases in both languages. When the source is missing
 * or filtered, the destination can take the template's value instead. In each path that creates
 * the destination parameter, the source map runs on it last.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 普通物理参数映射
    /// </summary>
    public class CommonParamMap:CommonParamMapBase
    {
        /// <summary>
        /// 根组参数DisplayNameCN
        /// <b>该项目转换文件时无作用</b>
        /// </summary> 
        public string GroupAliasCn { get; set; }

        /// <summary>
        /// 根组参数DisplayNameEN
        /// <b>该项目转换文件时无作用</b>
        /// </summary> 
        public string GroupAliasEn { get; set; }

        public override void MapParamData(FileData fileData, FileBusinessData businessData, TemplateBase template, ParamGroupInformation destGroupInfo)
        {
            if (fileData==null)
            {
                return;
            }

            ParamData sourceParam = InstanceBase<FileDataHelper>.Instance.GetParam(fileData, GroupAliasEn, GroupAliasCn, AliasEn, AliasCn);
            
            //拷贝模板参数
            if (sourceParam == null && this.NeedCopyFromTemplate)
            {
                // Template copying applies here only when the file lacks the parameter; a present
                // source parameter always goes through the filters first.
                CopyTemplateParamValue(template, destGroupInfo, fileData.LanguageType);
                if (this.SourceMap != null)
                {
                    this.SourceMap.MapSourceParamData(fileData,GetOrCreatParamInformation(destGroupInfo,fileData.LanguageType));
                }
                return;
            }

            //再过滤
            if (this.ParamFilterItems != null && ParamFilterItems.Exists(p => p.ParamBeFiltered(fileData, businessData, template, sourceParam)))
            {
                // A filtered parameter is created only when template copying is on; otherwise the
                // destination group is left unchanged.
                if (this.NeedCopyFromTemplate)
                {
                    CopyTemplateParamValue(template, destGroupInfo, fileData.LanguageType);
                    if (this.SourceMap != null)
                    {
                        this.SourceMap.MapSourceParamData(fileData, GetOrCreatParamInformation(destGroupInfo, fileData.LanguageType));
                    }
                }
                return;
            }

            //一定要在参数有被创建出来后"被过滤"条件即时生效
            ParamInformation destParam = GetOrCreatParamInformation(destGroupInfo, fileData.LanguageType);
            if (destParam == null)
            {
                return;
            }
            // With no source parameter and no template copy, only the source map can supply a
            // value.
            if (sourceParam == null)
            {
                if (this.SourceMap != null)
                {
                    this.SourceMap.MapSourceParamData(fileData, destParam);
                }
                return;
            }
            
            // When a value map is set, it translates the display value for the file's language,
            // and the source map then runs on the already filled parameter.
            destParam.Display = sourceParam.Display;
            if (ParamValueMap == null)
            {
                destParam.Value = sourceParam.DisplayValue;
            }
            else
            {
                destParam.Value = ParamValueMap.GetParamValue(sourceParam.DisplayValue, fileData.LanguageType);
            }
            if (this.SourceMap != null)
            {
                this.SourceMap.MapSourceParamData(fileData, destParam);
            }
            
        }

        
    }
}
