/*
 * Writes a fixed, per-language value into a named parameter of a destination parameter group and
 * ignores any parameter in the file data. When template copying is on, it replaces every other
 * step. Otherwise the filters run first, and then either the source map or the ValueCn/ValueEn
 * constant fills the created parameter.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 添加参数，文件数据Alias无效
    /// </summary>  
    public class AddCommonParamMap : CommonParamMapBase
    {
        public string ValueCn { get; set; }
        public string ValueEn { get; set; }

        public override void MapParamData(FileData fileData, FileBusinessData businessData, TemplateBase template, ParamGroupInformation destGroupInfo)
        {
            if (fileData == null)
            {
                return;
            }
            //拷贝模板参数
            if (NeedCopyFromTemplate)
            {
                // With template copying on, the filters are never consulted and the constants are
                // never written; the source map still runs on the copied parameter.
                CopyTemplateParamValue(template, destGroupInfo, fileData.LanguageType);
                if (this.SourceMap != null)
                {
                    this.SourceMap.MapSourceParamData(fileData, GetOrCreatParamInformation(destGroupInfo, fileData.LanguageType));
                }
                return;
            }

            //再过滤
            if (ParamFilterItems != null && ParamFilterItems.Exists(p => p.ParamBeFiltered(fileData, businessData, template)))
            {
                // Filters receive no source parameter here, so a CommonParamFilter can only test
                // business or template values, and it keeps the parameter when neither exists.
                return;
            }

            ParamInformation destParam = GetOrCreatParamInformation(destGroupInfo, fileData.LanguageType);
            if (destParam == null)
            {
                return;
            }
            // A configured source map takes precedence over ValueCn/ValueEn, which are then not
            // written at all.
            if (this.SourceMap != null)
            {
                SourceMap.MapSourceParamData(fileData, destParam);
                return;
            }

            // Every language other than Chinese receives ValueEn.
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                destParam.Value = ValueCn;
            }
            else
            {
                destParam.Value=ValueEn;
            }
        }

        

       
    }
}
