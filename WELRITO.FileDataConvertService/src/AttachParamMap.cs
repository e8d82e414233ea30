/*
 * Fills attached parameters of a destination table, which are the parameters stored in its
 * AttachParams groups. A shared base method looks up or creates the target attached parameter by
 * the destination alias of the file's language. One derived map writes a configured constant into
 * it. The other reads a value from the table's rows by matching a locating column against a
 * configured value, and falls back to a default. Neither map consults filters, a template or a
 * source map.
 */
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.FileDataConvertService
{
    public abstract class AttachParamMapBase : ParamMapBase
    {
        public abstract void MapAttachParamData(FileData fileData, TableData tableData, TableInformation destTableInfo);

        /// <summary>
        /// Returns null when the table is missing or when the destination alias for Chinese or
        /// English is empty. When AttachParams is null or empty, one group with an empty name is
        /// appended and a new parameter is created in it without searching. Otherwise the parameter
        /// is searched by name in AttachParamInformations, and a missing one is added to the first
        /// attach group, so every parameter created here lands in the first group.
        /// </summary>
        protected ParamInformation GetOrCreatAttachParamInformation(TableInformation destTableInfo, LanguageType LanguageType)
        {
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

            //创建参数
            ParamInformation attachParam = null;
            //目的里查询或新建附加参数
            if (destTableInfo.AttachParams == null || !destTableInfo.AttachParams.Any())
            {
                if (destTableInfo.AttachParams == null)
                {
                    destTableInfo.AttachParams = new List<ParamGroupInformation>();
                }
                ParamGroupInformation group = new ParamGroupInformation();
                group.GroupName = string.Empty;
                destTableInfo.AttachParams.Add(group);

                attachParam = new ParamInformation();
                if (LanguageType == LanguageType.Chinese)
                {
                    attachParam.Name = DestAliasCn;
                }
                else if (LanguageType.English == LanguageType)
                {
                    attachParam.Name = DestAliasEn;
                }
                group.ParamsData.Add(attachParam);
            }
            else
            {
                if (LanguageType == LanguageType.Chinese)
                {
                    attachParam = destTableInfo.AttachParamInformations.FirstOrDefault(p => DestAliasCn == p.Name);
                    if (attachParam == null)
                    {
                        attachParam = new ParamInformation();
                        attachParam.Name = DestAliasCn;
                        destTableInfo.AttachParams.FirstOrDefault().ParamsData.Add(attachParam);
                    }
                }
                else if (LanguageType.English == LanguageType)
                {
                    attachParam = destTableInfo.AttachParamInformations.FirstOrDefault(p => DestAliasEn == p.Name);
                    if (attachParam == null)
                    {
                        attachParam = new ParamInformation();
                        attachParam.Name = DestAliasEn;
                        destTableInfo.AttachParams.FirstOrDefault().ParamsData.Add(attachParam);
                    }
                }
            }
            // For a language other than Chinese or English, the search branch returns null, while
            // the empty-AttachParams branch returns a new parameter with no Name.
            return attachParam;
        }
    }

    /// <summary>
    /// 添加附加参数，文件数据Alias无效
    /// </summary>
    public class AddAttachParamMap : AttachParamMapBase
    {
        public string ValueCn { get; set; }

        public string ValueEn { get; set; }

        public override void MapAttachParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            // The constant is written only when the source table has at least one table-level
            // parameter; otherwise the attached parameter is not even created.
            if (tableData == null || !tableData.Params.Any() || destTableInfo == null)
            {
                return;
            }
            ParamInformation attachParam = GetOrCreatAttachParamInformation(destTableInfo, fileData.LanguageType);
            if (attachParam == null)
            {
                return;
            }
            // Languages other than Chinese and English leave the value untouched.
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                attachParam.Value = ValueCn;
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                attachParam.Value = ValueEn;
            }
        }
    }

    /// <summary>
    /// 表中对应附加参数
    /// </summary>
    public class AttachParamFromRowParamMap : AttachParamMapBase
    {
        /// <summary>
        /// 定位参数DisplayNameCN
        /// </summary>
        public List<string> OrientateParamAliasCn { get; set; }

        /// <summary>
        /// 定位参数DisplayNameEN
        /// </summary>
        public List<string> OrientateParamAliasEn { get; set; }
        /// <summary>
        /// 定位参数配置值CN
        /// </summary>
        public string OrientateValueCn { get; set; }

        /// <summary>
        /// 定位参数配置值EN
        /// </summary>
        public string OrientateValueEn { get; set; }
        /// <summary>
        /// 默认值CN
        /// </summary>
        public string DefaultValueCn { get; set; }

        /// <summary>
        /// 默认值EN
        /// </summary>
        public string DefaultValueEn { get; set; }

        /// <summary>
        /// Column positions are taken from the first row only and reused for every row, so all rows
        /// must keep the same parameter order; the first row is searched too. Example: the first
        /// row has aliases [Name, Kind, Price], AliasCn contains Price and OrientateParamAliasCn
        /// contains Kind, so the value column is 2 and the locating column is 1. The first row
        /// whose Kind cell displays exactly OrientateValueCn supplies its Price display value.
        /// </summary>
        public override void MapAttachParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            if (destTableInfo == null)
            {
                return;
            }
            // The attached parameter is created before any row lookup, so it exists and gets the
            // default value even when the table has no rows.
            ParamInformation attachParam = GetOrCreatAttachParamInformation(destTableInfo, fileData.LanguageType);
            if (attachParam == null)
            {
                return;
            }
            //根据语言区分出当前的别名
            List<string> sourceValueParamAlias = null;
            List<string> sourceOrientateParamAlias = null;
            string orientateValue = null;
            string defaultValue = null;
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                sourceValueParamAlias = AliasCn;
                sourceOrientateParamAlias = OrientateParamAliasCn;
                orientateValue = OrientateValueCn;
                defaultValue = DefaultValueCn;
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                sourceValueParamAlias = AliasEn;
                sourceOrientateParamAlias = OrientateParamAliasEn;
                orientateValue = OrientateValueEn;
                defaultValue = DefaultValueEn;
            }
            if (tableData == null || tableData.Rows == null || !tableData.Rows.Any())
            {
                attachParam.Value = defaultValue;
                return;
            }
            //在第一行找到源值参数
            List<ParamData> firstRowParams = tableData.Rows.FirstOrDefault();
            //值参数
            var srcValueParams = firstRowParams.FirstOrDefault(p => sourceValueParamAlias.Contains(p.Alias));
            //定位参数
            var orientateValueParams = firstRowParams.FirstOrDefault(p => sourceOrientateParamAlias.Contains(p.Alias));
            // If either alias is missing from the first row, the default value is written instead
            // of scanning.
            if (srcValueParams == null || orientateValueParams == null)
            {
                attachParam.Value = defaultValue;
                return;
            }

            //寻找在第几列
            int srcValueColum = firstRowParams.IndexOf(srcValueParams);
            int orientateValueColum = firstRowParams.IndexOf(orientateValueParams);
            bool findValue = false;
            //遍历寻找包含的行
            foreach (var specifiedRow in tableData.Rows)
            {
                // This is exact, case-sensitive string equality on DisplayValue, and the first
                // matching row wins, so later duplicates are ignored.
                if (specifiedRow[orientateValueColum].DisplayValue == orientateValue//找到值
                    )
                {
                    //找到行
                    attachParam.Value = specifiedRow[srcValueColum].DisplayValue;
                    findValue = true;
                    break;
                }
            }
            //没有找到用默认值
            if (!findValue)
            {
                attachParam.Value = defaultValue;
            }
        }


    }
}
