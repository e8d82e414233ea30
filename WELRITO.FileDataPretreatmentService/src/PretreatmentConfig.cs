/*
 * XML root for the preprocessing configuration: a list whose entries are serialized as
 * Pretreatmenter elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELRITO.FileDataPretreatmentService
{
    public class PretreatmentConfig
    {
        [XmlArrayItem(ElementName = "Pretreatmenter", Type = typeof(Pretreatmenter))]
        public List<Pretreatmenter> Pretreatmenters { get; set; }
    }
}
