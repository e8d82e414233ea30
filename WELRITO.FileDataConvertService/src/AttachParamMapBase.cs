/*
 * Defines the base class for mappers that place one attached (table-level) parameter into a
 * destination table. Subclasses implement MapAttachParamData. The protected helper finds that
 * parameter by its destination alias for the file's language, or creates it. It changes
 * destTableInfo in place, adding an unnamed group or a parameter when either is missing.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;
using WELRITO.FileDataDefine;
using System.Collections.Generic;
using System.Linq;
using LanguageType = WELRITO.FileDataDefine.LanguageType;

namespace WELRITO.FileDataConvertService
{
    public abstract class AttachParamMapBase : ParamMapBase
    {
        public abstract void MapAttachParamData(FileData fileData, TableData tableData, TableInformation destTableInfo);

        /// <summary>
        /// 获取目标参数信息
        /// </summary>
        /// <param name="destTableInfo">目标表格信息</param>
        /// <param name="LanguageType">语言类型</param>
        protected ParamInformation GetOrCreatAttachParamInformation(TableInformation destTableInfo, LanguageType LanguageType)
        {
            // Returns null, and creates nothing, when there is no table, or when the alias for the
            // requested language is empty.
            if (destTableInfo == null)
            {
                return null;
            }
            if (LanguageType == LanguageType.Chinese && string.IsNullOrEmpty(DestAliasCn))
            {
                return null;
            }
            if (LanguageType.English == LanguageType && string.IsNullOrEmpty(DestAliasEn))
            {
                return null;
            }
            ParamInformation destParamInfo = null;
            // No groups yet: one group with an empty name is created, and the new parameter goes
            // into it with no lookup. A language other than Chinese or English still adds a
            // parameter here, but its Name is left unset.
            if (destTableInfo.AttachParams == null || !destTableInfo.AttachParams.Any())
            {
                if (destTableInfo.AttachParamInformations == null)
                {
                    destTableInfo.AttachParams = new List<ParamGroupInformation>();
                }
                ParamGroupInformation destParamGroupInfo = new ParamGroupInformation();
                destParamGroupInfo.GroupName = string.Empty;
                destTableInfo.AttachParams.Add(destParamGroupInfo);
                
                destParamInfo = new ParamInformation();
                if (LanguageType == LanguageType.Chinese)
                {
                    destParamInfo.Name = DestAliasCn;
                }
                else if (LanguageType.English == LanguageType)
                {
                    destParamInfo.Name = DestAliasEn;
                }
                destParamGroupInfo.ParamsData.Add(destParamInfo);
            }
            else if (LanguageType == LanguageType.Chinese)
            {
                // Existing groups: the parameter is looked up by name in AttachParamInformations.
                // A missing parameter is appended to the first group of AttachParams, which this
                // branch knows is not empty.
                destParamInfo = destTableInfo.AttachParamInformations.FirstOrDefault(p => DestAliasCn == p.Name);
                if (destParamInfo == null)
                {
                    destParamInfo = new ParamInformation();
                    destParamInfo.Name = DestAliasCn;
                    destTableInfo.AttachParams.FirstOrDefault().ParamsData.Add(destParamInfo);
                }
            }
            else if (LanguageType.English == LanguageType)
            {
                destParamInfo = destTableInfo.AttachParamInformations.FirstOrDefault(p => DestAliasEn == p.Name);
                if (destParamInfo == null)
                {
                    destParamInfo = new ParamInformation();
                    destParamInfo.Name = DestAliasEn;
                    destTableInfo.AttachParams.FirstOrDefault().ParamsData.Add(destParamInfo);
                }
            }
            // Returns null for a language other than Chinese or English when groups already exist.
            return destParamInfo;
        }
    }
}
