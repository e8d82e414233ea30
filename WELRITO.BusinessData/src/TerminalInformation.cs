/*
 * Holds the device details recorded with an import: device type, ModeNumber, RCDB version,
 * language and file version, all as plain strings. Each property reads and writes its own backing
 * field with no checks.
 */
namespace WELRITO.BusinessData
{
    /// <summary>
    /// 描述设备相关信息（项目、程序版本、RCDB版本、导入文件时的程序语言）
    /// </summary>
    public class TerminalInformation
    {
        private string _deviceType;

        private string _modeNumber;

        private string _rcdbVersion;

        private string _language;

        private string _fileVersion;

        public TerminalInformation()
        {
            // Every field starts as an empty string, so a fresh instance never returns null; a
            // null appears only if a caller assigns one.
            _deviceType = string.Empty;
            _modeNumber = string.Empty;
            _rcdbVersion = string.Empty;
            _language = string.Empty;
            _fileVersion = string.Empty;
        }

        /// <summary>
        /// 设备类型
        /// </summary>
        public string DeviceType
        {
            get
            {
                return _deviceType;
            }
            set
            {
                _deviceType = value;
            }
        }

        /// <summary>
        /// 型号
        /// </summary>
        public string ModeNumber
        {
            get
            {
                return _modeNumber;
            }
            set
            {
                _modeNumber = value;
            }
        }

        /// <summary>
        /// RCDB版本
        /// </summary>
        public string RcdbVersion
        {
            get
            {
                return _rcdbVersion;
            }
            set
            {
                _rcdbVersion = value;
            }
        }

        /// <summary>
        /// 语言
        /// </summary>
        public string Language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
            }
        }

        /// <summary>
        /// 文件版本
        /// </summary>
        public string FileVersion
        {
            get
            {
                return _fileVersion;
            }
            set
            {
                _fileVersion = value;
            }
        }

    }
}
