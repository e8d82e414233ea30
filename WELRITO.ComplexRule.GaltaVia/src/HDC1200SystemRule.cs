/*
 * Keeps the system lists of an HDC1200 configuration in step with the blocks that refer to them.
 * Both rule entry points read block and param IDs by index from the ComplexLink, find the blocks
 * through BlockDataFactory, and pass each referring column to SetParamBaseRanges. That method
 * turns every system row into an ID-to-text choice, sets the result as the column's range and
 * repairs values that match no key. The param rule runs for row value changes outside the default
 * row; the block rule runs for batch adds, deletes and full passes, and on a full pass also pads
 * the system IDs and sets their format and validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data;
using CommonBase.BaseDefine;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 要素HDC1200系统规则
    /// </summary>
    public class HDC1200SystemRule : ComlpexRuleBase
    {
        /// <summary>
        /// 要素类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 20111;
        }

        /// <summary>
        /// 取要素属于产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Special;
        }

        /// <summary>
        /// 应用关联参数规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="relation">要素规则</param>
        /// <param name="args">选项参数</param>
        /// <returns>被删除的被动参数</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Null or empty inputs end the rule with null and change nothing.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Only row value changes reach the lists here; a change on the default row is skipped.
            if (args == null || !(args is RowValueChangedArgs))
            {
                return null;
            }

            RowValueChangedArgs iArgs = args as RowValueChangedArgs;
            if (iArgs.IsDefaultRow)
            {
                return null;
            }

            // The relation must hold initiative entries at indexes 0 and 1, which become the keys
            // and the display texts of every list, and passive entries at indexes 0 to 3.
            // FirstOrDefault gives null for a missing index, so reading ParamId from it throws
            // NullReferenceException.
            int iD1ParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int iD2ParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            int initiativeBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData initBlock = BlockDataFactory.Instance.FindBlockData(initiativeBlockId, template, false);


            int pID1ParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int passivityID1BlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            BlockData passID1Block = BlockDataFactory.Instance.FindBlockData(passivityID1BlockId, template, false);


            int pID2ParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int pAliasParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int signalingTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            int passivityID2BlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).BlockId;
            BlockData passID2Block = BlockDataFactory.Instance.FindBlockData(passivityID2BlockId, template, false);

            // Copying into a new list lets the DataTemplate get the same range and value repair
            // without adding it to Table.RowParams itself.
            List<RowItemParam> passivityID1Rows = new List<RowItemParam>(passID1Block.Table.RowParams);
            passivityID1Rows.Add(passID1Block.Table.DataTemplate);

            Dictionary<string, string> pID1Dic = new Dictionary<string, string>();
            // This first list has no None entry, so each of these values must name one of the
            // systems.
            SetParamBaseRanges(initBlock, passivityID1Rows, iD1ParamId, iD2ParamId, pID1ParamId, pID1Dic);

            List<RowItemParam> passivityAliasRows = new List<RowItemParam>(passID2Block.Table.RowParams);
            passivityAliasRows.Add(passID2Block.Table.DataTemplate);
            // Only rows whose signaling-type param holds the string "4" get the next two lists;
            // the template is included only if its own value is "4", and other rows keep their
            // range.
            passivityAliasRows = passivityAliasRows.Where(x => x.GetParamByParamId(signalingTypeId).Value == "4").ToList();
            // Each list needs a dictionary of its own, because SetParamBaseRanges adds every
            // system to it. Seeding "0" with the localized None text makes "0" a valid choice
            // beside the systems.
            Dictionary<string, string> pAliasDic = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };

            SetParamBaseRanges(initBlock, passivityAliasRows, iD1ParamId, iD2ParamId, pID2ParamId, pAliasDic);

            Dictionary<string, string> pIDDic = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };

            SetParamBaseRanges(initBlock, passivityAliasRows, iD1ParamId, iD2ParamId, pAliasParamId, pIDDic);


            // An empty list reports that no passive params were deleted.
            return new List<ParamBase>();
        }

        /// <summary>
        /// 应用关联表单规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityBlockDatas">被动表单数据集合</param>
        /// <param name="relation">要素规则</param>
        /// <param name="args">选项参数</param>
        /// <param name="template">数据模板</param>
        /// <returns>被删除的被动参数</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Null args means a full pass. Apart from that, only batch adds, batch deletes and
            // single row deletes rebuild the lists; any other event returns null.
            if (args != null && !(args is BatchAddRowArgs)
                && !(args is BatchDeleteRowArgs) && !(args is DeleteRowArgs))
            {
                return null;
            }

            // The two initiative params supply the keys and display texts of every list, while
            // passive indexes 0 and 1 name the ID and alias params that the full pass formats on
            // the initiative block's rows.
            int iSys1MmiParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int iSys2MmiParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            int pSystemIDParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int pSystemAliasParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            int initiativeBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData initBlock = BlockDataFactory.Instance.FindBlockData(initiativeBlockId, template, false);

            int signatureSysIDParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            int passivitySigTypeBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).BlockId;

            BlockData passSigBlock = BlockDataFactory.Instance.FindBlockData(passivitySigTypeBlockId, template, false);


            int passivitySigTypeParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            int passivitySigPhaseParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            // Passive indexes 3 and 4 name the two columns that get the None-headed list; index 5
            // is the filter column, read on the block found through passive index 3.
            int signalingTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            int passivityID2BlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).BlockId;
            BlockData passID2Block = BlockDataFactory.Instance.FindBlockData(passivityID2BlockId, template, false);

            // On a full pass the system IDs are padded before they become choice keys, so the keys
            // match the IDs the later rules read.
            if (args == null)
            {
                foreach (RowItemParam row in initBlock.Table.RowParams)
                {
                    ParamBase idParam = row.GetParamByParamId(pSystemIDParamId);
                    // For example "1F" becomes "001F"; PadLeft never trims, so a value of four or
                    // more characters stays as it is.
                    idParam.Value = idParam.Value.PadLeft(4, '0');
                }
            }

            List<RowItemParam> passivityID2Rows = new List<RowItemParam>(passSigBlock.Table.RowParams);
            passivityID2Rows.Add(passSigBlock.Table.DataTemplate);

            Dictionary<string, string> pID2Dic = new Dictionary<string, string>();
            // The signature block's system-ID column gets the bare system list, with no None
            // entry.
            SetParamBaseRanges(initBlock, passivityID2Rows, iSys1MmiParamId, iSys2MmiParamId, signatureSysIDParamId, pID2Dic);

            List<RowItemParam> passivityAliasRows = new List<RowItemParam>(passID2Block.Table.RowParams);
            passivityAliasRows.Add(passID2Block.Table.DataTemplate);
            passivityAliasRows = passivityAliasRows.Where(x => x.GetParamByParamId(signalingTypeId).Value == "4").ToList();
            Dictionary<string, string> pAliasDic = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };

            SetParamBaseRanges(initBlock, passivityAliasRows, iSys1MmiParamId, iSys2MmiParamId, passivitySigTypeParamId, pAliasDic);

            Dictionary<string, string> pIDDic = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };

            SetParamBaseRanges(initBlock, passivityAliasRows, iSys1MmiParamId, iSys2MmiParamId, passivitySigPhaseParamId, pIDDic);

            if (args == null)
            {
                // The template row is formatted too, so it carries the same length, pattern and
                // default as the real rows.
                List<RowItemParam> rows = new List<RowItemParam>(initBlock.Table.RowParams);
                RowItemParam dataTemplate = initBlock.Table.DataTemplate;
                rows.Add(dataTemplate);
                foreach (RowItemParam row in rows)
                {
                    ParamBase systemIDParam = row.GetParamByParamId(pSystemIDParamId);
                    ParamBase systemAliasParam = row.GetParamByParamId(pSystemAliasParamId);

                    #region 系统
                    systemIDParam.Tag = true;
                    systemIDParam.Len = 4;
                    // Accepts nonzero hex values up to four digits. A four-digit value must start
                    // with 1-D. For example, "001F" and "1F00" pass, while "0000", "E000" and
                    // "FFFF" fail.
                    systemIDParam.RegexString = @"^0[1-9A-F][0-9A-F]{0,2}$|^00[1-9A-F][0-9A-F]{0,1}$|^000[1-9A-F]$|^[1-9A-F][0-9A-F]{0,2}$|^[1-9A-D][0-9A-F]{3}$";
                    systemIDParam.SetUiType(ParamUiType.InputText);
                    systemIDParam.DefaultValue = "0001";
                    systemIDParam.Enable = true;
                    // Padding comes before the check so short entries pass: "1F" becomes "001F"
                    // and matches. A value longer than four characters is not trimmed, fails the
                    // pattern and becomes "0001"; lowercase text fails too, as the match is
                    // case-sensitive.
                    systemIDParam.Value = systemIDParam.Value.PadLeft(4, '0');
                    systemIDParam.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.HexFormat, 4) { CharacterCasing = CharacterCasing.Upper };
                    if (!Regex.IsMatch(systemIDParam.Value, systemIDParam.RegexString))
                    {
                        systemIDParam.Value = systemIDParam.DefaultValue;
                    }
                    #endregion

                    systemAliasParam.Tag = true;
                    systemAliasParam.Len = 3;
                    // Accepts three hex digits, not all zero, whose first digit is 0 to D, plus E
                    // followed by two digits from 0 to E. For example "001", "0FF", "D2F" and
                    // "E0E" pass, while "000", "EEF" and "F00" fail.
                    systemAliasParam.RegexString = @"^0[1-9A-F][0-9A-F]{0,2}$|^00[1-9A-F][0-9A-F]{0,1}$|^[1-9A-F][0-9A-F]{0,1}$|^[1-9A-D][0-9A-F]{2}$|^E[0-9A-E]{2}$";
                    systemAliasParam.SetUiType(ParamUiType.InputText);
                    systemAliasParam.DefaultValue = "001";
                    systemAliasParam.Enable = true;
                    // Short values are padded before the check, so "A" becomes "00A" and passes;
                    // anything the pattern rejects becomes "001".
                    systemAliasParam.Value = systemAliasParam.Value.PadLeft(3, '0');
                    systemAliasParam.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.HexFormat, 3) { CharacterCasing = CharacterCasing.Upper };
                    if (!Regex.IsMatch(systemAliasParam.Value, systemAliasParam.RegexString))
                    {
                        systemAliasParam.Value = systemAliasParam.DefaultValue;
                    }
                }
            }

            return new List<BlockData>();
        }

        /// <summary>
        /// Fills the caller's dictionary in place from the system block's RowParams, keeping any
        /// seed entries, then sets it as the range of one param in each passive row and repairs
        /// that param's value. The system block's DataTemplate adds no choice.
        /// </summary>
        private void SetParamBaseRanges(BlockData systemBlock, List<RowItemParam> passivityRows, int systemIDId,
             int systemAliasId, int passivityParamId, Dictionary<string, string> dic)
        {
            List<RowItemParam> systemRows = new List<RowItemParam>(systemBlock.Table.RowParams);
            foreach (RowItemParam row in systemRows)
            {
                ParamBase systemIDParam = row.GetParamByParamId(systemIDId);
                ParamBase systemAliasParam = row.GetParamByParamId(systemAliasId);
                // Dictionary.Add throws ArgumentException when two system rows share an ID value,
                // or when an ID equals a seeded key such as "0".
                dic.Add(systemIDParam.Value, systemAliasParam.Value);
            }

            foreach (RowItemParam passivityRow in passivityRows)
            {
                ParamBase passivityParam = passivityRow.GetParamByParamId(passivityParamId);
                // The range is set first, and the value is then tested against the same
                // dictionary.
                passivityParam.SetRange(dic, true);
                // A value stored without leading zeros names the padded system ID.
                if (!dic.ContainsKey(passivityParam.Value) && dic.ContainsKey(passivityParam.Value.PadLeft(4, '0')))
                {
                    passivityParam.Value = passivityParam.Value.PadLeft(4, '0');
                }
                if (!dic.ContainsKey(passivityParam.Value))
                {
                    // A value still missing falls back to the first key the dictionary enumerates.
                    // With an empty dictionary FirstOrDefault yields a default pair, so the value
                    // becomes null. Example: with "0" and systems "0001" and "0002", a value "5"
                    // pads to "0005", matches nothing and is replaced.
                    passivityParam.Value = dic.FirstOrDefault().Key;
                }

            }
        }
    }
}
