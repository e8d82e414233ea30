/*
 * Loads the model-number rule from an XML file next to the application, using the RVM file or the
 * regular one depending on the data service's model type. The rule is kept as an ordered list of
 * blocks, and each block holds columns with their allowed option values. One shared instance,
 * created lazily, does all loading in its constructor, so the file is read once per process and
 * the total number length is summed right after loading.
 */
using DBService.DBData.ModelNumber;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace DBService.Services.ModelNumberServices
{
    public class ModelNumberXmlDataService
    {
        /// <summary>
        /// Created on the first GetInstance call, so the file read happens then, inside the lock.
        /// </summary>
        private static ModelNumberXmlDataService _instance = null;
        private static readonly object _thisLock = new object();
        private List<ModelNumberBlock> _modelNumberBlocks = new List<ModelNumberBlock>();
        private int _modelNumberLength;

        public static ModelNumberXmlDataService GetInstance()
        {
            // Checking outside the lock skips locking once the instance exists. The second check
            // inside the lock makes two threads racing on first use build only one instance.
            if (_instance == null)
            {
                lock (_thisLock)
                {
                    if (_instance == null)
                    {
                        _instance = new ModelNumberXmlDataService();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Loading must come first because the length sum reads the blocks. If doc.Load throws, the
        /// exception leaves GetInstance with _instance still null, so a later call tries again.
        /// </summary>
        private ModelNumberXmlDataService()
        {
            var modelNumberRuleFilePath = GetModelNumberRuleFilePath();
            LoadModelNumberBlocks(modelNumberRuleFilePath);
            CalculateModelNumberLength();
        }

        /// <summary>
        /// Returns the internal list itself, so a caller's changes affect every user of the shared
        /// instance.
        /// </summary>
        public List<ModelNumberBlock> GetModelNumberBlocks()
        {
            return _modelNumberBlocks;
        }

        public int GetModelNumberLength()
        {
            return _modelNumberLength;
        }

        /// <summary>
        /// The choice depends on ModelType when the instance is first built. The path is never
        /// computed again, so later changes to ModelType have no effect.
        /// </summary>
        private string GetModelNumberRuleFilePath()
        {
            string path = null;
            if (DBDataService.GetDataService().ModelType == 1)
            {
                //RVM 机组
                path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "RVM Model Number Rule.xml");
            }
            else
            {
                //常规机组
                path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "XML Model Number Rule.xml");
            }
            return path;
        }

        private void LoadModelNumberBlocks(string modelNumberRuleFilePath)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the file are not fetched.
            doc.XmlResolver = null;
            doc.Load(modelNumberRuleFilePath);
            // Without a root element no blocks are read, and the length later sums to zero.
            if (doc.DocumentElement == null)
            {
                return;
            }
            // Root children are ordered by the text of their Index attribute, and elements without
            // one come first. OrderBy is stable, so ties keep their file order.
            List<XmlElement> blocks = doc.DocumentElement.ChildNodes.OfType<XmlElement>()
             .OrderBy(x =>
             {
                 var index = x.GetAttributeNode("Index");
                 return index != null ? index.Value : null;
             })
             .ToList();
            _modelNumberBlocks.Clear();
            foreach (XmlElement el in blocks)
            {
                ModelNumberBlock mnb = ConvertToModelNumberBlock(el);
                _modelNumberBlocks.Add(mnb);
            }
        }

        private void CalculateModelNumberLength()
        {
            // Sums every column's Length across all blocks. For example, one block with columns of
            // length 3 and 2 plus a block with one column of length 4 gives 9. StartIndex values
            // play no part.
            List<ModelNumberUnit> units =
               _modelNumberBlocks.SelectMany(x => x.ModelNumberUnits).ToList();
            _modelNumberLength = units.Select(x => x.Length).Sum();
        }

        /// <summary>
        /// Any element not named OptionValue yields null. Unknown attributes are ignored, and a
        /// missing one leaves that property at its default.
        /// </summary>
        private OptionValue ConvertToOptionValue(XmlElement element)
        {
            if (element == null || element.Name != "OptionValue")
            {
                return null;
            }
            OptionValue ovl = new OptionValue();
            foreach (XmlAttribute attr in element.Attributes)
            {
                if (attr.Name == "Value")
                {
                    ovl.Value = attr.Value;
                }
                else if (attr.Name == "ValueMeaningCn")
                {
                    ovl.ValueMeaningCn = attr.Value;
                }
                else if (attr.Name == "ValueMeaningEn")
                {
                    ovl.ValueMeaningEn = attr.Value;
                }
            }
            return ovl;
        }

        private ModelNumberUnit ConvertToModelNumberUnit(XmlElement element)
        {
            if (element == null || element.Name != "ModelNumberColumn")
            {
                return null;
            }
            ModelNumberUnit ul = new ModelNumberUnit();

            // StartIndex and Length are set only when the attribute parses as an integer, so a
            // value such as "abc" leaves the unit's existing value.
            foreach (XmlAttribute attr in element.Attributes)
            {
                if (attr.Name == "MeaningCn")
                {
                    ul.MeaningCn = attr.Value;
                }
                else if (attr.Name == "MeaningEn")
                {
                    ul.MeaningEn = attr.Value;
                }
                else if (attr.Name == "StartIndex")
                {
                    int value;
                    bool success = int.TryParse(attr.Value, out value);
                    if (success)
                    {
                        ul.StartIndex = value;
                    }
                }
                else if (attr.Name == "Length")
                {
                    int value;
                    bool success = int.TryParse(attr.Value, out value);
                    if (success)
                    {
                        ul.Length = value;
                    }
                }
            }
            // Children that are not OptionValue elements convert to null and are skipped.
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                OptionValue ovl = ConvertToOptionValue(child);
                if (ovl != null)
                {
                    ul.OptionValues.Add(ovl);
                }
            }
            // IsUseble is true only with at least two option values. A single value, or none,
            // makes it false.
            ul.IsUseble = ul.OptionValues.Count > 1;

            return ul;
        }

        private ModelNumberBlock ConvertToModelNumberBlock(XmlElement element)
        {
            if (element == null || element.Name != "Block")
            {
                return null;
            }
            ModelNumberBlock mb = new ModelNumberBlock();

            // Only TitleCn and Index are read, and an Index that does not parse keeps its default.
            foreach (XmlAttribute attr in element.Attributes)
            {
                if (attr.Name == "TitleCn")
                {
                    mb.TitleCn = attr.Value;
                }
                else if (attr.Name == "Index")
                {
                    int value;
                    bool success = int.TryParse(attr.Value, out value);
                    if (success)
                    {
                        mb.Index = value;
                    }
                }
            }
            // Columns are sorted by StartIndex as a number, and columns without a valid one come first.
            // Elements that are not ModelNumberColumn are dropped.
            IEnumerable<XmlElement> units = element.ChildNodes.OfType<XmlElement>()
             .OrderBy(x =>
             {
                 var startIndex = x.GetAttributeNode("StartIndex");
                 int value;
                 return startIndex != null && int.TryParse(startIndex.Value, out value) ? value : int.MinValue;
             });
            foreach (XmlElement child in units)
            {
                ModelNumberUnit ul = ConvertToModelNumberUnit(child);
                if (ul != null)
                {
                    mb.ModelNumberUnits.Add(ul);
                }
            }
            return mb;
        }
    }
}
