/*
 * Loads a parameter-to-block mapping from ParamBlockMapConfig.config in the application base
 * directory and answers lookups from it. The constructor deserializes the XML into
 * ParamBlockMapConfig, whose MapItem elements carry ParamId and BlockId attributes. It then copies
 * those items into the dictionary that both query methods read. A missing file, a read or parse
 * error, or an empty item list leaves the dictionary empty, so every lookup then reports no
 * mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using CommonBase.CommonLib;
using DotNet.Log4Net.LogBuilder;

namespace CommonBase.SourceLinkServer
{
    [XmlRoot("ParamBlockMapConfig")]
    public class ParamBlockMapConfig
    {
        [XmlArrayItem(ElementName = "MapItem", Type = typeof (ParamBlockMapItem))]
        public List<ParamBlockMapItem> ParamBlockMapItems { get; set; }
    }


    public class ParamBlockMapItem
    {
        [XmlAttribute("ParamId")]
        public int ParamId { get; set; }

        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }
    }


    class ParamBlockMapConfigHelper : InstanceBase<ParamBlockMapConfigHelper>
    {
        public ParamBlockMapConfigHelper()
        {
            var xmlPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);
            if (!File.Exists(xmlPath))
            {
                return;
            }

            try
            {
                using (var reader = new StreamReader(xmlPath))
                using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    var ser = new XmlSerializer(typeof(ParamBlockMapConfig), typeof(ParamBlockMapConfig).GetNestedTypes());
                    _config = (ParamBlockMapConfig)ser.Deserialize(xmlReader);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged and construction still completes; the map stays empty.
                Logger.Error("ParamBlockMapConfigHelper error : " + ex.Message);
            }

            if (_config == null || _config.ParamBlockMapItems == null || !_config.ParamBlockMapItems.Any())
            {
                return;
            } 
            foreach (var item in _config.ParamBlockMapItems)
            {
                // When a ParamId appears more than once, the first entry wins: items (5,10) and
                // (5,20) map 5 to 10.
                if (!(_paramBlocks.ContainsKey(item.ParamId)))
                {
                    _paramBlocks.Add(item.ParamId, item.BlockId);
                }
            }
        }


        public bool ContainsParamId(int paramId)
        {
            return _paramBlocks.ContainsKey(paramId);
        }

        public int? GetBlockId(int paramId)
        {
            if (!_paramBlocks.ContainsKey(paramId))
            {
                return null;
            }
            return _paramBlocks[paramId];
        }

        private const string xmlFilePath = @"ParamBlockMapConfig.config";
        private ParamBlockMapConfig _config = new ParamBlockMapConfig();
        private Dictionary<int, int> _paramBlocks = new Dictionary<int, int>();
    }
}
