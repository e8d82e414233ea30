/*
 * Copies one source group straight into the business data. It finds the first file group whose
 * alias is in the alias list for the file's language and turns each of that group's parameters
 * into a name and value pair on the destination group. The destination is hidden when the source
 * group is hidden or none of its parameters is displayed. When no destination alias is set, the
 * source group's alias is stored in it, and that value stays on this map for later calls.
 */
using WELRITO.FileDataDefine;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using System.Linq;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 参数组直接拷贝映射
    /// </summary>
    public class DirectParamGroupMap : ParamGroupMapBase
    {
        public override void MapParamData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            //------------------------------------数据有效性检查------------------------------------
            if (null == fileData || null == businessData)
            {
                return;
            }

            if (null == fileData.Groups || !fileData.Groups.Any())
            {
                return;
            }

            //根据映射获取单个数据源
            GroupData sourceGroup = null;
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                if (this.AliasCn != null && this.AliasCn.Any())
                {
                    sourceGroup = fileData.Groups.FirstOrDefault(p => this.AliasCn.Contains(p.Alias));

                    // DestAliasCn is filled only while it is null, so an alias set beforehand or
                    // by an earlier call is kept.
                    if (null == DestAliasCn && null != sourceGroup)
                    {
                        DestAliasCn = sourceGroup.Alias;
                    }
                }
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                if (this.AliasEn != null && this.AliasEn.Any())
                {
                    sourceGroup = fileData.Groups.FirstOrDefault(p => this.AliasEn.Contains(p.Alias));

                    if (null == DestAliasEn && null != sourceGroup)
                    {
                        DestAliasEn = sourceGroup.Alias;
                    }
                }
            }

            // When nothing matches, including a language other than Chinese or English, the method
            // returns before any destination group is obtained.
            if (null == sourceGroup)
            {
                return;
            }

            //创建目标参数
            ParamGroupInformation destGroup = base.GetOrCreatGroupInformation(businessData, fileData.LanguageType);

            //参数值映射
            foreach (var srcParamItem in sourceGroup.Params)
            {
                // Each source parameter becomes a new entry with its alias as name and its display
                // value as value. Parameters hidden in the source are still copied.
                ParamInformation disParam = new ParamInformation();
                disParam.Name = srcParamItem.Alias;
                disParam.Value = srcParamItem.DisplayValue;

                destGroup.ParamsData.Add(disParam);
            }

            //是否显示
            if (null != sourceGroup && !sourceGroup.Display)
            {
                destGroup.Display = false;
                return;
            }
            else if(!sourceGroup.Params.Any(p => p.Display))
            {
                destGroup.Display = false;
            }
        }
    }
}
