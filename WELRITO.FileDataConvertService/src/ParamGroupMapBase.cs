/*
 * Base for maps that write into a named group on a named parameter page of the business data.
 * GetOrCreatGroupInformation finds the page by the language's page alias and the group inside it
 * by the language's destination alias, adding either when absent, so repeated calls with the same
 * aliases return the same group object.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;
using System.Linq;
namespace WELRITO.FileDataConvertService
{
    public abstract class ParamGroupMapBase : MapBase
    {
        public string DestPageAliasCn { get; set; }
        public string DestPageAliasEn { get; set; }

        public abstract void MapParamData(FileData fileData, FileBusinessData businessData, TemplateBase template);

        protected ParamGroupInformation GetOrCreatGroupInformation(FileBusinessData businessData, LanguageType LanguageType)
        {
            if (businessData == null)
            {
                return null;
            }

            // The page list is created on demand, so callers can pass business data that has never
            // held pages.
            if (businessData.ParamPagesData == null)
            {
                businessData.ParamPagesData = new System.Collections.Generic.List<ParamPageInformation>();
            }

            ParamPageInformation paramPage = null;
            if (LanguageType == LanguageType.Chinese)
            {
                // Page names are compared exactly; a missing page is appended with the alias as
                // its name, so the next call finds it.
                paramPage = businessData.ParamPagesData.FirstOrDefault(p => DestPageAliasCn == p.PageName);
                if (paramPage == null)
                {
                    paramPage = new ParamPageInformation();
                    paramPage.PageName = DestPageAliasCn;
                    businessData.ParamPagesData.Add(paramPage);
                }
            }
            else if (LanguageType.English == LanguageType)
            {
                paramPage = businessData.ParamPagesData.FirstOrDefault(p => DestPageAliasEn == p.PageName);
                if (paramPage == null)
                {
                    paramPage = new ParamPageInformation();
                    paramPage.PageName = DestPageAliasEn;
                    businessData.ParamPagesData.Add(paramPage);
                }
            }

            ParamGroupInformation destGroupInfo = null;
            if (LanguageType == LanguageType.Chinese)
            {
                // GroupData is searched and appended to but never allocated here, so it must
                // already be non-null on every page, including newly created ones.
                destGroupInfo = paramPage.GroupData.FirstOrDefault(p => DestAliasCn == p.GroupName);
                if (destGroupInfo == null)
                {
                    destGroupInfo = new ParamGroupInformation();
                    destGroupInfo.GroupName = DestAliasCn;
                    paramPage.GroupData.Add(destGroupInfo);
                }
            }
            else if (LanguageType.English == LanguageType)
            {
                destGroupInfo = paramPage.GroupData.FirstOrDefault(p => DestAliasEn == p.GroupName);
                if (destGroupInfo == null)
                {
                    destGroupInfo = new ParamGroupInformation();
                    destGroupInfo.GroupName = DestAliasEn;
                    paramPage.GroupData.Add(destGroupInfo);
                }
            }

            return destGroupInfo;
        }
    }
}
