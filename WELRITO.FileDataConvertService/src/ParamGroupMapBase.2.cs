/*
 * Base for maps that place parameter groups into business data. Subclasses implement MapParamData,
 * and the shared helper resolves the destination page and group by their names in the data's
 * language. It creates and attaches either one when absent, so repeated calls with the same names
 * reuse the same instances.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using WELRITO.Data.BusinessData;
using WELRITO.BusinessData;
using System.Xml.Serialization;
using WELRITO.ErrorService;

namespace WELRITO.FileDataConvertService
{
    public abstract class ParamGroupMapBase : MapBase
    {
        /// <summary>
        /// Each concrete group map implements the transfer from a parsed file into the business
        /// data for its template.
        /// </summary>
        public abstract void MapParamData(FileData fileData, FileBusinessData businessData, TemplateBase template);

        /// <summary>
        /// 映射到目标 组信息 的页面名称(简体中文)
        /// </summary>
        public string DestPageAliasCn { get; set; }

        /// <summary>
        /// 映射到目标 组信息 的页面名称(英文)
        /// </summary>
        public string DestPageAliasEn { get; set; }

        /// <summary>
        /// 根据 [页名称，组名称] 获取组实例
        /// </summary>
        protected ParamGroupInformation GetOrCreatGroupInformation(FileBusinessData businessData, LanguageType LanguageType)
        {
            // A null business data gives a null group, so callers have to check the result.
            if (businessData == null)
            {
                return null;
            }

            // A missing page list is created on the business data itself, so later calls see the
            // same list.
            if (businessData.ParamPagesData == null)
            {
                businessData.ParamPagesData = new List<ParamPageInformation>();
            }

            ParamPageInformation pageInformation = null;
            if (LanguageType == LanguageType.Chinese)
            {
                // Pages are keyed by name in the data's language. A lookup that misses creates and
                // adds the page, so calls with the same DestPageAlias share one page.
                pageInformation = businessData.ParamPagesData.FirstOrDefault(p => this.DestPageAliasCn == p.PageName);
                if (pageInformation == null) // 不存在，创建后添加
                {
                    pageInformation = new ParamPageInformation();
                    pageInformation.PageName = this.DestPageAliasCn;
                    businessData.ParamPagesData.Add(pageInformation);
                }
            }
            else if (LanguageType.English == LanguageType)
            {
                pageInformation = businessData.ParamPagesData.FirstOrDefault(p => this.DestPageAliasEn == p.PageName);
                if (pageInformation == null) // 不存在，创建后添加
                {
                    pageInformation = new ParamPageInformation();
                    pageInformation.PageName = this.DestPageAliasEn;
                    businessData.ParamPagesData.Add(pageInformation);
                }
            }

            ParamGroupInformation groupInformation = null;
            if (LanguageType == LanguageType.Chinese)
            {
                // Groups are found or created inside the chosen page by the DestAlias for the
                // language, in the same way as pages.
                groupInformation = pageInformation.GroupData.FirstOrDefault(p => this.DestAliasCn == p.GroupName);
                if (groupInformation == null) // 不存在，创建后添加
                {
                    groupInformation = new ParamGroupInformation();
                    groupInformation.GroupName = this.DestAliasCn;
                    pageInformation.GroupData.Add(groupInformation);
                }
            }
            else if (LanguageType.English == LanguageType)
            {
                groupInformation = pageInformation.GroupData.FirstOrDefault(p => this.DestAliasEn == p.GroupName);
                if (groupInformation == null) // 不存在，创建后添加
                {
                    groupInformation = new ParamGroupInformation();
                    groupInformation.GroupName = this.DestAliasEn;
                    pageInformation.GroupData.Add(groupInformation);
                }
            }

            return groupInformation;
        }
    }
}
