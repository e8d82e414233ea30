/*
 * Copies ordinary parameter data into one destination parameter group. The destination group for
 * the file's language comes from the base class, and each configured item map is applied to it in
 * turn. Then the matching source group is looked up by alias, and its visibility is carried over
 * to the destination. The item maps run before the source group lookup, so the destination is
 * filled even when no source group matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 参数组普通数据拷贝映射
    /// </summary>
    public class CommonParamGroupMap : ParamGroupMapBase
    {   
        /// <summary>
        /// 普通的映射对象集合
        /// </summary>
        [XmlArrayItem(ElementName = "CommonParamMapItem", Type = typeof(CommonParamMapBase))]
        public List<CommonParamMapBase> CommonParamMapItems { get; set; }

        public override void MapParamData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {     
            if (null == fileData || null == businessData)
            {
                return;
            }

            ParamGroupInformation destGroup = base.GetOrCreatGroupInformation(businessData, fileData.LanguageType);

            foreach (var commonParamMapItem in CommonParamMapItems)
            {
                commonParamMapItem.MapParamData(fileData, businessData, template, destGroup);
            }

            //根据映射获取单个数据源
            GroupData sourceGroup = fileData.Groups.FirstOrDefault(p =>
                (fileData.LanguageType == LanguageType.Chinese && this.AliasCn != null && this.AliasCn.Contains(p.Alias)) ||
                (LanguageType.English == fileData.LanguageType && AliasEn != null && this.AliasEn.Contains(p.Alias))
                );

            // The source group is the first file group whose alias appears in AliasCn or AliasEn,
            // picked by the file's language. A null alias list for that language means no match,
            // and Display is then left as the item maps left it.
            if (null == sourceGroup)
            {
                return;
            }
            else if (!sourceGroup.Display)
            {
                destGroup.Display = false;
            }
            else if (null != sourceGroup.Params && !sourceGroup.Params.Any(p => p.Display))
            {
                // Reached only for a visible source group whose parameter list is not null. An
                // empty list also hides the destination, because Any returns false.
                destGroup.Display = false;
            }
        }
    }
}
