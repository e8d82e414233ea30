/*
 * Reads the model-number rule XML once, when the single instance is built, and exposes the parsed
 * blocks and the total model-number length. The constructor picks the file from the current model
 * type, turns each root child into a block of units with their option values, then sums all unit
 * lengths. The length step needs the blocks loaded first. GetInstance creates the instance under a
 * lock, and if construction throws, the field stays null so the next call tries again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.DBData.ModelNumber;
using System.Xml;
using System.IO;
using DBService.Common;

namespace DBService.Services.ModelNumberServices
{
    public class ModelNumberXmlDataService
    {
        #region Property

        private static ModelNumberXmlDataService _instance = null;
        /// <summary>
        /// Guards the first creation in GetInstance.
        /// </summary>
        private static object _thisLock = new object();

        #endregion

        #region Constructor

        /// <summary>
        /// Sum of Length over every unit in every block, set by CalculateModelNumberLength.
        /// </summary>
        private int _modelNumberLength = 0;
        private List<ModelNumberBlock> _modelNumberBlocks = new List<ModelNumberBlock>();

        private ModelNumberXmlDataService()
        {
            string modelNumberRuleFilePath = GetModelNumberRuleFilePath();
            LoadModelNumberBlocks(modelNumberRuleFilePath);
            CalculateModelNumberLength();
        }

        #endregion

        #region Public Function

        /// <summary>
        /// The outer check skips the lock once the instance exists. The inner check stops two
        /// threads that both saw null from each building one.
        /// </summary>
        public static ModelNumberXmlDataService GetInstance()
        {
            if (_instance == null)
            {
                lock (_thisLock)
                {
                    if (_instance == null)
                        _instance = new ModelNumberXmlDataService();
                }
            }

            return _instance;
        }


        public List<ModelNumberBlock> GetModelNumberBlocks()
        {
            // Returns the stored list itself, not a copy, so every caller sees and shares the same
            // blocks.
            return _modelNumberBlocks;
        }

        public int GetModelNumberLength()
        {
            return _modelNumberLength;
        }

        #endregion

        #region Private Function

        private string GetModelNumberRuleFilePath()
        {
            string fileName = null;

            // RVM selects the RVM rule file and any other model type selects the XML one; both are
            // looked up in the application's base directory.
            if ((int)ModelType.RVM == DBDataService.GetDataService().ModelType)
                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"RVM Model Number Rule.xml");
            else
                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"XML Model Number Rule.xml");

            return fileName;
        }

        private void LoadModelNumberBlocks(string modelNumberRuleFilePath)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(modelNumberRuleFilePath);

            if (null == xmlDocument.DocumentElement)
                return;

            // Only element nodes are read; comments are skipped. Index is sorted as
            // a string, so "10" comes before "2"; blocks without Index sort first.
            List<XmlElement> blockElements = xmlDocument.DocumentElement.ChildNodes.OfType<XmlElement>().
                OrderBy(x => { var att = x.GetAttributeNode("Index"); return att == null ? null : att.Value; }).ToList();
            // Clearing first means the list holds only this file's blocks.
            _modelNumberBlocks.Clear();
            foreach (XmlElement blockElement in blockElements)
            {
                ModelNumberBlock modelNumberBlock = ConvertToModelNumberBlock(blockElement);
                _modelNumberBlocks.Add(modelNumberBlock);
            }
        }

        private void CalculateModelNumberLength()
        {
            List<ModelNumberUnit> modelNumberUnits = _modelNumberBlocks.SelectMany(x => x.ModelNumberUnits).ToList();
            // Example: two blocks whose units have lengths 2 and 3, and 4, give a model-number
            // length of 9.
            _modelNumberLength = modelNumberUnits.Select(x=>x.Length).Sum();
        }

        /// <summary>
        /// Returns null unless the element is an OptionValue. It reads Value and the two meaning
        /// attributes, ignores any other attribute and leaves missing ones as the new object set
        /// them.
        /// </summary>
        private OptionValue ConvertToOptionValue(XmlElement element)
        {
            if (element == null || element.Name != "OptionValue")
                return null;

            OptionValue optionValue = new OptionValue();
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Name == "Value")
                {
                    optionValue.Value = attribute.Value;
                }
                else if (attribute.Name == "ValueMeaningCn")
                {
                    optionValue.ValueMeaningCn = attribute.Value;
                }
                else if (attribute.Name == "ValueMeaningEn")
                {
                    optionValue.ValueMeaningEn = attribute.Value;
                }
            }
            return optionValue;
        }

        /// <summary>
        /// Returns null for anything but a ModelNumberColumn element. Child elements that are not
        /// OptionValue elements are dropped.
        /// </summary>
        private ModelNumberUnit ConvertToModelNumberUnit(XmlElement element)
        {
            if (element == null || element.Name != "ModelNumberColumn")
                return null;

            ModelNumberUnit modelNumberUnit = new ModelNumberUnit();
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Name == "MeaningCn")
                {
                    modelNumberUnit.MeaningCn = attribute.Value;
                }
                else if (attribute.Name == "MeaningEn")
                {
                    modelNumberUnit.MeaningEn = attribute.Value;
                }
                else if (attribute.Name == "StartIndex")
                {
                    // A StartIndex or Length that is not an integer is ignored, leaving the value
                    // the new unit started with.
                    int startIndex;
                    bool flag = int.TryParse(attribute.Value, out startIndex);
                    if (flag)
                        modelNumberUnit.StartIndex = startIndex;
                }
                else if (attribute.Name == "Length")
                {
                    int length;
                    bool flag = int.TryParse(attribute.Value, out length);
                    if (flag)
                        modelNumberUnit.Length = length;
                }
            }
            // Only element children are read; comments are skipped.
            foreach (XmlElement elementTemp in element.ChildNodes.OfType<XmlElement>())
            {
                OptionValue optionValue = ConvertToOptionValue(elementTemp);
                if (optionValue != null)
                    modelNumberUnit.OptionValues.Add(optionValue);
            }
            // A unit counts as usable only with two or more options: one option gives false, as
            // does none.
            modelNumberUnit.IsUseble = modelNumberUnit.OptionValues.Count > 1;
            return modelNumberUnit;
        }

        /// <summary>
        /// Returns null for anything but a Block element. Child units that are not
        /// ModelNumberColumn elements are left out.
        /// </summary>
        private ModelNumberBlock ConvertToModelNumberBlock(XmlElement element)
        {
            if (element == null || element.Name != "Block")
                return null;

            ModelNumberBlock modelNumberBlock = new ModelNumberBlock();
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Name == "TitleCn")
                {
                    modelNumberBlock.TitleCn = attribute.Value;
                }
                else if (attribute.Name == "Index")
                {
                    // Index is stored on the block as a number, although the blocks were sorted by
                    // its text.
                    int index;
                    bool flag = int.TryParse(attribute.Value, out index);
                    if (flag)
                        modelNumberBlock.Index = index;
                }
            }
            // Units are ordered by StartIndex as a number; units without a valid StartIndex sort first.
            List<XmlElement> unitElements = element.ChildNodes.OfType<XmlElement>().
                OrderBy(x => { var att = x.GetAttributeNode("StartIndex"); int value; return att != null && int.TryParse(att.Value, out value) ? value : int.MinValue; }).ToList();
            foreach (XmlElement unitElement in unitElements)
            {
                ModelNumberUnit modelNumberUnit = ConvertToModelNumberUnit(unitElement);
                if (modelNumberUnit != null)
                    modelNumberBlock.ModelNumberUnits.Add(modelNumberUnit);
            }
            return modelNumberBlock;
        }

        #endregion
    }
}
