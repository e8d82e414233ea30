/*
 * Builds default rows for several block types from built-in tables of candidate frequencies.
 * Setting ModelNumber asks DBDataService for the parameter ranges that apply to that model. It
 * keeps only the candidates that fall inside those ranges and stores the surviving lists, plus two
 * derived counts, in BlockDatas keyed by block id. GetDataCount reads how many rows each block
 * gets. SetBlockData(block, row) then returns a copy of a block with that row's defaults filled
 * from the same filtered lists. ModelNumber must therefore be set before rows are requested,
 * because the row builders index those lists directly.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using System;
using DBService.Services;
using DBService.Services.CheckParamServices;
using UtilityHelper;

namespace GenFile
{
    public class DefaultDataFactory
    {
        /// <summary>
        /// Maps each block id that depends on model ranges to the parameter ids whose ranges are
        /// fetched. For a two-id entry, the first id's range checks the first value of a pair and
        /// the second id's range checks the second.
        /// </summary>
        private Dictionary<int, List<int>> blockParamDic;
        /// <summary>
        /// The three candidate tables below are filled once by InitialBaseData and never change;
        /// the matching Result lists hold only the candidates accepted for the current model.
        /// </summary>
        private List<Tuple<int, int>> _ixsanixDigitalFrequence;
        private List<Tuple<int, int>> _ixsanixAnalogFrequence;
        private List<Tuple<int>> _lorbenoDmoFrequence;
        private List<Tuple<int, int>> _ixsanixDigitalFrequenceResult;
        private List<Tuple<int, int>> _ixsanixAnalogFrequenceResult;
        private List<Tuple<int>> _lorbenoDmoFrequenceResult;

        private string _modelNumber;
        /// <summary>
        /// base read info
        /// </summary>
        internal Dictionary<int, object> BlockDatas;
        /// <summary>
        /// Clearing the result lists and BlockDatas before rebuilding is required. The Get* filters
        /// only append, and SetBlockData uses Dictionary.Add, which throws on a key that is already
        /// present. BlockDatas holds the same list instances as the Result fields, so clearing
        /// those fields also empties the stored entries.
        /// </summary>
        public string ModelNumber
        {
            get { return _modelNumber; }
            set
            {
                _modelNumber = value;
                _ixsanixDigitalFrequenceResult.Clear();
                _ixsanixAnalogFrequenceResult.Clear();
                _lorbenoDmoFrequenceResult.Clear();
                BlockDatas.Clear();
                SetBlockData();
            }
        }

        /// <summary>
        /// Instance
        /// </summary>
        internal static DefaultDataFactory Factory;
        /// <summary>
        /// Creates the shared instance on the first call and returns that same object afterwards.
        /// The constructor is internal, so code in this assembly can still make separate instances
        /// that do not share results.
        /// </summary>
        public static DefaultDataFactory GetInstance()
        {
            return Factory ?? (Factory = new DefaultDataFactory());
        }
        /// <summary>
        /// The instance of DictionaryData.
        /// </summary>
        private readonly DBDataService _dbDataService = DBDataService.GetDataService();

        /// <summary>
        /// Registers the two channel blocks and block 561 with their range parameter ids.
        /// BlockDatas stays empty here because SetBlockData runs only when ModelNumber is assigned.
        /// </summary>
        internal DefaultDataFactory()
        {
            blockParamDic = new Dictionary<int, List<int>>();
            blockParamDic.Add((int)BlockId.DigitChannel, new List<int>() { 7, 8 });
            blockParamDic.Add((int)BlockId.TxChannelAsInseparability, new List<int>() { 84, 85 });
            blockParamDic.Add(561, new List<int>() { 2113 });

            BlockDatas = new Dictionary<int, object>();
            InitialBaseData();

            _ixsanixDigitalFrequenceResult = new List<Tuple<int, int>>();
            _ixsanixAnalogFrequenceResult = new List<Tuple<int, int>>();
            _lorbenoDmoFrequenceResult = new List<Tuple<int>>();
        }

        /// <summary>
        /// Each analog pair repeats the matching digital pair, and within each pair the receive and
        /// transmit values are equal. The single-value table holds three values of its own.
        /// </summary>
        private void InitialBaseData()
        {
            _ixsanixDigitalFrequence = new List<Tuple<int, int>>();
            _ixsanixAnalogFrequence = new List<Tuple<int, int>>();
            _lorbenoDmoFrequence = new List<Tuple<int>>();
            const int ixsanixD1RxFreqeuncy = 353075000;
            const int ixsanixD1TxFreqeuncy = 353075000;
            const int ixsanixD2RxFreqeuncy = 429075000;
            const int ixsanixD2TxFreqeuncy = 429075000;
            const int ixsanixD3RxFreqeuncy = 526075000;
            const int ixsanixD3TxFreqeuncy = 526075000;
            const int ixsanixA1RxFreqeuncy = 353075000;
            const int ixsanixA1TxFreqeuncy = 353075000;
            const int ixsanixA2RxFreqeuncy = 429075000;
            const int ixsanixA2TxFreqeuncy = 429075000;
            const int ixsanixA3RxFreqeuncy = 526075000;
            const int ixsanixA3TxFreqeuncy = 526075000;
            const int tfts1 = 350000000;
            const int tfts2 = 410000000;
            const int tfts3 = 470000000;

            _ixsanixDigitalFrequence.Add(new Tuple<int, int>(ixsanixD1RxFreqeuncy, ixsanixD1TxFreqeuncy));
            _ixsanixDigitalFrequence.Add(new Tuple<int, int>(ixsanixD2RxFreqeuncy, ixsanixD2TxFreqeuncy));
            _ixsanixDigitalFrequence.Add(new Tuple<int, int>(ixsanixD3RxFreqeuncy, ixsanixD3TxFreqeuncy));

            _ixsanixAnalogFrequence.Add(new Tuple<int, int>(ixsanixA1RxFreqeuncy, ixsanixA1TxFreqeuncy));
            _ixsanixAnalogFrequence.Add(new Tuple<int, int>(ixsanixA2RxFreqeuncy, ixsanixA2TxFreqeuncy));
            _ixsanixAnalogFrequence.Add(new Tuple<int, int>(ixsanixA3RxFreqeuncy, ixsanixA3TxFreqeuncy));

            _lorbenoDmoFrequence.Add(new Tuple<int>(tfts1));
            _lorbenoDmoFrequence.Add(new Tuple<int>(tfts2));
            _lorbenoDmoFrequence.Add(new Tuple<int>(tfts3));
        }

        /// <summary>
        /// Copies the block and fills name parameter 1 and receive/transmit parameters 7 and 8 from
        /// the filtered digital list. For example, row 0 with the first candidate accepted gives
        /// "CH D1", "353075000" and "353075000". The row must be below the filtered count, since
        /// indexing the list throws otherwise.
        /// </summary>
        private DBBlock DigitalChannel(DBBlock block, int currentRow)
        {
            DBBlock temPackageBlock = new DBBlock();
            temPackageBlock.CopyBlock(block);
            DBParam temPackageParamName = temPackageBlock.Params.FirstOrDefault(x => x.Id == 1);
            DBParam temPackageParamReceive = temPackageBlock.Params.FirstOrDefault(x => x.Id == 7);
            DBParam temPackageParamTransmit = temPackageBlock.Params.FirstOrDefault(x => x.Id == 8);
            temPackageParamName.DefaultValueEn = "CH D" + (currentRow + 1).ToString();
            temPackageParamReceive.DefaultValueEn = _ixsanixDigitalFrequenceResult[currentRow].Item1.ToString();
            temPackageParamTransmit.DefaultValueEn = _ixsanixDigitalFrequenceResult[currentRow].Item2.ToString();
            return temPackageBlock;
        }

        /// <summary>
        /// Same scheme as DigitalChannel, but with name parameter 77, receive/transmit parameters
        /// 84 and 85, the filtered analog list and the "CH A" prefix.
        /// </summary>
        private DBBlock AnalogChannel(DBBlock block, int currentRow)
        {
            DBBlock temPackageBlock = new DBBlock();
            temPackageBlock.CopyBlock(block);
            DBParam temPackageParamName = temPackageBlock.Params.FirstOrDefault(x => x.Id == 77);
            DBParam temPackageParamReceive = temPackageBlock.Params.FirstOrDefault(x => x.Id == 84);
            DBParam temPackageParamTransmit = temPackageBlock.Params.FirstOrDefault(x => x.Id == 85);
            temPackageParamName.DefaultValueEn = "CH A" + (currentRow + 1).ToString();
            temPackageParamReceive.DefaultValueEn = _ixsanixAnalogFrequenceResult[currentRow].Item1.ToString();
            temPackageParamTransmit.DefaultValueEn = _ixsanixAnalogFrequenceResult[currentRow].Item2.ToString();
            return temPackageBlock;
        }

        /// <summary>
        /// Numbers zone rows across both channel lists, digital rows first. Parameter 135 gets a
        /// one-based index within its own list, and parameter 136 gets "0" for digital and "1" for
        /// analog. With 2 digital results, row 1 gives index "2" and type "0", while row 3 gives
        /// index 3+1-2 = "2" and type "1".
        /// </summary>
        private DBBlock Zone(DBBlock block, int currentRow)
        {
            DBBlock temPackageBlock = new DBBlock();
            temPackageBlock.CopyBlock(block);
            DBParam temPackageParamIndex = temPackageBlock.Params.FirstOrDefault(x => x.Id == 135);
            DBParam temPackageParamType = temPackageBlock.Params.FirstOrDefault(x => x.Id == 136);
            if (currentRow < _ixsanixDigitalFrequenceResult.Count)
            {
                temPackageParamIndex.DefaultValueEn = (currentRow + 1).ToString();
                temPackageParamType.DefaultValueEn = "0";
            }
            else
            {
                temPackageParamIndex.DefaultValueEn = (currentRow + 1 - _ixsanixDigitalFrequenceResult.Count).ToString();
                temPackageParamType.DefaultValueEn = "1";
            }
            return temPackageBlock;
        }

        /// <summary>
        /// The alias (parameter 172) is the row plus 1000, and the name (parameter 173) copies that
        /// alias. Row 0 therefore gives "1000" for both, with parameter 2113 set to the first
        /// accepted value from the single-value table.
        /// </summary>
        private DBBlock GroupListFrequence(DBBlock block, int currentRow)
        {
            DBBlock temPackageBlock = new DBBlock();
            temPackageBlock.CopyBlock(block);
            DBParam temPackageParamName = temPackageBlock.Params.FirstOrDefault(x => x.Id == 173);
            DBParam temPackageParamAlias = temPackageBlock.Params.FirstOrDefault(x => x.Id == 172);
            DBParam temPackageParamFreq = temPackageBlock.Params.FirstOrDefault(x => x.Id == 2113);
            temPackageParamAlias.DefaultValueEn = (currentRow + 1000).ToString();
            temPackageParamFreq.DefaultValueEn = _lorbenoDmoFrequenceResult[currentRow].Item1.ToString();
            temPackageParamName.DefaultValueEn = temPackageParamAlias.DefaultValueEn;
            return temPackageBlock;
        }

        /// <summary>
        /// Parameter 142 receives the zero-based row as text, with no offset.
        /// </summary>
        private DBBlock DMOFolderMember(DBBlock block, int currentRow)
        {
            DBBlock temPackageBlock = new DBBlock();
            temPackageBlock.CopyBlock(block);
            DBParam temPackageParamGroup = temPackageBlock.Params.FirstOrDefault(x => x.Id == 142);
            temPackageParamGroup.DefaultValueEn = currentRow.ToString();
            return temPackageBlock;
        }

        /// <summary>
        /// Fills the Chinese and English defaults alike. Parameter 7314 gets the one-based row
        /// number. Parameters 7315 and 7318 get "5" and "7" only on row 0 and "0" on every other
        /// row. The switch sets parameters 7316 and 7317 for rows 0 to 13. Any later row keeps the
        /// values copied from the source block for those two parameters.
        /// </summary>
        private DBBlock EQDeveloperConfig(DBBlock block, int currentRow)
        {
            DBBlock temPackageBlock = new DBBlock();
            temPackageBlock.CopyBlock(block);

            DBParam tempParam7314 = temPackageBlock.Params.FirstOrDefault(x => x.Id == 7314);
            DBParam tempParam7315 = temPackageBlock.Params.FirstOrDefault(x => x.Id == 7315);
            DBParam tempParam7316 = temPackageBlock.Params.FirstOrDefault(x => x.Id == 7316);
            DBParam tempParam7317 = temPackageBlock.Params.FirstOrDefault(x => x.Id == 7317);
            DBParam tempParam7318 = temPackageBlock.Params.FirstOrDefault(x => x.Id == 7318);

            tempParam7314.DefaultValueCn = (currentRow + 1).ToString();
            tempParam7314.DefaultValueEn = (currentRow + 1).ToString();
            if (currentRow == 0)
            {
                tempParam7315.DefaultValueCn = "5";
                tempParam7315.DefaultValueEn = "5";
                tempParam7318.DefaultValueCn = "7";
                tempParam7318.DefaultValueEn = "7";
            }
            else
            {
                tempParam7315.DefaultValueCn = "0";
                tempParam7315.DefaultValueEn = "0";
                tempParam7318.DefaultValueCn = "0";
                tempParam7318.DefaultValueEn = "0";
            }

            switch (currentRow)
            {
                case 0:
                    tempParam7316.DefaultValueCn = "300";
                    tempParam7316.DefaultValueEn = "300";
                    tempParam7317.DefaultValueCn = "1.907";
                    tempParam7317.DefaultValueEn = "1.907";
                    break;
                case 1:
                    tempParam7316.DefaultValueCn = "400";
                    tempParam7316.DefaultValueEn = "400";
                    tempParam7317.DefaultValueCn = "0.707";
                    tempParam7317.DefaultValueEn = "0.707";
                    break;
                case 2:
                    tempParam7316.DefaultValueCn = "500";
                    tempParam7316.DefaultValueEn = "500";
                    tempParam7317.DefaultValueCn = "0.707";
                    tempParam7317.DefaultValueEn = "0.707";
                    break;
                case 3:
                    tempParam7316.DefaultValueCn = "600";
                    tempParam7316.DefaultValueEn = "600";
                    tempParam7317.DefaultValueCn = "0.707";
                    tempParam7317.DefaultValueEn = "0.707";
                    break;
                case 4:
                    tempParam7316.DefaultValueCn = "700";
                    tempParam7316.DefaultValueEn = "700";
                    tempParam7317.DefaultValueCn = "0.407";
                    tempParam7317.DefaultValueEn = "0.407";
                    break;
                case 5:
                    tempParam7316.DefaultValueCn = "800";
                    tempParam7316.DefaultValueEn = "800";
                    tempParam7317.DefaultValueCn = "0.407";
                    tempParam7317.DefaultValueEn = "0.407";
                    break;
                case 6:
                    tempParam7316.DefaultValueCn = "900";
                    tempParam7316.DefaultValueEn = "900";
                    tempParam7317.DefaultValueCn = "0.407";
                    tempParam7317.DefaultValueEn = "0.407";
                    break;
                case 7:
                    tempParam7316.DefaultValueCn = "1000";
                    tempParam7316.DefaultValueEn = "1000";
                    tempParam7317.DefaultValueCn = "0.707";
                    tempParam7317.DefaultValueEn = "0.707";
                    break;
                case 8:
                    tempParam7316.DefaultValueCn = "1200";
                    tempParam7316.DefaultValueEn = "1200";
                    tempParam7317.DefaultValueCn = "0.707";
                    tempParam7317.DefaultValueEn = "0.707";
                    break;
                case 9:
                    tempParam7316.DefaultValueCn = "1400";
                    tempParam7316.DefaultValueEn = "1400";
                    tempParam7317.DefaultValueCn = "0.707";
                    tempParam7317.DefaultValueEn = "0.707";
                    break;
                case 10:
                    tempParam7316.DefaultValueCn = "1800";
                    tempParam7316.DefaultValueEn = "1800";
                    tempParam7317.DefaultValueCn = "0.707";
                    tempParam7317.DefaultValueEn = "0.707";
                    break;
                case 11:
                    tempParam7316.DefaultValueCn = "2200";
                    tempParam7316.DefaultValueEn = "2200";
                    tempParam7317.DefaultValueCn = "0.707";
                    tempParam7317.DefaultValueEn = "0.707";
                    break;
                case 12:
                    tempParam7316.DefaultValueCn = "2600";
                    tempParam7316.DefaultValueEn = "2600";
                    tempParam7317.DefaultValueCn = "0.707";
                    tempParam7317.DefaultValueEn = "0.707";
                    break;
                case 13:
                    tempParam7316.DefaultValueCn = "3000";
                    tempParam7316.DefaultValueEn = "3000";
                    tempParam7317.DefaultValueCn = "0.707";
                    tempParam7317.DefaultValueEn = "0.707";
                    break;
            }
            return temPackageBlock;

        }

        /// <summary>
        /// For each registered block, fetches the range parameters for the current model, filters
        /// that block's candidate table and stores the filtered list under the block id. A null
        /// answer from the service returns at once, which skips any blocks not yet handled and both
        /// counts below. GetDataCount then reports 0 for those. Because Add is used, this must run
        /// on an empty BlockDatas, as the ModelNumber setter ensures.
        /// </summary>
        internal Dictionary<int, object> SetBlockData()
        {
            foreach (var dic in blockParamDic)
            {
                List<DBParam> effectParams = _dbDataService.ApplyParamChanges(ModelNumber, dic.Value);
                if (effectParams == null) { return BlockDatas; }
                switch (dic.Key)
                {
                    case (int)BlockId.DigitChannel:
                        GetDigitalChannel(effectParams);
                        BlockDatas.Add((int)BlockId.DigitChannel, _ixsanixDigitalFrequenceResult);
                        break;
                    case (int)BlockId.TxChannelAsInseparability:
                        GetAnalogChannel(effectParams);
                        BlockDatas.Add((int)BlockId.TxChannelAsInseparability, _ixsanixAnalogFrequenceResult);
                        break;
                    case 561:
                        GetGroupListFrequence(effectParams);
                        BlockDatas.Add(561, _lorbenoDmoFrequenceResult);
                        break;
                }
            }
            // The zone count is the sum of accepted digital and analog pairs, matching the row
            // split in Zone. For example, 3 digital and 2 analog pairs give 5 zone rows.
            BlockDatas.Add((int)BlockId.Zone, _ixsanixDigitalFrequenceResult.Count + _ixsanixAnalogFrequenceResult.Count);
            // Block 24 gets one row per accepted single value, so it has as many rows as block
            // 561.
            BlockDatas.Add(24, _lorbenoDmoFrequenceResult.Count);
            return BlockDatas;
        }

        /// <summary>
        /// Keeps a pair only when its first value is in range for effectParams[0] and its second
        /// for effectParams[1]. With fewer than two parameters, nothing is added and the digital
        /// block ends with zero rows. Accepted pairs keep the table's order.
        /// </summary>
        private void GetDigitalChannel(List<DBParam> effectParams)
        {
            if (effectParams == null || effectParams.Count < 2) { return; }
            foreach (var item in _ixsanixDigitalFrequence)
            {
                string temRxfreq = item.Item1.ToString();
                string temTxfreq = item.Item2.ToString();
                if (CheckParamHelper.IsInRange(temRxfreq, effectParams[0])
                    && CheckParamHelper.IsInRange(temTxfreq, effectParams[1]))
                {
                    _ixsanixDigitalFrequenceResult.Add(new Tuple<int, int>(item.Item1, item.Item2));
                }
            }
        }

        /// <summary>
        /// Same filter as GetDigitalChannel, applied to the analog table.
        /// </summary>
        private void GetAnalogChannel(List<DBParam> effectParams)
        {
            if (effectParams == null || effectParams.Count < 2) { return; }
            foreach (var item in _ixsanixAnalogFrequence)
            {
                string temRxfreq = item.Item1.ToString();
                string temTxfreq = item.Item2.ToString();
                if (CheckParamHelper.IsInRange(temRxfreq, effectParams[0])
                    && CheckParamHelper.IsInRange(temTxfreq, effectParams[1]))
                {
                    _ixsanixAnalogFrequenceResult.Add(new Tuple<int, int>(item.Item1, item.Item2));
                }
            }
        }

        /// <summary>
        /// Each single value is checked only against the first returned parameter, and accepted
        /// values keep the table's order.
        /// </summary>
        private void GetGroupListFrequence(List<DBParam> effectParams)
        {
            if (effectParams == null || effectParams.Count < 1) { return; }
            foreach (var item in _lorbenoDmoFrequence)
            {
                string temTxfreq = item.Item1.ToString();
                if (CheckParamHelper.IsInRange(temTxfreq, effectParams[0]))
                {
                    _lorbenoDmoFrequenceResult.Add(new Tuple<int>(item.Item1));
                }
            }
        }

        /// <summary>
        /// An absent key makes FirstOrDefault return a default pair whose Value is null. Both the
        /// list casts and the int? cast then leave the count at 0. Channel blocks and block 561
        /// report their list length, the zone block and block 24 report their stored counts, and
        /// any other id reports 0.
        /// </summary>
        internal int GetDataCount(int blockId)
        {
            int count = 0;
            var blockData = BlockDatas.FirstOrDefault(x => x.Key == blockId).Value;
            try
            {
                switch (blockId)
                {
                    case (int)BlockId.DigitChannel:
                    case (int)BlockId.TxChannelAsInseparability:
                        var tempIxsanixList = blockData as List<Tuple<int, int>>;
                        if (tempIxsanixList != null) count = tempIxsanixList.Count;
                        break;
                    case 561:
                        var tempFreq = blockData as List<Tuple<int>>;
                        if (tempFreq != null) count = tempFreq.Count;
                        break;
                    case (int)BlockId.Zone:
                    case 24:
                        count = blockData as int? ?? 0;
                        break;
                }
                return count;
            }
            catch (Exception)
            {
                return count;
            }
        }

        /// <summary>
        /// Dispatches on the block id to a builder that returns an edited copy. An unhandled id
        /// returns the caller's own instance uncopied, and a null block returns null. The ids
        /// served from filtered lists expect currentRow to be below the count that GetDataCount
        /// reports for that id.
        /// </summary>
        internal DBBlock SetBlockData(DBBlock dbBlock, int currentRow)
        {
            if (dbBlock == null)
            {
                return null;
            }
            switch (dbBlock.Id)
            {
                case (int)BlockId.DigitChannel:
                    return DigitalChannel(dbBlock, currentRow);
                case (int)BlockId.TxChannelAsInseparability:
                    return AnalogChannel(dbBlock, currentRow);
                case (int)BlockId.Zone:
                    return Zone(dbBlock, currentRow);
                case 561:
                    return GroupListFrequence(dbBlock, currentRow);
                case 24:
                    return DMOFolderMember(dbBlock, currentRow);
                case (int)BlockId.CPSX:
                    return EQDeveloperConfig(dbBlock, currentRow);
                default:
                    return dbBlock;
            }
        }
    }
}
