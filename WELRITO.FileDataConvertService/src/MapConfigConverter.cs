/*
 * Runs a conversion driven entirely by a FileDataMapConfig. The constructor stores the config and
 * copies its generation type, data type and start version onto the converter. ConvertFileData
 * passes the same file data, business data and template to each configured parameter group map,
 * then to each table map.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 配置转换器，根据配置的参数完成转换
    /// </summary>
    public class MapConfigConverter : FileDataConvertBase
    {
        /// <summary>
        /// 转换配置
        /// </summary>
        FileDataMapConfig _mapConfig = null;

        /// <summary>
        /// With a null config, or a config without FileInformation, the generation, data type and
        /// start version are not set here.
        /// </summary>
        public MapConfigConverter(FileDataMapConfig mapConfig)
        {
            if (null != mapConfig)
            {
                _mapConfig = mapConfig;
                if (null != mapConfig.FileInformation)
                {
                    GenerationType = mapConfig.FileInformation.GenerationType;
                    DataType = mapConfig.FileInformation.DataType;
                    StartVersion = mapConfig.FileInformation.StartVersion;
                }
            }
        }

        /// <summary>
        /// 将文件数据转换成CPS能识别的
        /// </summary>
        /// <param name="fileData">基站文件数据，作为转换的数据来源</param>
        /// <param name="businessData">CPS可识别的业务数据，作为转换的目标数据</param>
        /// <param name="template">文件模版端结构，在互相转换时用到，用原始文件的模版</param>
        /// <returns></returns>
        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData,
            TemplateBase template)
        {
            if (null == fileData || null == businessData)
            {
                return false;
            }


            //处理行首参数或行参数的转换
            foreach (ParamGroupMapBase paramMap in _mapConfig.ParamGroupMapItems)
            {
                // Every parameter group map runs before any table map, so table maps work on
                // business data the parameter maps have already changed.
                paramMap.MapParamData(fileData, businessData, template);
            }

            //处理表的转换
            foreach (TableMapBase tableMap in _mapConfig.TableMapItems)
            {
                tableMap.MapTableData(fileData, businessData, template);
            }
            // No result from the maps is checked. Once both loops finish, the method returns true.
            return true;
        }
    }
}
