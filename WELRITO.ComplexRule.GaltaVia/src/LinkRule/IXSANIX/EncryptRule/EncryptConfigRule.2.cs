/*
 * Maintains a key-list table's length, value and mark columns from three flags that allow key
 * lengths of 10, 32 and 64 characters. Both entry points read the flags from initiative indexes 0,
 * 1 and 2 and find the key-list block and its three column ids. They build a range of the checked
 * lengths ("0"→10, "1"→32, "2"→64) and call UpdateKeyList. The param path runs on value changes:
 * if all flags are cleared it warns and writes the changed value back, otherwise it returns the
 * table when rows changed. The block path runs only when args is null, and it turns the 10 flag on
 * when none is set. UpdateKeyList applies the range to the data template and each row, replaces a
 * length that is out of range, sets hex input rules, and trims values or pads them with F.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.EncryptRule
{
    /// <summary>
    /// 明密钥链路配置参数
    /// </summary>
    public class EncryptConfigRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 9040;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
                return null;

            // Only value-change events continue; other args return null.
            var valueArgs = args as ValueChangedArgs;
            if(valueArgs == null)
                return null;

            // UpdateKeyList sets this when it removes a row or trims or pads a value, and it
            // decides whether the table is returned.
            bool isFresh = false;

            List<ParamBase> retParams = new List<ParamBase>();

            // Initiative indexes 0, 1 and 2 are the 10, 32 and 64 flags, which are compared below
            // as the strings "0" and "1".
            int digChannelKeyCharIIdLId_10 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int digChannelKeyCharIIdLId_32 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int digChannelKeyCharIIdLId_64 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int initKeyListBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var digChannelKeyCharIIdL_10 = initiativeParamBases.FirstOrDefault(x => x.Id == digChannelKeyCharIIdLId_10);
            var digChannelKeyCharIIdL_32 = initiativeParamBases.FirstOrDefault(x => x.Id == digChannelKeyCharIIdLId_32);
            var digChannelKeyCharIIdL_64 = initiativeParamBases.FirstOrDefault(x => x.Id == digChannelKeyCharIIdLId_64);

            BlockDataFactory.Instance.FindBlockData(initKeyListBlockId, template, false);

            //key定位
            int keylenLocationId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // Passivity indexes 0, 1 and 2 give the length, value and mark columns, and the block
            // id of index 0 gives the key-list block that holds them.
            int keyLocationId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int keyMarkLocationId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int keyListBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var keyListBlockData = BlockDataFactory.Instance.FindBlockData(keyListBlockId, template, false);
            // Clearing the last checked length is refused, because the length range would
            // otherwise be empty.
            if (digChannelKeyCharIIdL_10.Value == "0" && digChannelKeyCharIIdL_32.Value == "0" && digChannelKeyCharIIdL_64.Value == "0")
            {
                //通知用户
                var noneTip = LanguagePackage.FindKey("Atleast1optionTip");
                var msg = new MessageEventArgs(noneTip, MessageTypeEnum.Warn);
                this.OnMessageHandler(msg);

                //默认值为0， 无参可选项为重新赋值
                args.CurrentParamBase.Value = valueArgs.ChangedValue;
                // Returning only the edited param leaves the key list untouched in this case.
                return new List<ParamBase>() { args.CurrentParamBase };
            }
            // Keys keep their fixed positions even with gaps. For example, checking 10 and 64
            // gives {"0": "10", "2": "64"}, so a row set to "2" stays valid.
            Dictionary<string, string> lenRange = new Dictionary<string, string>();


            if (digChannelKeyCharIIdL_10.Value == "1")
            {
                lenRange.Add("0", "10");
            }
            if (digChannelKeyCharIIdL_32.Value == "1")
            {
                lenRange.Add("1", "32");
            }
            if (digChannelKeyCharIIdL_64.Value == "1")
            {
                lenRange.Add("2", "64");
            }
            UpdateKeyList(keyListBlockData, lenRange, keylenLocationId, keyLocationId, keyMarkLocationId, valueArgs, ref isFresh);

            // Returning the table tells the caller to refresh it; if nothing changed, the list
            // stays empty.
            if (isFresh)
            {
                retParams.Add(keyListBlockData.Table);
            }
            return retParams;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Any event argument returns null here, so this path runs only when args is null.
            if (args != null)
            {
                return null;
            }

            int digChannelKeyCharIIdLId_10 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int digChannelKeyCharIIdLId_32 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int digChannelKeyCharIIdLId_64 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int initKeyListBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var digChannelKeyCharIIdL_10 = initiativeParamBases.FirstOrDefault(x => x.Id == digChannelKeyCharIIdLId_10);
            var digChannelKeyCharIIdL_32 = initiativeParamBases.FirstOrDefault(x => x.Id == digChannelKeyCharIIdLId_32);
            var digChannelKeyCharIIdL_64 = initiativeParamBases.FirstOrDefault(x => x.Id == digChannelKeyCharIIdLId_64);

            BlockDataFactory.Instance.FindBlockData(initKeyListBlockId, template, false);

            //key定位
            int keylenLocationId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int keyLocationId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int keyMarkLocationId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int keyListBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var keyListBlockData = BlockDataFactory.Instance.FindBlockData(keyListBlockId, template, false);

            // Instead of warning as the param path does, this path switches the 10 option on, so
            // the range always has at least one entry.
            if (digChannelKeyCharIIdL_10.Value == "0" && digChannelKeyCharIIdL_32.Value == "0" && digChannelKeyCharIIdL_64.Value == "0")
            {
                digChannelKeyCharIIdL_10.Value = "1";
            }

            Dictionary<string, string> lenRange = new Dictionary<string, string>();

            if (digChannelKeyCharIIdL_10.Value == "1")
            {
                lenRange.Add("0", "10");
            }
            if (digChannelKeyCharIIdL_32.Value == "1")
            {
                lenRange.Add("1", "32");
            }
            if (digChannelKeyCharIIdL_64.Value == "1")
            {
                lenRange.Add("2", "64");
            }

            bool isFresh = false;
            // The isFresh result is not used here, and the passivity blocks are returned whatever
            // changed.
            UpdateKeyList(keyListBlockData, lenRange, keylenLocationId, keyLocationId, keyMarkLocationId, args, ref isFresh);
            return passivityBlockDatas;
        }

        private void UpdateKeyList(BlockData keyListBlock, Dictionary<string, string> keyLenDic, int keyLenId, int keyValueId, int keyMarkId, BaseSourceArgs args, ref bool isFresh)
        {
            List<RowItemParam> dataTable = new List<RowItemParam>();
            // The data template goes first so that rows created later inherit the same range and
            // input rules. The rows are copied into a separate list, so removing rows from
            // RowParams below does not disturb this loop.
            dataTable.Add(keyListBlock.Table.DataTemplate);
            dataTable.AddRange(keyListBlock.Table.RowParams);
            for (int i = 0; i < dataTable.Count; i++)
            {
                var row = dataTable[i];
                var keyLenParam = row.GetParamByParamId(keyLenId);
                var keyValueParam = row.GetParamByParamId(keyValueId);
                var keyMarkParam = row.GetParamByParamId(keyMarkId);

                // A length no longer in range becomes the first key in insertion order. For
                // example, with only 32 checked, any row gets "1".
                keyLenParam.SetRange(keyLenDic, true);
                if (!keyLenDic.ContainsKey(keyLenParam.Value))
                {
                    //处理非法范围
                    keyLenParam.Value = keyLenDic.Keys.FirstOrDefault();
                }

                keyValueParam.UiValueFormatInfo = new ParamUiValueFormatInfo() { CharacterCasing = System.Windows.Controls.CharacterCasing.Upper };
                // Len comes from the shown length text, so a row whose length is "1" (shown as
                // "32") gets Len 32. The regex accepts hex digits with at least one non-zero
                // digit.
                keyValueParam.Len = Convert.ToInt32(keyLenParam.UiValue);
                keyValueParam.RegexString = "0*[1-9A-F][0-9A-F]*";
                keyValueParam.SetUiType(ParamUiType.TextNumberFilterUpper);
                //mark为0时锁定行为不可修改。
                if (keyMarkParam.Value == "0")
                {
                    keyValueParam.Tag = true;
                }
                // Rows with mark "1" whose value does not match the new length are removed from
                // the table on value changes, and continue skips the trim and pad below. On other
                // events they are trimmed or padded like the other rows.
                if (keyMarkParam.Value == "1")
                {
                    if (keyValueParam.Value.Length > keyValueParam.Len || keyValueParam.Value.Length < keyValueParam.Len)
                    {
                        if(args is ValueChangedArgs)
                        {
                            isFresh = true;
                            keyListBlock.Table.RowParams.Remove(row);
                            continue;
                        }
                    }
                }
                //长度大：
                //情况1：RowParams里长度比从控制关联表里查到的长度大，char10长度大于10,char32长度大于32.举例：char32长度33：删掉第33个byte
                if (keyValueParam.Value.Length > keyValueParam.Len)
                {
                    isFresh = true;
                    keyValueParam.Value = keyValueParam.Value.Remove(keyValueParam.Len);
                }
                //情况2：长度比keyLen短，末尾补F
                else if (keyValueParam.Value.Length < keyValueParam.Len)
                {
                    isFresh = true;
                    // For example, "1A" with Len 10 becomes "1AFFFFFFFF".
                    keyValueParam.Value = keyValueParam.Value.PadRight(keyValueParam.Len, 'F');
                }
            }
        }
    }
}
