/*
 * Fills the choice lists of HDC1200 parameters that point at a system, using the system block's
 * rows as a map from system ID to alias. Both rule entry points do the same setup: they read
 * parameter and block IDs by index from the ComplexLink, look up the blocks through
 * BlockDataFactory, and pass row lists to SetParamBaseRanges, which builds the map and moves each
 * target value onto a key. The targets are the rows of a name block, plus those rows of a second
 * block whose signaling-type parameter holds "4", each list including the block's data template.
 * On a full refresh with no args, the block rule also pads system IDs to four digits and sets up
 * the system ID and alias parameters for hexadecimal entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.DataManager;
using DotNet.Language;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace WELRITO.ComplexRule
{
    public class HDC1200SystemRule : ComlpexRuleBase
    {

        public override int GetLinkType()
        {
            return 20111;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.HDC1200_2014;
        }

        /// <summary>
        /// Runs only for an edit to a non-default row (RowValueChangedArgs); every other call
        /// returns null. The relation must define initiative indexes 0 and 1 and passivity indexes
        /// 0 to 3, since each FirstOrDefault result is dereferenced directly. The result is an
        /// empty list, not the parameters whose ranges changed.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases
            , ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (args == null || !(args is RowValueChangedArgs))
            {
                return null;
            }

            RowValueChangedArgs e = args as RowValueChangedArgs;
            if (e.IsDefaultRow)
            {
                return null;
            }

            // Index 0 supplies the dictionary keys and index 1 the displayed text in
            // SetParamBaseRanges; both are read from rows of the block that index 0 names.
            int idIdParamid0 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int idParamid0 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            int idIdBlockid = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData idIdBlock = BlockDataFactory.Instance.FindBlockData(idIdBlockid, template, false);

            int nameParamid0 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int nameParamkid0 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData nameBlock = BlockDataFactory.Instance.FindBlockData(nameParamkid0, template, false);

            int hdcidParamid0 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int hdcgroupidParamid0 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int signalingTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;

            int hdcidParamkid0 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).BlockId;
            BlockData hdcBlock = BlockDataFactory.Instance.FindBlockData(hdcidParamkid0, template, false);
            // The data template is appended so that it gets the same range and value correction as
            // the existing rows.
            List<RowItemParam> rowParams = new List<RowItemParam>(nameBlock.Table.RowParams);
            rowParams.Add(nameBlock.Table.DataTemplate);
            // This dictionary starts empty, so a name row matching no system ID is set to the
            // first system ID, or to null when the system block has no rows.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            SetParamBaseRanges(idIdBlock, rowParams, idIdParamid0, idParamid0, nameParamid0, dict);//设置呼叫IAPparameter表中的不同ID


            List<RowItemParam> hdcRowParams = new List<RowItemParam>(hdcBlock.Table.RowParams);
            // Next, only rows whose signaling-type parameter (passivity index 3) reads "4" are
            // kept; the other rows of this block keep their current range and value.
            hdcRowParams.Add(hdcBlock.Table.DataTemplate);
            //选择PLESSET时的              
            hdcRowParams = hdcRowParams.Where(x => x.GetParamByParamId(signalingTypeId).Value == "4").ToList();

            // The "0"/None seed lets a target point at no system. A fresh dictionary is needed for
            // the second call because SetParamBaseRanges adds every system ID to the one it is
            // given, and Dictionary.Add throws on a repeated key.
            Dictionary<string, string> dict8 = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };
            SetParamBaseRanges(idIdBlock, hdcRowParams, idIdParamid0, idParamid0, hdcidParamid0, dict8);//设置用户自定义Module间的Range范围
            dict8 = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };
            SetParamBaseRanges(idIdBlock, hdcRowParams, idIdParamid0, idParamid0, hdcgroupidParamid0, dict8);//设置用户自定义Module间的Range范围

            return new List<ParamBase>() { };
        }
        /// <summary>
        /// Runs on a full refresh (args null) and on batch add, batch delete and single delete of
        /// rows; any other args return null. Passivity indexes 0 and 1 here are the system ID and
        /// alias parameters, read on the system block's own rows. Indexes 2 to 5 play the roles
        /// that passivity indexes 0 to 3 have in AppliedPassivityParamRule.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas
            , ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            if (args != null && !(args is BatchAddRowArgs) && !(args is BatchDeleteRowArgs) && !(args is DeleteRowArgs))
            {
                return null;
            }

            int idIdParamid0 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int idParamid0 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int hdcidParamid0 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int hdcgroupidParamid0 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
                               
            int idIdBlockid = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData idIdBlock = BlockDataFactory.Instance.FindBlockData(idIdBlockid, template, false);

            int nameParamid0 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int nameParamkid0 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).BlockId;
            BlockData nameBlock = BlockDataFactory.Instance.FindBlockData(nameParamkid0, template, false);

            int hdcidParamid1 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            int hdcgroupidParamid1 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            int signalingTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5).ParamId;

            int hdcidParamkid0 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).BlockId;
            BlockData hdcBlock = BlockDataFactory.Instance.FindBlockData(hdcidParamkid0, template, false);
            // On a full refresh the system IDs are padded before they become choice keys.
            if (args == null)
            {
                // Only table rows are padded here, because they are the key source for the
                // dictionaries; the data template is padded in the configuration loop below.
                // Example: "12" becomes "0012".
                foreach (RowItemParam rowParam in idIdBlock.Table.RowParams)
                {
                    ParamBase systemRamIDPb = rowParam.GetParamByParamId(hdcidParamid0);
                    systemRamIDPb.Value = systemRamIDPb.Value.PadLeft(4, '0');
                }
            }
            List<RowItemParam> rowParams = new List<RowItemParam>(nameBlock.Table.RowParams);
            rowParams.Add(nameBlock.Table.DataTemplate);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            SetParamBaseRanges(idIdBlock, rowParams, idIdParamid0, idParamid0, nameParamid0, dict);//设置呼叫IAPparameter表中的不同ID


            List<RowItemParam> hdcRowParams = new List<RowItemParam>(hdcBlock.Table.RowParams);
            hdcRowParams.Add(hdcBlock.Table.DataTemplate);
            //选择PLESSET时的              
            hdcRowParams = hdcRowParams.Where(x => x.GetParamByParamId(signalingTypeId).Value == "4").ToList();

            Dictionary<string, string> dict8 = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };
            SetParamBaseRanges(idIdBlock, hdcRowParams, idIdParamid0, idParamid0, hdcidParamid1, dict8);//设置用户自定义Module间的Range范围
            dict8 = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };
            SetParamBaseRanges(idIdBlock, hdcRowParams, idIdParamid0, idParamid0, hdcgroupidParamid1, dict8);//设置用户自定义Module间的Range范围

            // For row add and delete, only the ranges are refreshed; the parameter setup below
            // runs on a full refresh alone.
            if (args != null)
            {
                return new List<BlockData>() { };
            }
            
            List<RowItemParam> rowParams2 = new List<RowItemParam>(idIdBlock.Table.RowParams);
            rowParams2.Add(idIdBlock.Table.DataTemplate);
            foreach (RowItemParam rowParam in rowParams2)
            {
                ParamBase systemRamIDPb = rowParam.GetParamByParamId(hdcidParamid0);
                ParamBase systemAliasPb = rowParam.GetParamByParamId(hdcgroupidParamid0);
                systemRamIDPb.Tag = true;
                systemRamIDPb.Len = 4;
                // After padding, "0ABC" and "D123" match, while "0000" and "E000" match no branch
                // and are reset to the default "0001" below.
                systemRamIDPb.RegexString = "^0[1-9A-F][0-9A-F]{0,2}$|^00[1-9A-F][0-9A-F]{0,1}$|^000[1-9A-F]$|^[1-9A-F][0-9A-F]{0,2}$|^[1-9A-D][0-9A-F]{3}$";
                systemRamIDPb.SetUiType(ParamUiType.ComboBoxText);
                systemRamIDPb.DefaultValue = "0001";
                systemRamIDPb.Enable = true;
                // PadLeft never shortens, so a value longer than four characters stays as it is
                // and then fails the pattern.
                systemRamIDPb.Value = systemRamIDPb.Value.PadLeft(4, '0');
                systemRamIDPb.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.Hexdecimal, 4) { CharacterCasing = CharacterCasing.Upper };
                if (!Regex.IsMatch(systemRamIDPb.Value, systemRamIDPb.RegexString))
                {
                    systemRamIDPb.Value = systemRamIDPb.DefaultValue;
                }

                systemAliasPb.Tag = true;
                systemAliasPb.Len = 3;
                // After padding to three digits, "0A5" and "E0E" match, while "000", "E0F" and
                // "F00" match no branch and reset to "001".
                systemAliasPb.RegexString = "^0[1-9A-F][0-9A-F]{0,2}$|^00[1-9A-F][0-9A-F]{0,1}$|^[1-9A-F][0-9A-F]{0,1}$|^[1-9A-D][0-9A-F]{2}$|^E[0-9A-E]{2}$";
                systemAliasPb.SetUiType(ParamUiType.ComboBoxText);
                systemAliasPb.DefaultValue = "001";
                systemAliasPb.Enable = true;
                systemAliasPb.Value = systemAliasPb.Value.PadLeft(3, '0');
                systemAliasPb.UiValueFormatInfo = new ParamUiValueFormatInfo(UiFormatType.Hexdecimal, 3) { CharacterCasing = CharacterCasing.Upper };
                if (!Regex.IsMatch(systemAliasPb.Value, systemAliasPb.RegexString))
                {
                    systemAliasPb.Value = systemAliasPb.DefaultValue;
                }
            }
            return new List<BlockData>() { };
        }
        #region helper
        /// <summary>
        /// Builds dic from every table row of systemBlock (the data template excluded), keyed by
        /// the systemIDId value with the systemAliasId value as display text. It then gives each
        /// passivity row that range and moves the row's value onto a key. Dictionary.Add throws
        /// ArgumentException if two system rows share an ID, or if an ID equals a key already
        /// seeded into dic, such as "0".
        /// </summary>
        private void SetParamBaseRanges(BlockData systemBlock, List<RowItemParam> passivityRows
            , int systemIDId, int systemAliasId
            , int passivityParamId, Dictionary<string, string> dic)
        {
            List<RowItemParam> systemRows = new List<RowItemParam>(systemBlock.Table.RowParams);

            foreach (RowItemParam row in systemRows)
            {
                ParamBase systemIDpb = row.GetParamByParamId(systemIDId);
                ParamBase systemaliaspb = row.GetParamByParamId(systemAliasId);
                dic.Add(systemIDpb.Value, systemaliaspb.Value);
            }

            foreach (RowItemParam row in passivityRows)
            {
                ParamBase passivitySystemIdPb = row.GetParamByParamId(passivityParamId);

                passivitySystemIdPb.SetRange(dic, true); //设置符合范围

                // A value stored without leading zeros names the padded system ID.
                if (!dic.ContainsKey(passivitySystemIdPb.Value) && dic.ContainsKey(passivitySystemIdPb.Value.PadLeft(4, '0')))
                {
                    passivitySystemIdPb.Value = passivitySystemIdPb.Value.PadLeft(4, '0');
                }
                // A value that is still not a key takes the first key the dictionary enumerates;
                // for an empty dictionary that key is null.
                if (!dic.ContainsKey(passivitySystemIdPb.Value))
                {
                    passivitySystemIdPb.Value = dic.FirstOrDefault().Key;
                }
            }
        }
        #endregion
    }
}
