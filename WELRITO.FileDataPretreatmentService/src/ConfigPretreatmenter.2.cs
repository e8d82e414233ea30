/*
 * Applies one configured pretreatment entry to file data: the constructor copies the entry's
 * generation type, data type and start version into the base class, and Pretreatment runs each of
 * the entry's items on the file data in list order.
 */
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public class ConfigPretreatmenter : PretreatmentBase
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="pretreatmenter">预处理信息</param>
        public ConfigPretreatmenter(Pretreatmenter pretreatmenter)
        {
            base.GenerationType = pretreatmenter.GenerationType;
            base.DataType = pretreatmenter.DataType;
            base.StartVersion = pretreatmenter.StartVersion;
            _pretreatmenter = pretreatmenter;
        }
        private Pretreatmenter _pretreatmenter;

        public override void Pretreatment(WELRITO.FileDataDefine.FileData fileData, WELRITO.Data.BusinessData.TemplateBase template)
        {
            // Null file data does nothing.
            if (fileData == null) return;
            foreach (var dataPretreatment in _pretreatmenter.PretreatmentItems)
            {
                dataPretreatment.Pretreatment(fileData);
            }
        }

    }
}
