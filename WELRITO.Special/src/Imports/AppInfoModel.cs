/*
 * App metadata that ImportAPHAPK.CheckAphFile deserializes from readme.txt inside an .aph archive.
 * Newtonsoft maps the JSON keys package_name, aph_version, pass_models, version_name, md5 and
 * version_code onto the properties. The check rejects the archive unless PackageName, Version and
 * VersionCode are present.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace WELRITO.Special.Imports
{
    public class AppInfoModel
    {
        #region 附加属性

        private string _packageName;
        /// <summary>
        /// 包名 
        /// </summary>
        [JsonProperty("package_name")]
        public string PackageName
        {
            get { return _packageName; }
            // The inequality guard only skips assigning an equal value, so the setter behaves like
            // a plain assignment.
            set
            {
                if (_packageName != value)
                {
                    _packageName = value;
                }
            }
        }
        private string _aphVersion;
        /// <summary>
        /// 内部版本
        /// </summary>
        [JsonProperty("aph_version")]
        public string AphVersion
        {
            get { return _aphVersion; }
            set
            {
                _aphVersion = value;
            }
        }

        private List<string> _passModels;
        /// <summary>
        /// 所属产品型号
        /// </summary>
        [JsonProperty("pass_models")]
        public List<string> PassModels
        {
            get { return _passModels; }
            set
            {
                _passModels = value;
            }
        }
        private string _version;
        /// <summary>
        /// 描述版本
        /// </summary>
        [JsonProperty("version_name")]
        public string Version
        {
            get { return _version; }
            set
            {
                if (_version != value)
                {
                    _version = value;
                }
            }
        }
        /// <summary>
        /// Optional. When set, it is trimmed and compared case-insensitively with the MD5 of the
        /// archive's apk entry.
        /// </summary>
        private string _md5;
        /// <summary>
        /// 验证值
        /// </summary>
        [JsonProperty("md5")]
        public string Md5
        {
            get { return _md5; }
            set
            {
                if (_md5 != value)
                {
                    _md5 = value;
                }
            }
        }

        /// <summary>
        /// Nullable, so a document without version_code leaves it null, which CheckAphFile treats
        /// as invalid.
        /// </summary>
        private Int32? _versionCode;
        [JsonProperty("version_code")]
        public Int32? VersionCode
        {
            get { return _versionCode; }
            set
            {
                if (_versionCode != value)
                {
                    _versionCode = value;
                }
            }
        }
        #endregion
    }
}
