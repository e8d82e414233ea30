/*
 * Converter whose whole behavior comes from a FileDataMapConfig. The constructor copies the
 * identification properties from the config's FileInformation, and ConvertFileData runs every
 * parameter-group map first and then every table map against the same file, business data and
 * template.
 */
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using WELRITO.FileDataDefine;
using WELRITO.BusinessData;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 根据配置远程文件转换为平台适应的文件
    /// </summary>
    public class MapConfigConverter : FileDataConvertBase
    {
        #region 构造函数

        private FileDataMapConfig _mapConfig;

        /// <summary>
        /// With a null config or a null FileInformation, the identification properties keep the
        /// values the base class gives them.
        /// </summary>
        public MapConfigConverter(FileDataMapConfig mapConfig)
        {
            if(mapConfig != null)
            {
                _mapConfig = mapConfig;

                if(mapConfig.FileInformation != null)
                {
                    GenerationType = mapConfig.FileInformation.GenerationType;
                    DataType = mapConfig.FileInformation.DataType;
                    StartVersion = mapConfig.FileInformation.StartVersion;
                }
            }
        }

        #endregion

        #region 公共方法

        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null || businessData == null)
            {
                return false;
            }

            // Parameter-group maps run before table maps. Any results from MapParamData and
            // MapTableData are ignored, so the method returns true whenever both inputs are
            // non-null.
            foreach (ParamGroupMapBase paramGroupMapItem in _mapConfig.ParamGroupMapItems)
            {
                paramGroupMapItem.MapParamData(fileData, businessData, template);
            }

            foreach(TableMapBase tableMapItem in _mapConfig.TableMapItems)
            {
                tableMapItem.MapTableData(fileData, businessData, template);
            }
            
            return true;
        }

        #endregion
    }
}
