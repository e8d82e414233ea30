/*
 * Resolves the text a linked rule shows for a row. GetAlias reads the index, type and phone
 * parameters named by the rule from the target row, then chooses a source block and reads the text
 * from it. One block id goes to a separate search across all related blocks. Otherwise
 * FindRelateionBlock picks one related block, and that block's kind decides the rest: a
 * two-dimensional block yields a table parameter name, and a one-dimensional block yields a row
 * alias. One-dimensional lookups index rows by position, use a caller-supplied key-to-text
 * dictionary, or filter rows through the two FindSourceRow helpers. Lookups that find nothing
 * return string.Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Config;
using DBService.Common;
using DotNet.Language;
namespace WELRITO.ComplexRule
{
    public class LinkRuleCommonHelper
    {
        /// <summary>
        /// Instance creates this on its first read. Because it is a public field, any code that
        /// assigns it changes what Instance returns afterwards.
        /// </summary>
        public static LinkRuleCommonHelper _instance;
        /// <summary>
        /// GetAlias sends this block id to GetXPTRxGroupListAlias and skips FindRelateionBlock.
        /// </summary>
        private const int XPTRxGroupList = 742;
        public static LinkRuleCommonHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LinkRuleCommonHelper();
                }

                return _instance;
            }
        }

        /// <summary>
        /// 获取联动的Block、ParamUI显示的值
        /// </summary>
        public string GetAlias(TemplateBase template, RowItemParam targetRow, WELRITO.Config.ComplexRule rule, Dictionary<string, string> sourceOrientateValues)
        {
            // Missing inputs yield string.Empty, not null.
            if (template == null || targetRow == null || rule == null)
            {
                return string.Empty;
            }

            //目标值的索引param
            var targetIndexPb = targetRow.GetParamByParamId(rule.IndexParamId);
            // Both block kinds need the index parameter; without it there is nothing to look up.
            if (targetIndexPb == null)
            {
                return string.Empty;
            }

            ParamBase targetTypePb = null;
            string targetTypeValue = null;
            // Type and phone are optional, and an id of zero or less leaves them null. A null type
            // only succeeds in FindRelateionBlock when the rule has exactly one related block.
            if (rule.TypeParamId > 0)
            {
                targetTypePb = targetRow.GetParamByParamId(rule.TypeParamId);
                if (targetTypePb != null)
                    targetTypeValue = targetTypePb.Value;
            }

            ParamBase targetPhonePb = null;
            if (rule.PhoneNumId > 0)
            {
                targetPhonePb = targetRow.GetParamByParamId(rule.PhoneNumId);
            }

            // This branch comes after the type and phone lookups but uses neither of them; the
            // separate search works from the index value and the related-block entries alone.
            if (rule.BlockID == XPTRxGroupList)
            {
                return GetXPTRxGroupListAlias(template, targetRow, rule);
            }

            //根据Target类型，查找对应的相关块
            RelatedBlock targetRelatedBlock = FindRelateionBlock(rule, targetTypeValue, template);

            // Null here means the collection is empty, or it has several entries and none matched
            // the target type.
            if (targetRelatedBlock == null)
            {
                return string.Empty;
            }

            //查找目标块
            BlockData targetBlockData = BlockDataFactory.Instance.FindBlockData(targetRelatedBlock.BlockID, template, false);
            // Block data is fetched by the chosen related block's id, not by the rule's BlockID.
            if (targetBlockData == null)
            {
                return string.Empty;
            }

            string targetUIValue = string.Empty;

            //一维块在查找源的时候有Index、Type、PhoneNum、三个参数
            //而二维块在其中寻找时，有两个固定的参数，一个是Index，一个是Type
            if (BlockTypeBase.IsBlockOneDimen(targetBlockData.BlockType))
            {
                // One-dimensional blocks hold rows, so the text comes from a source row.
                // Two-dimensional blocks hold table parameters, so the text is a parameter name.
                // Any other block type leaves the result empty.
                targetUIValue = GetTableAliasColoum(targetRelatedBlock, targetIndexPb, rule, template, targetBlockData, sourceOrientateValues, targetPhonePb, targetTypePb);
            }
            else if (targetBlockData.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)
            {
                targetUIValue = GetTableName(targetRelatedBlock, targetIndexPb, rule, template, targetBlockData);
            }
            return targetUIValue;

        }

        private string GetXPTRxGroupListAlias(TemplateBase template, RowItemParam rowItem, WELRITO.Config.ComplexRule rule)
        {
            string result = string.Empty;
            // Source rows are compared with this index value by string equality.
            string IdValue_Aim = rowItem.GetParamByParamId(rule.IndexParamId).Value;
            // Related blocks are tried in collection order, and the first block with a matching
            // row wins. Blocks not found for this template are skipped.
            foreach (var item in rule.RelatedBlockCollection)
            {
                BlockData block = BlockDataFactory.Instance.FindBlockData(item.BlockID, template, false);
                if (block == null)
                    continue;
                int Id_Source = item.IndexParamId;
                int TypeId_Source = item.TypeParamId;
                string TypeValue_Source = item.TypeValue;
                // A row matches when its type parameter equals the entry's TypeValue and its index
                // parameter equals the target's index value. Every row checked must have both
                // parameter ids.
                RowItemParam targetRow = block.Table.RowParams
                    .Where(x => { return x.GetParamByParamId(TypeId_Source).Value.Equals(TypeValue_Source); })
                    .ToList()
                    .Where(x => { return x.GetParamByParamId(Id_Source).Value.Equals(IdValue_Aim); })
                    .FirstOrDefault();
                if (targetRow != null)
                {
                    // This path returns the alias parameter's raw Value, while the one-dimensional
                    // path returns UiValue.
                    result = targetRow.GetParamByParamId(item.AliasParamId).Value;
                    break;
                }
            }

            return result;
        }
        private RelatedBlock FindRelateionBlock(WELRITO.Config.ComplexRule rule, string targetTypeValue, TemplateBase template)
        {
            if (rule.RelatedBlockCollection == null || !rule.RelatedBlockCollection.Any())
                return null;

            // A single entry is used whatever the target type is, even null.
            if (rule.RelatedBlockCollection.Count == 1)
                return rule.RelatedBlockCollection.FirstOrDefault();

            // Choosing among several entries needs a type, so a missing type ends the search.
            if (targetTypeValue == null)
                return null;

            // Holds the TypeValue of each two-dimensional entry seen so far. The list is checked
            // right after each add, and earlier entries have already failed that check. So a
            // two-dimensional entry is returned exactly when its own TypeValue equals the target
            // type.
            List<string> sourceType = new List<string>();

            foreach (var s in rule.RelatedBlockCollection)
            {
                if (s == null)
                    continue;

                // An entry whose block is absent for this template is skipped; the search goes on.
                BlockData sourceBlockData = BlockDataFactory.Instance.FindBlockData(s.BlockID, template, false);
              
                if (sourceBlockData == null)
                    continue;


                if (BlockTypeBase.IsBlockOneDimen(sourceBlockData.BlockType))
                {
                    // The type parameter comes from the block's data template, not from a row.
                    ParamBase sourceTypeParam1 = sourceBlockData.Table.DataTemplate.GetParamByParamId(s.TypeParamId);
                    // Example: a template parameter with Value "1" matches a target of "1". With
                    // no template parameter, the entry's TypeValue must equal the target. A
                    // parameter whose Id is neither 2 nor 78 also matches when its CollectionRange
                    // has the target as a key. The first entry that passes any test is returned.
                    if (!((sourceTypeParam1 != null && sourceTypeParam1.Value == targetTypeValue)              //两者不空，且两者非零
                        || (sourceTypeParam1 == null && targetTypeValue == s.TypeValue)          //两者互相为空，才能认为相等
                        || (sourceTypeParam1!=null && sourceTypeParam1.Id!=2 && sourceTypeParam1.Id!=78 && sourceTypeParam1.CollectionRange != null && sourceTypeParam1.CollectionRange.Values.ContainsKey(targetTypeValue))))  //当两者存在小数点下的差距时
                        continue;
                    return s;
                }
                else if (sourceBlockData.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)
                {
                    sourceType.Add(s.TypeValue);
                    if (sourceType.Contains(targetTypeValue))
                        return s;
                }
            }

            return null;
        }

        private string GetTableName
            (RelatedBlock relateBlock,
            ParamBase targetIndexPb,
            WELRITO.Config.ComplexRule rule,
            TemplateBase template,
            BlockData blockData)
        {
            string targetUI = string.Empty;
            if (relateBlock == null || rule == null || targetIndexPb == null)
                return targetUI;

            // Value must parse as an integer, or int.Parse throws. Example: Value "3" with Min 1
            // becomes index 2, the third table parameter.
            int iRealIndex = int.Parse(targetIndexPb.Value);
            //由于X/Y是从0开始索引的，想要索引的节目中是从1开始索引的，所以这里需要将其减少1变为从零开始添加成员到
            if ((targetIndexPb.Min).ToString() == 1.ToString())
            {
                iRealIndex = iRealIndex - 1;
            }

            if (blockData == null)
                return targetUI;

            // An index at or past the parameter count gives an empty name.
            if (iRealIndex >= blockData.Table2D.TableParams.Count)
                return targetUI;
            TableParam tmplRow = blockData.Table2D.TableParams[iRealIndex];
            if (tmplRow != null)
            {
                targetUI = tmplRow.Name;
            }
            return targetUI;
        }

        private string GetTableAliasColoum
            (RelatedBlock relateBlock,//当前Block所属的联动描述节点
            ParamBase indexParam,//在UI源Block中，如果是ListBox或者ComboBox的话，要根据这个Param的value，结合联动节点查找出其在源Block数据中的行记录
            WELRITO.Config.ComplexRule rule,
            TemplateBase template,
            BlockData sourceBlockData,
            Dictionary<string, string> sourceOrientateValues,
            ParamBase phoneNumParam = null,
            ParamBase typeParam = null
            )
        {
            string targetUI = string.Empty;
            //如果节点的IndexParamId键到的键值是ID
            if (rule.ParamIsID == 0)
            {
                //如果索引类型值是65535，那说明当前表头的索引是Current，而current对应的值即为当前显示的Profile
                int pbIndexvalueInt = int.Parse(indexParam.Value);
                // This runs before the special-value test below. So with Min 1, a raw value of
                // 65535 becomes 65534 and still matches.
                if ((indexParam.Min).ToString() == 1.ToString())
                {
                    pbIndexvalueInt -= 1;
                }
                // Both values return the language-package text for the "CurrentChanel" key instead
                // of a row alias.
                if (pbIndexvalueInt == 65535 || pbIndexvalueInt == 65534)
                {
                    return LanguagePackage.FindKey("CurrentChanel");
                }
                else if (pbIndexvalueInt >= sourceBlockData.Table.RowParams.Count)
                {
                    return targetUI;
                }

                //在源block的行数组中寻找索引行
                RowItemParam pbParam_VLanRow = sourceBlockData.Table.RowParams[pbIndexvalueInt];

                if (pbParam_VLanRow != null)
                {
                    ParamBase uiPb_source = pbParam_VLanRow.GetParamByParamId(relateBlock.AliasParamId);
                    if (uiPb_source != null)
                    {
                        // When ModelNumberHelper.IsS35 is true for the template's model number and
                        // the source alias UiValue is empty, the index parameter's own UiValue is
                        // shown. Otherwise the source alias UiValue is used as is.
                        targetUI = ModelNumberHelper.IsS35(template.ModelNumber) && uiPb_source.UiValue == "" ? indexParam.UiValue : uiPb_source.UiValue;
                    }
                }
            }
            else
            {
                // When the caller supplies a dictionary, it replaces the row search entirely.
                if (sourceOrientateValues != null)
                {
                    // The key starts from the index: its UiValue when UiAttachInformation is set,
                    // else its Value. Then " - " plus the type value and " - " plus the phone
                    // value are added for whichever exist; for example, index "4", type "2" and no
                    // phone give "4 - 2".
                    string searchIndex = indexParam.Value;
                    if (indexParam.UiAttachInformation != null)
                    {
                        searchIndex = indexParam.UiValue;
                    }
                    if (typeParam != null)
                    {
                        searchIndex = searchIndex + " - " + typeParam.Value;
                    }
                    
                    if (phoneNumParam != null)
                    {
                        searchIndex = searchIndex + " - " + phoneNumParam.Value;
                    }

                    // A missing key leaves the result empty.
                    if (sourceOrientateValues.ContainsKey(searchIndex))
                    {
                        targetUI = sourceOrientateValues[searchIndex];
                    }
                }
                else
                {
                    string TargetValue = indexParam.Value;
                    // Rows are also filtered by phone only when the source block's data template
                    // has a phone parameter. If the target row has no phone, rows must then have a
                    // phone value equal to the empty string.
                    ParamBase phonePb_source = sourceBlockData.Table.DataTemplate.GetParamByParamId(relateBlock.PhoneNumParamId);
                    String targetPhoneValue = String.Empty;
                    if (phoneNumParam != null)
                    {
                        targetPhoneValue = phoneNumParam.Value;
                    }

                    List<RowItemParam> foundRows = new List<RowItemParam>();

                    // Rows match on the index's UiValue when it has UiAttachInformation, else on
                    // its raw Value. The type argument is null, so the finders' type-matching
                    // branches are not used from here.
                    if (indexParam.UiAttachInformation != null)
                        FindSourceRowAccordUiValue(ref foundRows, relateBlock, indexParam.UiValue, targetPhoneValue, sourceBlockData, phonePb_source, null);
                    else
                        FindSourceRowAccordValue(ref foundRows, relateBlock, TargetValue, targetPhoneValue, sourceBlockData, phonePb_source, null);
                    
                    // Several rows may match; only the first in table order is used.
                    RowItemParam foundTarget = foundRows.FirstOrDefault();

                    if (foundTarget == null)
                        return targetUI;

                    // The found row must have the alias parameter; its UiValue is the result.
                    targetUI = foundTarget.GetParamByParamId(relateBlock.AliasParamId).UiValue;
                }
            }


            return targetUI;
        }

        /// <summary>
        /// Replaces foundRows with the source rows whose index UiValue equals TargetUI, and tests
        /// phone values only when phonePb_source is non-null. The type test is applied only
        /// together with the phone test. A row passes it if its type equals the given value or if
        /// the related block's TypeValue equals it; in that second case every row passes.
        /// </summary>
        private void FindSourceRowAccordUiValue(ref List<RowItemParam> foundRows, RelatedBlock relateBlock, string TargetUI, string targetPhoneValue, BlockData SourceBlockData, ParamBase phonePb_source, ParamBase targetTypePb = null)
        {
            if (targetTypePb != null)
                foundRows = phonePb_source == null ? SourceBlockData.Table.RowParams.Where(x => { return x.GetParamByParamId(relateBlock.IndexParamId).UiValue.Equals(TargetUI); }).ToList()
                                        : SourceBlockData.Table.RowParams.Where(x => { return x.GetParamByParamId(relateBlock.IndexParamId).UiValue == TargetUI && x.GetParamByParamId(relateBlock.PhoneNumParamId).Value == targetPhoneValue && (x.GetParamByParamId(relateBlock.TypeParamId).Value == targetTypePb.Value || relateBlock.TypeValue == targetTypePb.Value); }).ToList();
            else
                foundRows = phonePb_source == null ? SourceBlockData.Table.RowParams.Where(x => { return x.GetParamByParamId(relateBlock.IndexParamId).UiValue.Equals(TargetUI); }).ToList()
                                        : SourceBlockData.Table.RowParams.Where(x => { return x.GetParamByParamId(relateBlock.IndexParamId).UiValue.Equals(TargetUI) && x.GetParamByParamId(relateBlock.PhoneNumParamId).Value == targetPhoneValue; }).ToList();
        }

        /// <summary>
        /// Filters the same way as FindSourceRowAccordUiValue, but on the raw index Value, compared
        /// with string ==.
        /// </summary>
        private void FindSourceRowAccordValue(ref List<RowItemParam> foundRows, RelatedBlock relateBlock, string TargetValue, string targetPhoneValue, BlockData SourceBlockData, ParamBase phonePb_source, ParamBase targetTypePb = null)
        {
            if (targetTypePb != null)
                foundRows = phonePb_source == null ? SourceBlockData.Table.RowParams.Where(x => { return x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue; }).ToList()
                                        : SourceBlockData.Table.RowParams.Where(x => { return x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue && x.GetParamByParamId(relateBlock.PhoneNumParamId).Value == targetPhoneValue && (x.GetParamByParamId(relateBlock.TypeParamId).Value == targetTypePb.Value || relateBlock.TypeValue == targetTypePb.Value); }).ToList();
            else
            {
                // With no target type, a related block that names both a type parameter id and a
                // TypeValue keeps only rows of that type. For example, TypeParamId 5 with
                // TypeValue "1" keeps rows whose parameter 5 has Value "1".
                if (relateBlock.TypeParamId > 0 && relateBlock.TypeValue != null)
                {
                    foundRows = phonePb_source == null ? SourceBlockData.Table.RowParams.Where(x => { return x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue && x.GetParamByParamId(relateBlock.TypeParamId).Value == relateBlock.TypeValue; }).ToList()
                                            : SourceBlockData.Table.RowParams.Where(x => { return x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue && x.GetParamByParamId(relateBlock.PhoneNumParamId).Value == targetPhoneValue && x.GetParamByParamId(relateBlock.TypeParamId).Value == relateBlock.TypeValue; }).ToList();
                }
                else
                {
                    // Here only the index is compared, plus the phone when phonePb_source exists.
                    foundRows = phonePb_source == null ? SourceBlockData.Table.RowParams.Where(x => { return x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue; }).ToList()
                                            : SourceBlockData.Table.RowParams.Where(x => { return x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue && x.GetParamByParamId(relateBlock.PhoneNumParamId).Value == targetPhoneValue; }).ToList();
                }
            }
        }
    }
}
