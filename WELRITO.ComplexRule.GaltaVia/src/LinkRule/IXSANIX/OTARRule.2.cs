/*
 * Keeps two 64-hex-digit key parameters and their two random-data parameters consistent across
 * page load, XML load and hardware-produce updates. On initialisation (args null or a null
 * initiative entry) it sets the keys' UI type, pattern and length, strips spaces from their values
 * and snapshots all four values into _initAllValue. A LoadedXml change of the initiative entry at
 * index 2 raises a warning when either initiative entry 0 or 1 is not 64 zeros. A HareWareProduce
 * update compares against the snapshot, encrypts only keys that differ through
 * ImportTrunkAirKeyCLR, writes them back as byte-swapped hex and re-snapshots. The HareWareProduce
 * branch reads _initAllValue by Id, so initialisation must run first or the dictionary indexer
 * throws KeyNotFoundException.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.BusinessData.Base;
using WELRITO.DataBaseService.G2K;
using G2CPS.DataManager.Data;
using ImportTrunkAirKeyNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class OTARRule : ComlpexRuleBase
    {

        /// <summary>
        /// Returns the fixed link-type code 2100; nothing else in this class reads it.
        /// </summary>
        public override int GetLinkType()
        {
            return 2100;
        }


        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// Removes every space character by splitting on ' ' with empty entries dropped and
        /// concatenating the pieces, e.g. "AB CD  EF" becomes "ABCDEF"; tabs and other whitespace
        /// are kept.
        /// </summary>
        private string GetString(string paramvalue)
        {
            List<string> strlst = new List<string>();
            strlst = paramvalue.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            string valuestr = string.Empty;
            strlst.ForEach(str =>
            {
                valuestr += str;
            });

            return valuestr;
        }

        /// <summary>
        /// Snapshot keyed by parameter Id: the two keys store Value, the two random-data parameters
        /// store UiValue, matching what the HareWareProduce branch compares.
        /// </summary>
        private Dictionary<int, string> _initAllValue = new Dictionary<int, string>();

        /// <summary>
        /// Clears and refills the snapshot; Dictionary.Add throws ArgumentException if any two of
        /// the four parameters share an Id.
        /// </summary>
        private void SavePrevAllValue(ParamBase TransmitKeyParamBase, ParamBase StoreKeyParamBase,
            ParamBase RandomDataforTransmitKeyParamBase, ParamBase RandomDataforStoreKeyParamBase)
        {
            _initAllValue.Clear();
            _initAllValue.Add(TransmitKeyParamBase.Id, TransmitKeyParamBase.Value);
            _initAllValue.Add(StoreKeyParamBase.Id, StoreKeyParamBase.Value);

            _initAllValue.Add(RandomDataforTransmitKeyParamBase.Id, RandomDataforTransmitKeyParamBase.UiValue);
            _initAllValue.Add(RandomDataforStoreKeyParamBase.Id, RandomDataforStoreKeyParamBase.UiValue);
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
                ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
                ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args,
                TemplateBase template = null)
        {
            // Any missing or empty input returns null instead of a parameter collection.
            if (initiativeParamBases == null
                    || passivityParamBases == null
                    || relation == null
                    || !initiativeParamBases.Any()
                    || !passivityParamBases.Any()
                    || relation.PassivityParamCollection == null
                    || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            //初始化页面时
            if (args == null || initiativeParamBases.Contains(null))
            {
                //传输密钥
                var TransmitKeyParamBase =
                    passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                // If no passive mapping has Index 0, the inner FirstOrDefault yields null and
                // reading ParamId throws NullReferenceException; the same holds for indexes 1, 3
                // and 4 below.
                TransmitKeyParamBase.SetUiType(ParamUiType.G2Context);
                // The pattern is anchored only at the start, so it requires the value to begin
                // with 64 hex digits.
                TransmitKeyParamBase.RegexString = @"^[0-9a-fA-F]{64}";
                TransmitKeyParamBase.Len = 64;
                // Spaces are removed so that GetByteArray later reads aligned two-character pairs,
                // e.g. "01 23" becomes "0123".
                TransmitKeyParamBase.Value = GetString(TransmitKeyParamBase.Value);
                //存储密钥
                var StoreKeyParamBase =
                    passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                StoreKeyParamBase.SetUiType(ParamUiType.G2Context);
                StoreKeyParamBase.RegexString = @"^[0-9a-fA-F]{64}";
                StoreKeyParamBase.Len = 64;
                StoreKeyParamBase.Value = GetString(StoreKeyParamBase.Value);
                //用于加密传输密钥的随机种子
                var RandomDataforTransmitKeyParamBase =
                    passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                //用于加密存储密钥的随机种子
                var RandomDataforStoreKeyParamBase =
                    passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
                // The snapshot is taken after space removal, so the later comparison sees the
                // cleaned key values.
                SavePrevAllValue(TransmitKeyParamBase, StoreKeyParamBase,
                    RandomDataforTransmitKeyParamBase, RandomDataforStoreKeyParamBase);
            }
            else
            {
                if (args.Source == CommonBase.BaseDefine.UpdateSource.LoadedXml)
                {
                    // The as cast yields null for any other args type, and reading
                    // CurrentParamBase then throws.
                    var changeParam = (args as CommonBase.BaseDefine.ValueChangedArgs).CurrentParamBase;

                    var RadioTypeParam =
                    initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                    // Only a change to the initiative parameter mapped at index 2 is handled; any
                    // other change returns null.
                    if (changeParam.Id != RadioTypeParam.Id)
                    {
                        return null;
                    }

                    var RadioID1Param =
                        initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    var RadioID2Param =
                        initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                    // A value of 64 '0' characters counts as unset; the warning fires if either
                    // initiative entry 0 or 1 holds anything else, and the parameters are returned
                    // unchanged.
                    var initvalue = new string('0', 64);
                    if (RadioID1Param.Value != initvalue || RadioID2Param.Value != initvalue)
                    {
                        var warnging = string.Format(DotNet.Language.LanguagePackage.FindKey("RadioIDChanged"));
                        OnMessageHandler(new MessageEventArgs(warnging, MessageTypeEnum.Warning));
                    }
                }
                else if (args.Source == CommonBase.BaseDefine.UpdateSource.HareWareProduce)
                {
                    var RandomDataforTransmitKeyParamBase =
                    passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                    var RandomDataforStoreKeyParamBase =
                    passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);

                    var TransmitKeyParamBase =
                        passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    var StoreKeyParamBase =
                        passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                    // Nothing differs from the snapshot, so the collection is returned without
                    // drawing random data or encrypting.
                    if (TransmitKeyParamBase.Value == _initAllValue[TransmitKeyParamBase.Id]
                        && StoreKeyParamBase.Value == _initAllValue[StoreKeyParamBase.Id]
                        && RandomDataforTransmitKeyParamBase.UiValue ==
                        _initAllValue[RandomDataforTransmitKeyParamBase.Id]
                        && RandomDataforStoreKeyParamBase.UiValue ==
                        _initAllValue[RandomDataforStoreKeyParamBase.Id])
                    {
                        return passivityParamBases;
                    }

                    var ENSAPI = new ImportTrunkAirKeyNS.ImportTrunkAirKeyCLR("", 11111111);
                    //获取随机信息块
                    var RandomTransmitKeyData = ENSAPI.GetRandomData();
                    // Two GetRandomData calls give each key its own random block.
                    var RandomStoreKeyData = ENSAPI.GetRandomData();
                    // The transmit-key call passes StoreLen (1) and the store-key call passes
                    // TransmitLen (0) as the last EncryptOTARKey argument.
                    var TransmitLen = 0;
                    var StoreLen = 1;
                    //加密传输密钥                       
                    var plainTransmitKey = GetByteArray(TransmitKeyParamBase.Value);
                    var plainStoreKey = GetByteArray(StoreKeyParamBase.Value);
                    // A key is re-encrypted only when its Value differs from the snapshot, and
                    // only then is its random-data parameter overwritten; an unchanged key keeps
                    // both values.
                    if (TransmitKeyParamBase.Value != _initAllValue[TransmitKeyParamBase.Id])
                    {
                        RandomDataforTransmitKeyParamBase.UiValue = RandomTransmitKeyData.ToString();
                        ENSAPI.EncryptOTARKey(plainTransmitKey, 2, RandomTransmitKeyData, StoreLen);

                        TransmitKeyParamBase.SetUiType(ParamUiType.G2Context);
                        TransmitKeyParamBase.RegexString = @"^[0-9a-fA-F]{64}";
                        TransmitKeyParamBase.Len = 64;
                        // GetHexString reads the same array that EncryptOTARKey was given, after
                        // that call.
                        TransmitKeyParamBase.Value = GetHexString(plainTransmitKey);
                    }

                    //加密存储密钥 
                    if (StoreKeyParamBase.Value != _initAllValue[StoreKeyParamBase.Id])
                    {
                        RandomDataforStoreKeyParamBase.UiValue = RandomStoreKeyData.ToString();
                        ENSAPI.EncryptOTARKey(plainStoreKey, 2, RandomStoreKeyData, TransmitLen);

                        StoreKeyParamBase.SetUiType(ParamUiType.G2Context);
                        StoreKeyParamBase.RegexString = @"^[0-9a-fA-F]{64}";
                        StoreKeyParamBase.Len = 64;
                        StoreKeyParamBase.Value = GetHexString(plainStoreKey);
                    }

                    // Re-snapshotting makes the written hex the new baseline, so a second
                    // HareWareProduce update with no edits returns early.
                    SavePrevAllValue(TransmitKeyParamBase, StoreKeyParamBase,
                        RandomDataforTransmitKeyParamBase, RandomDataforStoreKeyParamBase);
                }
            }

            return passivityParamBases;
        }

        /// <summary>
        /// Swaps each adjacent byte pair in the caller's array, then formats every byte as two
        /// uppercase hex digits, e.g. {0x12,0x34,0xAB,0xCD} gives "3412CDAB"; an odd-length array
        /// throws IndexOutOfRangeException at i + 1.
        /// </summary>
        private string GetHexString(byte[] bytedata)
        {
            for (int i = 0; i < bytedata.Length; i = i + 2)
            {
                byte tmp = bytedata[i];
                bytedata[i] = bytedata[i + 1];
                bytedata[i + 1] = tmp;
            }

            StringBuilder tmpstr = new StringBuilder();
            for (int i = 0; i < bytedata.Length; i++)
            {
                tmpstr.AppendFormat("{0:X2}", bytedata[i]);
            }
            return tmpstr.ToString().Trim();
        }

        /// <summary>
        /// Parses two characters per byte, e.g. "0A1b" gives {0x0A, 0x1B}; an odd-length string
        /// makes Substring throw ArgumentOutOfRangeException and a non-hex pair makes
        /// Convert.ToByte throw FormatException.
        /// </summary>
        public byte[] GetByteArray(string shex)
        {
            List<byte> result = new List<byte>();//创建集合保存转换后的Byte数值
            for (int i = 0; i < shex.Length; i += 2)//以2个16进制数为单位循环转换
            {
                string tmpStr = shex.Substring(i, 2);//依次截取从字符串中截取2位16进制字符
                result.Add(Convert.ToByte(tmpStr, 16));//将转换好的16进制byte数,存入结果集合类中
            }
            return result.ToArray();//将集合类中的元素导入到Byte数组中
        }
    }
}
