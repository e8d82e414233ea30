/*
 * Builds one business parameter group and lets each configured CommonParamGroupMap item fill it in
 * order. After that, it looks for the matching group in the file by language alias. If that group
 * is hidden, or has no visible parameter, the business group is marked as not displayed.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 公共的属性组映射类
    /// </summary>
    /// <remarks>
    /// 统一处理映射相关的流程，正对不同的属性，设置不同的映射处理接口
    /// </remarks>
    public class CommonParamGroupMap : ParamGroupMapBase
    {
        /// <summary>
        /// 公共属性映射项
        /// </summary>
        [XmlArrayItemAttribute(ElementName = "CommonParamMapItem", Type = typeof(CommonParamMapBase))]
        public List<CommonParamMapBase> CommonParamMapItems { get; set; }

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
            
            // 获取属性分组
            var paramGroup = GetOrCreatGroupInformation(businessData, fileData.LanguageType);

            //遍历参数，设置业务数据
            foreach (var paramMapItem in this.CommonParamMapItems)
            {
                // Every item writes into the same group object, so the items run in list order and
                // later items see what earlier items added.
                paramMapItem.MapParamData(fileData, businessData, template, paramGroup);
            }
            
            // 判断文件数据中是否存在属性组，如果不存在，则根据规则判断是否设置为不显示
            var fileParamGroup = fileData.Groups.FirstOrDefault(p => (fileData.LanguageType == LanguageType.Chinese
                                                                   && this.AliasCn != null && this.AliasCn.Contains(p.Alias))
                                                                 || (LanguageType.English == fileData.LanguageType 
                                                                   && this.AliasEn != null && this.AliasEn.Contains(p.Alias)));
            // When the file has no matching group, Display is left as it is; items mapped above
            // are kept.
            if (fileParamGroup == null)
            {
                return;
            }

            // The business group is hidden when the file group is hidden, or when it has no
            // parameters or none of them is displayed.
            if (!fileParamGroup.Display)
            {
                paramGroup.Display = false;
            }
            else
            {
                if (fileParamGroup.Params == null 
                    || !fileParamGroup.Params.Any(p=>p.Display))
                {
                    paramGroup.Display = false;
                }
            }
        }
    }
}
