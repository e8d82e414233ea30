/*
 * Finds the alias text for a row of a target block. It does this by picking a related source block
 * named in a ComplexRule and reading an alias field from a matching row there. GetAlias is the
 * entry point: it reads the index, type and phone-number parameters from the target row and sends
 * rule block 742 to a dedicated list-group lookup. Otherwise it chooses one related block with
 * FindRelateionBlock and loads its data through BlockDataFactory. One-dimensional source blocks
 * are matched row by row in GetTableAliasColoum, while table-kind blocks yield a table name chosen
 * by position in GetTableName.
 */
using DBService.Common;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using BlockType = DBService.Common.EnumsDefine.BlockType;
namespace WELRITO.ComplexRule
{
    // 该规则通常发生在发送端的相关块的处理中，目的是为了获取到相关联的非被控对象的字段值
    public class LinkRuleCommonHelper
    {
        /// <summary>
        /// Backing field for the lazily created shared instance; because it is public, callers can
        /// also assign it directly.
        /// </summary>
        public static LinkRuleCommonHelper _instance = null;
        /// <summary>
        /// Creates the helper on the first read and returns that same object on later reads.
        /// </summary>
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
        /// Compared with rule.BlockID in GetAlias; rules for this block skip related-block
        /// selection and go to GetXPTRxGroupListAlias.
        /// </summary>
        private const int XPTRxGroupList = 742;

        public string GetAlias(
            TemplateBase template,
            RowItemParam targetRow,
            WELRITO.Config.ComplexRule rule,
            Dictionary<string, string> sourceOrientateValues)
        {
            // Missing inputs give an empty alias instead of a lookup.
            if (template == null || targetRow == null || rule == null)
                return string.Empty;

            // The index parameter decides which source row or table is read, so without it nothing
            // can be matched.
            ParamBase indexParam = targetRow.GetParamByParamId(rule.IndexParamId);
            if (indexParam == null)
            {
                return string.Empty;
            }

            ParamBase typeParam = null;
            // 该规则关联块的类型(普通块是类型字段;带类型块也表示块类型)
            string targetTypeValue = null;
            // A TypeParamId of zero or less leaves targetTypeValue null, and FindRelateionBlock
            // can then choose only when the rule has exactly one related block.
            if (rule.TypeParamId > 0)
            {
                typeParam = targetRow.GetParamByParamId(rule.TypeParamId);
                if (typeParam != null)
                {
                    targetTypeValue = typeParam.Value;
                }
            }

            ParamBase phoneNumParam = null;
            // The phone number is optional; when present it becomes part of the match key or of
            // the row filter.
            if (rule.PhoneNumId > 0)
            {
                phoneNumParam = targetRow.GetParamByParamId(rule.PhoneNumId);
            }

            // This check comes after the type and phone lookups but before any related block is
            // chosen, so for block 742 only the index parameter is used.
            if (XPTRxGroupList == rule.BlockID)
            {
                return GetXPTRxGroupListAlias(template, targetRow, rule);
            }

            RelatedBlock relateBlock = FindRelateionBlock(rule, targetTypeValue, template);
            if (relateBlock == null)
            {
                return string.Empty;
            }
            BlockData sourceBlockData = BlockDataFactory.Instance.FindBlockData(relateBlock.BlockID, template, false);
            if (sourceBlockData == null)
            {
                return string.Empty;
            }

            string targetAlias = string.Empty;
            // The source block type picks the lookup: one-dimensional blocks give a row alias,
            // TableKind gives a table name, and any other type leaves the alias empty.
            if (BlockTypeBase.IsBlockOneDimen(sourceBlockData.BlockType))
            {
                targetAlias = GetTableAliasColoum(relateBlock,
                    indexParam,
                    rule,
                    template,
                    sourceBlockData,
                    sourceOrientateValues,
                    phoneNumParam,
                    typeParam);
            }
            else if (sourceBlockData.BlockType == BlockType.TableKind)
            {
                targetAlias = GetTableName(relateBlock, indexParam, rule, template, sourceBlockData);
            }

            return targetAlias;
        }

        private string GetXPTRxGroupListAlias(TemplateBase template, RowItemParam rowItem, WELRITO.Config.ComplexRule rule)
        {

            // Stays empty when no related block has a matching row.
            string resultAlias = string.Empty;

            // 本地列表组编号
            string IdValue_Aim = rowItem.GetParamByParamId(rule.IndexParamId).Value;
            // Related blocks are tried in collection order and the first one that yields a row
            // wins; blocks without data are skipped.
            foreach (RelatedBlock relatedBlock in rule.RelatedBlockCollection)
            {
                BlockData sourceBlockData = BlockDataFactory.Instance.FindBlockData(relatedBlock.BlockID, template, false);
                if (sourceBlockData == null)
                {
                    continue;
                }

                // 字段“类型”的ID
                int TypeId_Source = relatedBlock.TypeParamId;
                // 字段“类型”的值
                string TypeValue_Source = relatedBlock.TypeValue;

                // 判断条件：过滤列表组“列表组ID”和“编号及标签-编号”中不相关内容
                int Id_Source = relatedBlock.IndexParamId;

                // 过滤的目标列表
                List<RowItemParam> filteRows = sourceBlockData.Table.RowParams.Where(x => x.GetParamByParamId(TypeId_Source).Value.Equals(TypeValue_Source)).ToList();

                // Rows are first narrowed to those whose type field equals the block's configured
                // TypeValue, then matched on index, e.g. target index "3" with TypeValue "1" takes
                // the first row whose type is "1" and index is "3".
                RowItemParam foundRow = filteRows.FirstOrDefault(x => x.GetParamByParamId(Id_Source).Value.Equals(IdValue_Aim));
                if (foundRow != null)
                {
                    resultAlias = foundRow.GetParamByParamId(relatedBlock.AliasParamId).Value;
                    break;
                }

            }
            return resultAlias;
        }

        /// <summary>
        /// Picks the one related block whose type fits targetTypeValue, checking candidates in
        /// collection order and skipping null entries and blocks without data.
        /// </summary>
        private WELRITO.Config.RelatedBlock FindRelateionBlock(WELRITO.Config.ComplexRule rule, string targetTypeValue, TemplateBase template)
        {
            // 如果没有相关块，则无需运行“相关块编辑规则”
            if ((rule.RelatedBlockCollection == null) || (!rule.RelatedBlockCollection.Any()))
            {
                return null;
            }

            // 只有一个相关块
            if (rule.RelatedBlockCollection.Count == 1)
            {
                // With a single related block no type match is needed, so it is returned even when
                // targetTypeValue is null.
                return rule.RelatedBlockCollection.FirstOrDefault();
            }

            // Several candidates can only be told apart by type, so a null type value ends the
            // search.
            if (targetTypeValue == null)
            {
                return null;
            }

            List<string> typeValueList = new List<string>();
            foreach (RelatedBlock relateBlock in rule.RelatedBlockCollection)
            {
                if (relateBlock == null)
                {
                    continue;
                }
                BlockData relatedBlockData = BlockDataFactory.Instance.FindBlockData(relateBlock.BlockID, template, false);
                if (relatedBlockData == null)
                {
                    continue;
                }

                if (BlockTypeBase.IsBlockOneDimen(relatedBlockData.BlockType))
                {
                    ParamBase typeParam_source = relatedBlockData.Table.DataTemplate.GetParamByParamId(relateBlock.TypeParamId);
                    // A block is kept if any of these holds: its template type field exists and
                    // has the target value; it has no such field and its configured TypeValue
                    // equals the target; or the field's Id is neither 2 nor 78 and its
                    // CollectionRange has the target as a key. For example, a field with Id 5
                    // whose range holds key "4" accepts target "4" even when the field's own value
                    // is "1".
                    if ((typeParam_source == null || typeParam_source.Value != targetTypeValue) && !(typeParam_source == null && targetTypeValue == relateBlock.TypeValue) && !(typeParam_source != null && typeParam_source.Id != 2 && typeParam_source.Id != 78 && typeParam_source.CollectionRange != null && typeParam_source.CollectionRange.Values.ContainsKey(targetTypeValue)))
                    {
                        continue;
                    }
                    return relateBlock;
                }
                else if (relatedBlockData.BlockType == BlockType.TableKind)
                {
                    // Earlier entries have already failed to match, so this returns the first
                    // table-kind block whose TypeValue equals targetTypeValue.
                    typeValueList.Add(relateBlock.TypeValue);
                    if (typeValueList.Contains(targetTypeValue))
                    {
                        return relateBlock;
                    }
                }
            }

            // No candidate fits, and GetAlias then returns an empty string.
            return null;
        }

        // 更新相关块按其索引查代码
        private string GetTableName(RelatedBlock relateBlock,
            ParamBase targetIndexPb,
            WELRITO.Config.ComplexRule rule,
            TemplateBase template,
            BlockData blockData)
        {
            string tableName = string.Empty;
            if ((relateBlock == null) || (rule == null) || (targetIndexPb == null))
            {
                return tableName;
            }

            string indexUIValue = targetIndexPb.Value;
            // The index value must be a decimal integer string.
            int sourceIndex = int.Parse(targetIndexPb.Value);
            // A Min of 1 marks 1-based numbering, e.g. value "3" becomes index 2 and selects the
            // third TableParams entry.
            if (targetIndexPb.Min.ToString() == "1")
                sourceIndex--;

            if (blockData == null)
            {
                return tableName;
            }

            // An index past the end of TableParams gives an empty name.
            if (sourceIndex >= blockData.Table2D.TableParams.Count)
            {
                return tableName;
            }

            TableParam targetTableParam = blockData.Table2D.TableParams[sourceIndex];
            if (targetTableParam != null)
            {
                tableName = targetTableParam.Name;
            }

            return tableName;
        }

        // 更新相关块按条目获取别名栏位
        private string GetTableAliasColoum(RelatedBlock relateBlock,
            ParamBase indexParam,
            WELRITO.Config.ComplexRule rule,
            TemplateBase template,
            BlockData sourceBlockData,
            Dictionary<string, string> sourceOrientateValues,
            ParamBase phoneNumParam = null,
            ParamBase typeParam = null)
        {
            string targetAlias = string.Empty;

            // ParamIsID 0 treats the index as a row position; any other value treats it as an
            // identifying value that is searched for.
            if (rule.ParamIsID == 0)
            {
                // 目标块索引等于源块索引
                int targetIndex = int.Parse(indexParam.Value);
                // Same 1-based adjustment as in GetTableName, so with Min 1 the raw value "1"
                // reads row 0.
                if (indexParam.Min.ToString() == "1")
                    targetIndex--;
                // Compared after the adjustment, so with Min 1 the raw values 65536 and 65535
                // reach this branch; it returns the localized text for key "CurrentChanel" before
                // any bounds check.
                if (targetIndex == 65535 || targetIndex == 65534)
                {

                    return LanguagePackage.FindKey("CurrentChanel");
                }
                if (targetIndex >= sourceBlockData.Table.RowParams.Count)
                {
                    return targetAlias;
                }

                RowItemParam row = sourceBlockData.Table.RowParams[targetIndex];
                if (row == null)
                {
                    return targetAlias;
                }
                ParamBase aliasPb_source = row.GetParamByParamId(relateBlock.AliasParamId);
                if (aliasPb_source != null)
                {
                    // The display form of the alias is returned, not its raw value.
                    targetAlias = aliasPb_source.UiValue;
                }
            }
            else
            {
                if (sourceOrientateValues != null)
                {
                    // The key is built the same way as the keys of sourceOrientateValues: the
                    // index value, or its display value when UiAttachInformation is set.
                    string key = indexParam.Value;
                    if (indexParam.UiAttachInformation != null)
                    {
                        key = indexParam.UiValue;
                    }

                    if (typeParam != null)
                    {
                        // Type and phone are appended with " - ", e.g. index "5", type "2", phone
                        // "100" give key "5 - 2 - 100".
                        key = key + " - " + typeParam.Value;
                    }

                    if (phoneNumParam != null)
                    {
                        key = key + " - " + phoneNumParam.Value;
                    }

                    // A key that is not in the dictionary leaves the alias empty.
                    if (sourceOrientateValues.ContainsKey(key))
                    {
                        targetAlias = sourceOrientateValues[key];
                    }
                }
                else
                {
                    string targetIndexValue = indexParam.Value;
                    // Whether the source template has a phone field decides whether source rows
                    // are also filtered by phone number.
                    ParamBase phoneParam_source = sourceBlockData.Table.DataTemplate.GetParamByParamId(relateBlock.PhoneNumParamId);
                    string targetPhoneNum = string.Empty;
                    if (phoneNumParam != null) // 手机号
                    {
                        targetPhoneNum = phoneNumParam.Value;
                    }

                    // 根据他们的索引在相关块的数据中获得别名列项值
                    List<RowItemParam> foundRows = new List<RowItemParam>();
                    // Matches on the display value when the index has UiAttachInformation, as the
                    // dictionary path does.
                    if (indexParam.UiAttachInformation != null)
                    {
                        // Both helpers get null as the last argument here, so only their no-type
                        // branches run from this method.
                        FindSourceRowAccordUiValue(ref foundRows, relateBlock, indexParam.UiValue, targetPhoneNum, sourceBlockData, phoneParam_source, null);
                    }
                    else
                    {
                        FindSourceRowAccordValue(ref foundRows, relateBlock, targetIndexValue, targetPhoneNum, sourceBlockData, phoneParam_source, null);
                    }
                    RowItemParam targetRow = null;
                    if (typeParam != null)
                    {
                        // If the block has no TypeValueInt, the first found row is accepted;
                        // otherwise the row's type field must equal the block's TypeValue.
                        targetRow = foundRows.FirstOrDefault(x =>
                        {
                            ParamBase pb = x.GetParamByParamId(relateBlock.TypeParamId);
                            if (!relateBlock.TypeValueInt.HasValue)
                            {
                                return true;
                            }
                            else
                            {
                                return pb != null && pb.Value == relateBlock.TypeValue;
                            }
                        });
                    }
                    else
                    {
                        targetRow = foundRows.FirstOrDefault();
                    }

                    if (targetRow == null)
                    {
                        return targetAlias;
                    }

                    // The first matching row supplies the display value of the block's alias
                    // field.
                    targetAlias = targetRow.GetParamByParamId(relateBlock.AliasParamId).UiValue;
                }
            }

            return targetAlias;
        }

        /// <summary>
        /// Replaces foundRows with a new list of source rows whose index field's display value
        /// equals TargetUI. Rows must also match the phone number when the source has a phone
        /// field. With a type parameter and a phone field, the row type or the block's TypeValue
        /// must also equal its value.
        /// </summary>
        private void FindSourceRowAccordUiValue(ref List<RowItemParam> foundRows, RelatedBlock relateBlock, string TargetUI, string targetPhoneValue, BlockData SourceBlockData, ParamBase phonePb_source, ParamBase targetTypePb = null)
        {
            if (targetTypePb != null)
            {
                if (phonePb_source != null)
                {
                    foundRows = SourceBlockData.Table.RowParams.Where(x => x.GetParamByParamId(relateBlock.IndexParamId).UiValue == TargetUI && x.GetParamByParamId(relateBlock.PhoneNumParamId).Value == targetPhoneValue && (x.GetParamByParamId(relateBlock.TypeParamId).Value == targetTypePb.Value || relateBlock.TypeValue == targetTypePb.Value)).ToList();
                }
                else
                {
                    // With a type parameter but no phone field, only the index display value is
                    // compared.
                    foundRows = SourceBlockData.Table.RowParams.Where(x => x.GetParamByParamId(relateBlock.IndexParamId).UiValue.Equals(TargetUI)).ToList();
                }
            }
            else
            {
                if (phonePb_source != null)
                {
                    foundRows = SourceBlockData.Table.RowParams.Where(x => x.GetParamByParamId(relateBlock.IndexParamId).UiValue.Equals(TargetUI) && x.GetParamByParamId(relateBlock.PhoneNumParamId).Value == targetPhoneValue).ToList();
                }
                else
                {
                    foundRows = SourceBlockData.Table.RowParams.Where(x => x.GetParamByParamId(relateBlock.IndexParamId).UiValue.Equals(TargetUI)).ToList();
                }
            }
        }

        /// <summary>
        /// Works like FindSourceRowAccordUiValue but compares the raw Value of the index field with
        /// TargetValue.
        /// </summary>
        private void FindSourceRowAccordValue(ref List<RowItemParam> foundRows, RelatedBlock relateBlock, string TargetValue, string targetPhoneValue, BlockData SourceBlockData, ParamBase phonePb_source, ParamBase targetTypePb = null)
        {
            if (targetTypePb != null)
            {
                if (phonePb_source != null)
                {
                    foundRows = SourceBlockData.Table.RowParams.Where(x => x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue && x.GetParamByParamId(relateBlock.PhoneNumParamId).Value == targetPhoneValue && (x.GetParamByParamId(relateBlock.TypeParamId).Value == targetTypePb.Value || relateBlock.TypeValue == targetTypePb.Value)).ToList();
                }
                else
                {
                    foundRows = SourceBlockData.Table.RowParams.Where(x => x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue).ToList();
                }
            }
            else
            {
                // Without a type parameter, rows are still filtered by the block's own type when
                // it has one, e.g. TypeParamId 7 and TypeValue "2" keep only rows whose field 7
                // holds "2".
                if (relateBlock.TypeParamId > 0 && relateBlock.TypeValue != null)
                {
                    if (phonePb_source != null)
                        foundRows = SourceBlockData.Table.RowParams.Where(x => x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue && x.GetParamByParamId(relateBlock.PhoneNumParamId).Value == targetPhoneValue && x.GetParamByParamId(relateBlock.TypeParamId).Value == relateBlock.TypeValue).ToList();
                    else
                        foundRows = SourceBlockData.Table.RowParams.Where(x => x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue && x.GetParamByParamId(relateBlock.TypeParamId).Value == relateBlock.TypeValue).ToList();
                }
                else
                {
                    // The block has no usable type, so rows are matched on index, plus phone
                    // number when the source has a phone field.
                    if (phonePb_source != null)
                        foundRows = SourceBlockData.Table.RowParams.Where(x => x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue && x.GetParamByParamId(relateBlock.PhoneNumParamId).Value == targetPhoneValue).ToList();
                    else
                        foundRows = SourceBlockData.Table.RowParams.Where(x => x.GetParamByParamId(relateBlock.IndexParamId).Value == TargetValue).ToList();
                }
            }
        }
    }
}
