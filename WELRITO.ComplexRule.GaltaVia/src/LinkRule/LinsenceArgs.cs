/*
 * Holds the inputs for the license parameter configuration rule. It carries a template, the
 * parameter being processed, two string-to-int maps for category and page names, and one slot for
 * each licensed feature parameter. Every member is a plain settable property. The two maps start
 * empty and can be replaced as a whole, and the feature slots stay null until someone assigns
 * them.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    ///     许可证参数配置Rule 的参数
    /// </summary>
    public class LinsenceArgs
    {
        private ParamBase _currentParam;
        /// <summary>
        /// Starts as an empty dictionary, so readers can add to CategoryNames without a null check
        /// unless the setter has replaced it.
        /// </summary>
        private Dictionary<string, int> _categoryNames = new Dictionary<string, int>();
        public Dictionary<string, int> CategoryNames
        {
            get
            {
                return _categoryNames;
            }
            set
            {
                _categoryNames = value;
            }
        }
        private Dictionary<string, int> _pageNames = new Dictionary<string, int>();
        public Dictionary<string, int> PageNames
        {
            get
            {
                return _pageNames;
            }
            set
            {
                _pageNames = value;
            }
        }
        public TemplateBase Template { get; set; }
        public ParamBase CurrentParam
        {
            get { return _currentParam; }
            set { _currentParam = value; }
        }
        /// <summary>
        /// Each feature slot below holds one parameter object and is null until assigned.
        /// </summary>
        public ParamBase PureDigital { get; set; }
        public ParamBase PureAnalog { get; set; }
        public ParamBase PriorityInterrupt { get; set; }
        public ParamBase Roam { get; set; }
        public ParamBase RemoteMonitor { get; set; }
        public ParamBase RadioDisableEnable { get; set; }
        public ParamBase TwoTone { get; set; }
        public ParamBase BasicEncryption { get; set; }
        public ParamBase HDC1200 { get; set; }
        public ParamBase FiveTone { get; set; }
    }
}
