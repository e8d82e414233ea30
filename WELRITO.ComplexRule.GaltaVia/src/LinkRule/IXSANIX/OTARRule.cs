/*
 * Normalizes two 64-hex-digit key parameters and re-encrypts whichever key a single-block update
 * changed, each with a fresh random number. On the first pass, when there are no args or an
 * initiative parameter is null, both keys are set up as 64-character hex fields with spaces
 * removed, and all four values are snapshotted into a dictionary. A later single-block pass
 * compares the current values with that snapshot: if nothing differs it returns at once, otherwise
 * it encrypts the changed key, records the new random number, and snapshots again. A BaseHgc pass
 * only raises a confirmation when a specific initiative value changes while key data is non-zero.
 * The snapshot must exist before any single-block pass, since the lookups use the dictionary
 * indexer.
 */
using System;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Text;
using DotNet.Language;
using ImportTrunkAirKeyNS;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Link rule 2100 for IXSANIX: keeps the transmit and store keys as 64-character hex strings and
    /// re-encrypts them with fresh random data when a single-block update changes them.
    /// </summary>
    public class OTARRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2100;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// Splits on spaces, dropping empty pieces, and joins the rest, so "AB CD  EF" becomes
        /// "ABCDEF".
        /// </summary>
        private string GetString(string paramvalue)
        {
            List<string> lstvalue = paramvalue.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            string valuestr = string.Empty;
            lstvalue.ForEach(str => { valuestr += str; });
            return valuestr;
        }
        #region 保存之前的所有值
        /// <summary>
        /// Snapshot keyed by parameter Id. The two keys are stored by Value and the two random-data
        /// parameters by UiValue, matching the properties the single-block comparison reads.
        /// </summary>
        private Dictionary<int, string> _initAllValue = new Dictionary<int, string>();
        #endregion
        #region 保存之前的所有值
        /// <summary>
        /// Clears the snapshot first, so an Id already stored is not added twice, which would make
        /// Dictionary.Add throw.
        /// </summary>
        private void SavePrevAllValue(ParamBase TransmitKeyParamBase, ParamBase StoreKeyParamBase, ParamBase RandomDataforTransmitKeyParamBase, ParamBase RandomDataforStoreKeyParamBase)
        {
            _initAllValue.Clear();
            _initAllValue.Add(TransmitKeyParamBase.Id, TransmitKeyParamBase.Value);
            _initAllValue.Add(StoreKeyParamBase.Id, StoreKeyParamBase.Value);

            _initAllValue.Add(RandomDataforTransmitKeyParamBase.Id, RandomDataforTransmitKeyParamBase.UiValue);
            _initAllValue.Add(RandomDataforStoreKeyParamBase.Id, RandomDataforStoreKeyParamBase.UiValue);
        }
        #endregion
        /// <summary>
        /// 关联关系参数规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing or empty input leaves the passive parameters untouched; null is returned
            // instead of the collection.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
                return null;

            // Initial setup pass, also taken when any initiative entry is null. It fixes the key
            // formats and records the baseline that the single-block branch compares against.
            if (args == null || initiativeParamBases.Contains(null))
            {
                // Passive relation indexes 0 and 1 are the transmit and store keys; 3 and 4 are
                // their random-data parameters. Index 2 is not used here.
                ParamBase transmitkeyparambase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);//传输密钥
                transmitkeyparambase.SetUiType(ParamUiType.HexString);
                transmitkeyparambase.RegexString = "^[0-9a-fA-F]{64}";
                transmitkeyparambase.Len = 64;
                // Spaces are stripped so that, for example, "0A 1B …" becomes a continuous hex
                // string matching the 64-character regex and length.
                transmitkeyparambase.Value = GetString(transmitkeyparambase.Value);
                ParamBase storekeyparambase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);//存储密钥
                storekeyparambase.SetUiType(ParamUiType.HexString);
                storekeyparambase.RegexString = "^[0-9a-fA-F]{64}";
                storekeyparambase.Len = 64;
                storekeyparambase.Value = GetString(storekeyparambase.Value);
                ParamBase RandomDataforTransmitKeyParamBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                ParamBase RandomDataforStoreKeyParamBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
                // Baseline is taken after normalization, so stripping the spaces by itself never
                // counts as a change later.
                SavePrevAllValue(transmitkeyparambase, storekeyparambase, RandomDataforTransmitKeyParamBase, RandomDataforStoreKeyParamBase);
            }
            else if (args.Source == UpdateSource.BaseHgc)
            {
                // Assumes BaseHgc args are ValueChangedArgs. The rule reacts only when the changed
                // parameter is initiative index 2.
                ParamBase changedParamBase = (args as ValueChangedArgs).CurrentParamBase;
                ParamBase RandomDataforTransmitKeyParamBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);

                if (changedParamBase.Id != RandomDataforTransmitKeyParamBase.Id)
                    return null;

                #region 密钥更新保护，提示是否更新密钥以及数据
                //变化的
                ParamBase VoiceRandomDataforTransmitKeyParamBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                //不变的
                ParamBase VoiceRandomDataforStoreKeyParamBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                // Sixty-four '0' characters: key data equal to this on both initiative indexes 0
                // and 1 skips the confirmation.
                string defaultStr = new string('0', 64);

                // Either value differing from all zeros is enough to raise the prompt. The branch
                // still falls through and returns the passive collection unchanged.
                if (VoiceRandomDataforTransmitKeyParamBase.Value != defaultStr || VoiceRandomDataforStoreKeyParamBase.Value != defaultStr)
                {
                    string msg = string.Format(LanguagePackage.FindKey("RadioIDChanged"));
                    OnMessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Confirm));
                }
                #endregion 密钥更新保护
            }
            else if (args.Source == UpdateSource.SingleBlock)
            {
                ParamBase transmitkeyparambase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);//传输密钥
                ParamBase storekeyparambase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);//存储密钥
                ParamBase RandomDataforTransmitKeyParamBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                ParamBase RandomDataforStoreKeyParamBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);

                #region 如果一致 返回
                // No change since the last snapshot, so nothing is re-encrypted and no new random
                // numbers are consumed.
                if (transmitkeyparambase.Value == _initAllValue[transmitkeyparambase.Id] && storekeyparambase.Value == _initAllValue[storekeyparambase.Id]
                    && RandomDataforTransmitKeyParamBase.UiValue == _initAllValue[RandomDataforTransmitKeyParamBase.Id] && RandomDataforStoreKeyParamBase.UiValue == _initAllValue[RandomDataforStoreKeyParamBase.Id])
                    return passivityParamBases;
                #endregion

                #region 调用密钥没有改变，由随机因子变化，只能是由更换空口磁盘工程出来的
                // One helper instance supplies both random numbers and performs both encryptions.
                ImportTrunkAirKeyCLR keyClr = new ImportTrunkAirKeyCLR("",11111111);
                // Two separate draws, one per key, even when only one key ends up being
                // re-encrypted.
                uint transmitRandom = keyClr.GetRandomData();
                uint storeRandom = keyClr.GetRandomData();

                // Key index passed to EncryptOTARKey: 1 for the transmit key, 0 for the store key.
                int transmitKeyIndex = 1;
                int storeKeyIndex = 0;

                // Both keys are parsed from their current Values before either check. A 64-digit
                // Value yields 32 bytes.
                byte[] btmp = GetByteArray(transmitkeyparambase.Value);
                byte[] byTmp = GetByteArray(storekeyparambase.Value);
                // The transmit key is re-encrypted only if its own Value changed. The store key
                // below is likewise re-encrypted only if its own Value changed.
                if (transmitkeyparambase.Value != _initAllValue[transmitkeyparambase.Id])
                {
                    // The random number used for this key is stored as decimal text in UiValue,
                    // next to the encrypted key.
                    RandomDataforTransmitKeyParamBase.UiValue = transmitRandom.ToString();
                    keyClr.EncryptOTARKey(btmp, (byte)2, transmitRandom, transmitKeyIndex);

                    transmitkeyparambase.SetUiType(ParamUiType.HexString);
                    transmitkeyparambase.RegexString = "^[0-9a-fA-F]{64}";
                    transmitkeyparambase.Len = 64;
                    // The array handed to EncryptOTARKey is the one formatted back into Value,
                    // byte-swapped in pairs by GetHexString.
                    transmitkeyparambase.Value = GetHexString(btmp);
                }
                if (storekeyparambase.Value != _initAllValue[storekeyparambase.Id])
                {
                    RandomDataforStoreKeyParamBase.UiValue = storeRandom.ToString();
                    keyClr.EncryptOTARKey(byTmp, (byte)2, storeRandom, storeKeyIndex);

                    storekeyparambase.SetUiType(ParamUiType.HexString);
                    storekeyparambase.RegexString = "^[0-9a-fA-F]{64}";
                    storekeyparambase.Len = 64;
                    storekeyparambase.Value = GetHexString(byTmp);
                }

                // Re-snapshots the new encrypted values, so a following single-block pass with
                // nothing changed returns early at the comparison above.
                SavePrevAllValue(transmitkeyparambase, storekeyparambase, RandomDataforTransmitKeyParamBase, RandomDataforStoreKeyParamBase);
                #endregion
            }
            // Every path that gets past the initial guard returns the same passive collection,
            // modified in place where applicable.
            return passivityParamBases;
        }

        private string GetHexString(byte[] bytedata)
        {
            // Swaps each adjacent byte pair in place, which also alters the caller's array:
            // {12,34,56,78} becomes {34,12,78,56}, formatted as "34127856".
            for (int i = 0; i < bytedata.Length; i += 2)
            {
                byte temp = bytedata[i];
                bytedata[i] = bytedata[i + 1];
                bytedata[i + 1] = temp;
            }
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < bytedata.Length; i++)
            {
                stringBuilder.AppendFormat("{0:X2}", bytedata[i]);
            }
            return stringBuilder.ToString().Trim();
        }
        public byte[] GetByteArray(string shex)
        {
            List<byte> filebyte = new List<byte>();
            // Reads two hex digits per step, so "1A2B" gives {0x1A, 0x2B}.
            for (int index = 0; index < shex.Length; index = index + 2)
            {
                string shextemp = shex.Substring(index, 2);//从第1位开始截取2位，也就是从第一位开始截取，截取两位

                filebyte.Add(Convert.ToByte(shextemp, 16));
            }

            return filebyte.ToArray();
        }
    }
}
