/*
 * Adapts one XML-configured Pretreatmenter to the PretreatmentBase contract. The constructor
 * copies its generation type, data type and start version, and Pretreatment hands the file data to
 * each configured item in list order.
 */
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;


namespace WELRITO.FileDataPretreatmentService
{
    /// <summary>
    /// 配置文件预处理类
    /// </summary>
    public class ConfigPretreatmenter : PretreatmentBase
    {
        private Pretreatmenter _pretreatmenter = null;

        public ConfigPretreatmenter(Pretreatmenter pretreatmenter)
        {
            this.GenerationType = pretreatmenter.GenerationType;
            this.DataType = pretreatmenter.DataType;
            this.StartVersion = pretreatmenter.StartVersion;
            _pretreatmenter = pretreatmenter;
        }

        /// <summary>
        /// The template argument is not used, and a null fileData skips every item.
        /// </summary>
        public override void Pretreatment(FileData fileData, TemplateBase template)
        {
            if (fileData == null)
            {
                return;
            }
            foreach (var item in _pretreatmenter.PretreatmentItems)
            {
                item.Pretreatment(fileData);
            }
        }
    }
}
