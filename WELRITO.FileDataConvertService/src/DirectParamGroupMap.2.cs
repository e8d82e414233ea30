/*
 * Copies a whole parameter group from the file into the business data, using the file group that
 * matches the current language's aliases. Each file parameter becomes a business parameter whose
 * name is the alias and whose value is the display value. The business group is hidden when the
 * file group is hidden or has no visible parameter.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;
using System.Linq;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 直接映射的属性组映射类
    /// </summary>
    public class DirectParamGroupMap : ParamGroupMapBase
    {
        /// <summary>
        /// 映射属性组数据
        /// </summary>
        /// <param name="fileData">文件数据</param>
        /// <param name="businessData">业务数据</param>
        public override void MapParamData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            // Without file or business data there is nowhere to read from or write to.
            if (fileData == null
                || businessData == null)
            {
                return;
            }

            // A file with no groups leaves the business data unchanged.
            if (fileData.Groups == null || !fileData.Groups.Any())
            {
                return;
            }

            GroupData fileParamGroup = null;

            if (fileData.LanguageType == LanguageType.Chinese)
            {
                if (this.AliasCn != null && this.AliasCn.Any())
                {
                    fileParamGroup = fileData.Groups.FirstOrDefault(p => this.AliasCn.Contains(p.Alias));

                    // When no destination alias is configured, the first matching group's alias is
                    // stored on this map instance. It stays set for later calls, even ones with
                    // different files.
                    if (this.DestAliasCn == null && fileParamGroup != null)
                    {
                        this.DestAliasCn = fileParamGroup.Alias;
                    }
                }
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                if (this.AliasEn != null && this.AliasEn.Any())
                {
                    fileParamGroup = fileData.Groups.FirstOrDefault(p => this.AliasEn.Contains(p.Alias));

                    if (this.DestAliasEn == null && fileParamGroup != null)
                    {
                        this.DestAliasEn = fileParamGroup.Alias;
                    }
                }
            }

            // Without a match, including for a language that is neither Chinese nor English, no
            // group is created or changed.
            if (fileParamGroup == null)
            {
                return;
            }
            
            //获取属性分组
            var paramGroup = GetOrCreatGroupInformation(businessData, fileData.LanguageType);

            //遍历参数，设置业务数据
            foreach (var param in fileParamGroup.Params)
            {
                var paramData = new ParamInformation();

                paramData.Name = param.Alias;
                paramData.Value = param.DisplayValue;

                // Parameters are appended without a check for existing names, so mapping the same
                // group twice adds duplicates.
                paramGroup.ParamsData.Add(paramData);
            }

            if (fileParamGroup != null && !fileParamGroup.Display)
            {
                paramGroup.Display = false;
            }
            else
            {
                // A group shown in the file but with no displayed parameter is hidden as well.
                if (!fileParamGroup.Params.Any(p => p.Display))
                {
                    paramGroup.Display = false;
                }
            }
        }
    }
}
