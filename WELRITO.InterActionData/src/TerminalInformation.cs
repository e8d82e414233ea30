/*
 * Five text fields describing a terminal: device type, mode number, two version strings and a
 * language. Each field starts as an empty string, so reading a property on a new instance never
 * returns null, though the setters accept null. No field is parsed or validated here.
 */
using System;

namespace WELRITO.InterActionData
{
    public class TerminalInformation
    {
        private String _deviceType;
        private String _modeNumber;
        private String _rcdbVersion;
        private String _language;
        private String _fileVersion;

        public TerminalInformation()
        {
            _deviceType = String.Empty;
            _modeNumber = String.Empty;
            _rcdbVersion = String.Empty;
            _language = String.Empty;
            _fileVersion = String.Empty;
        }

        #region 公共属性

        public String DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        public String ModeNumber
        {
            get { return _modeNumber; }
            set { _modeNumber = value; }
        }

        public String RcdbVersion
        {
            get { return _rcdbVersion; }
            set { _rcdbVersion = value; }
        }

        public String Language
        {
            get { return _language; }
            set { _language = value; }
        }

        public String FileVersion
        {
            get { return _fileVersion; }
            set { _fileVersion = value; }
        }

        #endregion

    }
}
