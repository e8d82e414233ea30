/*
 * Builds a value-to-name range of folders from the sub-tables of the first initiative block and
 * applies it to each passive parameter. The range starts with "-1" mapped to the localized "None"
 * text. It then gains one entry for each named, visible sub-table, keyed by that sub-table's scan
 * list index. A passive value that is not a key of the range is reset to "-1" before the range is
 * set. The table pattern step is an empty override, so this rule only acts through the passive
 * parameter step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// TMO关联COU规则
    /// </summary>
    public class DRANONOSelectedFolderIndexRule : ComlpexRuleBase
    {

        #region member params

        /// <summary>
        /// Marks a passive value bound to no folder, and its string form is always the first key of
        /// the range.
        /// </summary>
        private const int NoneValue = -1;//文件夹未绑定COU
        /// <summary>
        /// This is the Id of the attached parameter whose value "0" keeps a folder out of the
        /// range.
        /// </summary>
        private readonly int Scan_Visiblty = 1111;//文件夹COU可见性

        #endregion member params

        #region override members

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        public override int GetLinkType()
        {
            return 4002;
        }

        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs args)
        {
        
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            // Keys are stored values and the values are display texts. Key "-1" is added first, so
            // it can never be replaced by a folder.
            var range = new Dictionary<string, string>();
            range.Add(NoneValue.ToString(), LanguagePackage.FindKey("None"));
            #region passivity param

            var initialParamBase = relation.InitiativeParamCollection.First();
            var blockData = BlockDataFactory.Instance.FindBlockData(initialParamBase.BlockId, template, false);
            if (blockData == null || blockData.Table2D == null || blockData.Table2D.TableParams == null)
            {
                return null;
            }
            // The scan list index is read from the attached parameter whose Id equals the ParamId
            // of the initiative entry with Index 2.
            var DRANONOStaticScanListID = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            for (int index = 0; index < blockData.Table2D.TableParams.Count; ++index)
            {
                var text = blockData.Table2D.TableParams[index].Name;
                // Unnamed sub-tables are skipped, since the name is the text shown for the folder.
                if (!string.IsNullOrEmpty(text))
                {
                    var scanVisiblity = blockData.Table2D.TableParams[index].AttachedData;
                    // A folder is listed unless its visibility value is exactly "0".
                    if (!scanVisiblity.FirstOrDefault(x => x.Id == Scan_Visiblty).Value.Equals("0"))//COU显示可见时
                    {
                        var scanlist = blockData.Table2D.TableParams[index].AttachedData;
                        ParamBase indexParam = scanlist.FirstOrDefault(x => x.Id == DRANONOStaticScanListID);
                        // A missing index parameter counts as "0", and when keys repeat the first
                        // folder wins. Example: A with index 3, B with index 3 and C with no index
                        // give {-1: None, 3: A, 0: C}.
                        var indexValue = indexParam==null?"0":indexParam.Value;
                        if (!range.ContainsKey(indexValue))
                        {
                            range.Add(indexValue, text);
                        }
                    }
                }
            }
            #endregion passivity param
            foreach (var paramBase in passivityParamBases)//对象关联的COU赋值
            {
                if (paramBase != null)
                {
                    // HadDefaultValue is cleared on every non-null passive parameter before its
                    // value is checked.
                    paramBase.HadDefaultValue = false;
                    var value = paramBase.UIValues;
                    // A value that is no longer listed, such as the index of a hidden folder,
                    // falls back to "-1", so the value always matches a range key.
                    if (!range.ContainsKey(paramBase.Value))
                    {
                        paramBase.Value = NoneValue.ToString();
                    }
                    paramBase.SetRange(range, true);
                }
            }
            return passivityParamBases;
        }

        #endregion override members
    }
}
