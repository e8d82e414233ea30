/*
 * Adapts one configured check item to the converter-check base by copying its generation type,
 * data type and start version. A file counts as supported only when every configured data check
 * accepts it, stopping at the first failure.
 */
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public class ConfigConvertChecker : SupportConvertCheckBase
    {
        private ConfigConvertCheckItem _checkConfig;

        public ConfigConvertChecker(ConfigConvertCheckItem checkConfig)
        {
            // EndVersion is not set here, so this checker has no upper version bound.
            GenerationType = checkConfig.GenerationType;
            DataType = checkConfig.DataType;
            StartVersion = checkConfig.StartVersion;
            _checkConfig = checkConfig;
        }

        public override bool CheckSupportConvert(FileData fileData)
        {
            if (fileData == null)
            {
                return false;
            }

            foreach (var checkItem in _checkConfig.DataCheckItems)
            {
                if (!checkItem.CheckSupportConvert(fileData))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
