/*
 * Reads ParamBlockMapConfig.config from the application's base directory when the shared instance
 * is built, and turns its MapItem entries into a lookup from parameter id to block id. If the file
 * is missing, cannot be read or holds no items, the lookup stays empty; read errors are logged and
 * not thrown. After construction, ContainsParamId and GetBlockId answer only from this in-memory
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using CommonBase.CommonLib;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace CommonBase.SourceLinkServer
{
    internal class ParamBlockMapConfigHelper : InstanceBase<ParamBlockMapConfigHelper>
    {
        private const string xmlFilePath = "ParamBlockMapConfig.config";
        private ParamBlockMapConfig _config = new ParamBlockMapConfig();
        private Dictionary<int, int> _paramBlocks = new Dictionary<int, int>();
        public ParamBlockMapConfigHelper()
        {
            // The path is resolved against AppDomain.CurrentDomain.BaseDirectory, so the file is
            // looked for next to the application and not in the current working directory.
            var filepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);
            if (!File.Exists(filepath))
            {
                return;
            }

            try
            {
                using (var reader = new StreamReader(filepath))
                {
                    var typeSerial=new XmlSerializer(typeof(ParamBlockMapConfig),typeof(ParamBlockMapConfig).GetNestedTypes());
                    // DTDs are rejected and the resolver is null, so external references in the
                    // file are not loaded.
                    _config = (ParamBlockMapConfig)typeSerial.Deserialize(XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("ParamBlockMapConfigHelper error : " + ex.Message);
            }
            // If deserialization threw, _config still holds the empty instance from its
            // initializer, whose item list is null, so the map stays empty.
            if (_config == null || _config.ParamBlockMapItems == null || !_config.ParamBlockMapItems.Any())
            {
                return;
            }
            foreach (var item in _config.ParamBlockMapItems)
            {
                // When a ParamId appears more than once, the first entry's BlockId is kept and
                // later ones are ignored.
                if (!_paramBlocks.ContainsKey(item.ParamId))
                {
                    _paramBlocks.Add(item.ParamId, item.BlockId);
                }
            }
        }

        public bool ContainsParamId(int paramId)
        {
            return _paramBlocks.ContainsKey(paramId);
        }

        /// <summary>
        /// Returns null for an unmapped id, so callers can tell "not configured" apart from any
        /// block id.
        /// </summary>
        public int? GetBlockId(int paramId)
        {
            if (!_paramBlocks.ContainsKey(paramId))
            {
                return null;
            }
            return _paramBlocks[paramId];
        }
    }
}
