/*
 * Sets one attached parameter of a destination table to a fixed text, picking ValueCn or ValueEn
 * by the file data's language. The parameter comes from GetOrCreatAttachParamInformation in the
 * base class. The method returns without a write when the source table data is null or has no
 * parameters, when the destination table is null, or when no parameter comes back.
 */
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 添加附属参数
    /// </summary>
    public class AddAttachParamMap : AttachParamMapBase
    {
        /// <summary>
        /// 中文值
        /// </summary>
        public string ValueCn { get; set; }

        /// <summary>
        /// 英文值
        /// </summary>
        public string ValueEn { get; set; }

        public override void MapAttachParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            if (null == tableData || !tableData.Params.Any() || null == destTableInfo)
            {
                return;
            }

            ParamInformation destParam = GetOrCreatAttachParamInformation(destTableInfo, fileData.LanguageType);
            //如果没有创建成功，返回
            if (null == destParam)
            {
                return;
            }

            // Only Chinese and English are handled. For any other language the parameter keeps
            // whatever value it already had.
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                destParam.Value = ValueCn;
                return;
            }
            if (LanguageType.English == fileData.LanguageType)
            {
                destParam.Value = ValueEn;
            }
        }
    }
}
