/*
 * Builds per-row default values for radio configuration blocks. Each builder copies a DBBlock and
 * sets the DefaultValueEn of selected parameters from the row index, an ieIndex and the model
 * flags carried in ModelNumberArgs. Callers get the single instance through Instance() and then
 * call SetBlockData, which dispatches on the block Id to one builder per block kind. The channel
 * builders read frequency pairs from three tables, one per model family, keyed by band. These
 * tables are built once in the constructor and shared by every later call, and the S35 color-code
 * and tone tables are read only for RPD8S models. Each builder expects currentRow to fall within
 * the size of its tables or message list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using UtilityHelper;

namespace GenFile.DefaultData
{
    /// <summary>
    /// 信道默认数据生成
    /// </summary>
    class ChannelDefaultDataFactory
    {
        /// <summary>
        /// Block Id values that SetBlockData compares against dbBlock.Id to pick a builder; a block
        /// with any other Id is returned unchanged.
        /// </summary>
        private const int CHANNEL_DIGITAL = 1;
        private const int CHANNEL_ANALOG = 4;
        private const int ZONE = 7;
        private const int ZONE_ALIAS = 8;
        private const int GROUP_CONTACT = 3;
        private const int QUICK_MESSAGE = 921;

        /// <summary>
        /// Parameter Id values looked up in the copied block's Params list; each builder finds its
        /// parameters by these Ids, not by position in the list.
        /// </summary>
        private const int DB_ID_MESSAGE_CONTENT = 6711;
        private const int DB_ID_MESSAGE_INDEX = 6712;
        private const int DB_ID_ALIAS = 138;
        private const int DB_ID_ZONE_CHANNEL_NAME_SIMPLIFIED = 6906;
        private const int DB_ID_ZONE_ALIAS_DIGITAL_ANALOG = 6908;
        private const int DB_ID_ZONE_DEFAULT_INDEX = 139;
        private const int GROUP_CONTACT_NAME = 72;
        private const int GROUP_CONTACT_ID = 73;
        private const int GROUP_CONTACT_TYPE = 74;
        private const int DB_ID_DIGITAL_NAME = 1;
        private const int DB_ID_DIGITAL_RECEIVE_FREQUENCE = 7;
        private const int DB_ID_DIGITAL_TRANSMIT_FREQUENCE = 8;
        private const int DB_ID_DIGITAL_COLOR_CODE = 14;
        private const int DB_ID_ANALOG_NAME = 77;
        private const int DB_ID_ANALOG_RECEIVE_FREQUENCE = 84;
        private const int DB_ID_ANALOG_TRANSMIT_FREQUENCE = 85;
        private const int DB_ID_SIGNAL_MODE_RECEIVE_TONE = 86;
        private const int DB_ID_SIGNAL_MODE_TRANSMIT_TONE = 89;
        /// <summary>
        /// ZONE_NUMBER and DB_ID_ZONE_DIGITAL_ANALOG are the two parameters Zone fills; they lack
        /// the DB_ID prefix but are used the same way as the other parameter Ids.
        /// </summary>
        private const int ZONE_NUMBER = 135;
        private const int DB_ID_ZONE_DIGITAL_ANALOG = 136;

        /// <summary>
        /// Holds the single instance created by Instance(); its tables are filled once and then
        /// read by every later call.
        /// </summary>
        private static ChannelDefaultDataFactory _instance;
        /// <summary>
        /// Each frequency table maps a band key to a list of three (Item1, Item2) string pairs, and
        /// the list index is the row number passed to the channel builders. The key is
        /// modelNumberArgs.FrequencyBand, or CustomCode plus a suffix letter for RPD8S models.
        /// </summary>
        private Dictionary<string, List<Tuple<string, string>>> _PDCDicFrequence; //PDC机型
        private Dictionary<string, List<Tuple<string, string>>> _APBPDicFrequence; //APBP机型
        private Dictionary<string, List<Tuple<string, string>>> _S35DicFrequence; //S35机型
        /// <summary>
        /// Keyed by CustomCode and indexed by row. Both fields start as null and only
        /// InitialBaseData gives them values, so nothing may read them before the constructor has
        /// run.
        /// </summary>
        private Dictionary<string, List<string>> _S35ColorCode = null;
        private Dictionary<string, List<string>> _s35CTCSSFrequence = null;
        //实例化信道配置管理
        internal static ChannelDefaultDataFactory Instance()
        {
            // Lazy creation: the first call builds the instance and all its tables, and later
            // calls return that same object.
            if (_instance == null)
            {
                _instance = new ChannelDefaultDataFactory();
            }
            return _instance;
        }

        private ChannelDefaultDataFactory()
        {
            // The tables are filled here, so the builders can index them without checking for
            // null.
            InitialBaseData();
        }

        /// <summary>
        /// 初始化各机型的默认频率数据
        /// </summary>
        private void InitialBaseData()
        {
            // Each table gets a fresh dictionary. Add throws ArgumentException on a repeated key,
            // so each band key can appear only once per table.
            _PDCDicFrequence = new Dictionary<string, List<Tuple<string, string>>>();
            _APBPDicFrequence = new Dictionary<string, List<Tuple<string, string>>>();
            _S35DicFrequence = new Dictionary<string, List<Tuple<string, string>>>();
            _s35CTCSSFrequence = new Dictionary<string, List<string>>();
            _S35ColorCode = new Dictionary<string, List<string>>();

            //u1
            List<Tuple<string, string>> U1Frequence = new List<Tuple<string, string>>();
            // Each band gets exactly three pairs, one for each of rows 0 to 2. A currentRow of 3
            // or more makes the channel builders throw ArgumentOutOfRangeException when they index
            // these lists.
            U1Frequence.Add(new Tuple<string, string>("403235000", "402235000"));
            U1Frequence.Add(new Tuple<string, string>("438235000", "437235000"));
            U1Frequence.Add(new Tuple<string, string>("469235000", "469235000"));

            //u3
            List<Tuple<string, string>> U3Frequence = new List<Tuple<string, string>>();
            U3Frequence.Add(new Tuple<string, string>("350000000", "350000000"));
            U3Frequence.Add(new Tuple<string, string>("375000000", "375000000"));
            U3Frequence.Add(new Tuple<string, string>("399000000", "399000000"));

            //u8
            List<Tuple<string, string>> U8Frequence = new List<Tuple<string, string>>();
            U8Frequence.Add(new Tuple<string, string>("410000000", "410000000"));
            U8Frequence.Add(new Tuple<string, string>("448000000", "448000000"));
            U8Frequence.Add(new Tuple<string, string>("476000000", "476000000"));

            //ua
            List<Tuple<string, string>> UAFrequence = new List<Tuple<string, string>>();
            UAFrequence.Add(new Tuple<string, string>("415500000", "417500000"));
            UAFrequence.Add(new Tuple<string, string>("420500000", "422500000"));
            UAFrequence.Add(new Tuple<string, string>("425500000", "427500000"));

            //ub
            List<Tuple<string, string>> UBFrequence = new List<Tuple<string, string>>();
            UBFrequence.Add(new Tuple<string, string>("415500000", "417500000"));
            UBFrequence.Add(new Tuple<string, string>("420500000", "422500000"));
            UBFrequence.Add(new Tuple<string, string>("425500000", "427500000"));

            //uc
            List<Tuple<string, string>> UCFrequence = new List<Tuple<string, string>>();
            UCFrequence.Add(new Tuple<string, string>("445500000", "447500000"));
            UCFrequence.Add(new Tuple<string, string>("450500000", "452500000"));
            UCFrequence.Add(new Tuple<string, string>("455500000", "457500000"));

            //v1
            List<Tuple<string, string>> V1Frequence = new List<Tuple<string, string>>();
            V1Frequence.Add(new Tuple<string, string>("136125000", "136125000"));
            V1Frequence.Add(new Tuple<string, string>("151125000", "151125000"));
            V1Frequence.Add(new Tuple<string, string>("169125000", "169125000"));


            //b3
            List<Tuple<string, string>> B3Frequence = new List<Tuple<string, string>>();
            B3Frequence.Add(new Tuple<string, string>("430012500", "430012500"));
            B3Frequence.Add(new Tuple<string, string>("430012500", "430012500"));
            B3Frequence.Add(new Tuple<string, string>("439972500", "439972500"));

            // The PDC table covers eight band keys. A FrequencyBand outside them leaves the
            // frequency parameters at whatever the copied block held.
            _PDCDicFrequence.Add("u1", U1Frequence);
            _PDCDicFrequence.Add("u3", U3Frequence);
            _PDCDicFrequence.Add("u8", U8Frequence);
            _PDCDicFrequence.Add("ua", UAFrequence);
            _PDCDicFrequence.Add("ub", UBFrequence);
            _PDCDicFrequence.Add("uc", UCFrequence);
            _PDCDicFrequence.Add("v1", V1Frequence);
            _PDCDicFrequence.Add("b3", B3Frequence);


            // The APBP table serves any model that is neither IsPDC nor IsS35. It adds the keys
            // "u2", "b1" and "b4", which the PDC table lacks, and several of its pairs differ from
            // the PDC pairs under the same key.
            List<Tuple<string, string>> m_listU1 = new List<Tuple<string, string>>();
            m_listU1.Add(new Tuple<string, string>("401235000", "402235000"));
            m_listU1.Add(new Tuple<string, string>("436235000", "437235000"));
            m_listU1.Add(new Tuple<string, string>("468865000", "469235000"));

            List<Tuple<string, string>> m_listU2 = new List<Tuple<string, string>>();
            m_listU2.Add(new Tuple<string, string>("450375000", "450375000"));
            m_listU2.Add(new Tuple<string, string>("485375000", "485375000"));
            m_listU2.Add(new Tuple<string, string>("519875000", "519875000"));

            List<Tuple<string, string>> m_listU3 = new List<Tuple<string, string>>();
            m_listU3.Add(new Tuple<string, string>("350012500", "350012500"));
            m_listU3.Add(new Tuple<string, string>("375012500", "375012500"));
            m_listU3.Add(new Tuple<string, string>("399012500", "399012500"));

            List<Tuple<string, string>> m_listU8 = new List<Tuple<string, string>>();
            m_listU8.Add(new Tuple<string, string>("410225000", "410225000"));
            m_listU8.Add(new Tuple<string, string>("448225000", "448225000"));
            m_listU8.Add(new Tuple<string, string>("479785000", "479785000"));

            List<Tuple<string, string>> m_listUA = new List<Tuple<string, string>>();
            m_listUA.Add(new Tuple<string, string>("415500000", "417500000"));
            m_listUA.Add(new Tuple<string, string>("420500000", "422500000"));
            m_listUA.Add(new Tuple<string, string>("425500000", "427500000"));

            List<Tuple<string, string>> m_listUB = new List<Tuple<string, string>>();
            m_listUB.Add(new Tuple<string, string>("415500000", "417500000"));
            m_listUB.Add(new Tuple<string, string>("420500000", "422500000"));
            m_listUB.Add(new Tuple<string, string>("425500000", "427500000"));

            List<Tuple<string, string>> m_listUC = new List<Tuple<string, string>>();
            m_listUC.Add(new Tuple<string, string>("445500000", "447500000"));
            m_listUC.Add(new Tuple<string, string>("450500000", "452500000"));
            m_listUC.Add(new Tuple<string, string>("455500000", "457500000"));

            List<Tuple<string, string>> m_listV1 = new List<Tuple<string, string>>();
            m_listV1.Add(new Tuple<string, string>("136125000", "136125000"));
            m_listV1.Add(new Tuple<string, string>("151125000", "151125000"));
            m_listV1.Add(new Tuple<string, string>("169125000", "169125000"));

            List<Tuple<string, string>> m_listB3 = new List<Tuple<string, string>>();
            m_listB3.Add(new Tuple<string, string>("430012500", "430012500"));
            m_listB3.Add(new Tuple<string, string>("435012500", "435012500"));
            m_listB3.Add(new Tuple<string, string>("439972500", "439972500"));

            List<Tuple<string, string>> m_listB1 = new List<Tuple<string, string>>();
            m_listB1.Add(new Tuple<string, string>("446006250", "446006250"));
            m_listB1.Add(new Tuple<string, string>("446106250", "446106250"));
            m_listB1.Add(new Tuple<string, string>("446193750", "446193750"));

            List<Tuple<string, string>> m_listB4 = new List<Tuple<string, string>>();
            m_listB4.Add(new Tuple<string, string>("462562500", "462562500"));
            m_listB4.Add(new Tuple<string, string>("462712500", "462712500"));
            m_listB4.Add(new Tuple<string, string>("467712500", "467712500"));

            _APBPDicFrequence.Add("u1", m_listU1);
            _APBPDicFrequence.Add("u2", m_listU2);
            _APBPDicFrequence.Add("u3", m_listU3);
            _APBPDicFrequence.Add("u8", m_listU8);
            _APBPDicFrequence.Add("ua", m_listUA);
            _APBPDicFrequence.Add("ub", m_listUB);
            _APBPDicFrequence.Add("uc", m_listUC);
            _APBPDicFrequence.Add("v1", m_listV1);
            _APBPDicFrequence.Add("b3", m_listB3);
            _APBPDicFrequence.Add("b1", m_listB1);
            _APBPDicFrequence.Add("b4", m_listB4);

            List<Tuple<string, string>> m_listUS35B3 = new List<Tuple<string, string>>();
            m_listUS35B3.Add(new Tuple<string, string>("401350000", "401350000"));
            m_listUS35B3.Add(new Tuple<string, string>("446068750", "446143750"));
            m_listUS35B3.Add(new Tuple<string, string>("469350000", "469350000"));

            List<Tuple<string, string>> m_listUS35b3 = new List<Tuple<string, string>>();
            m_listUS35b3.Add(new Tuple<string, string>("409762500", "409762500"));
            m_listUS35b3.Add(new Tuple<string, string>("430437500", "431362500"));
            m_listUS35b3.Add(new Tuple<string, string>("439137500", "439887500"));

            List<Tuple<string, string>> m_listUS35b1 = new List<Tuple<string, string>>();
            m_listUS35b1.Add(new Tuple<string, string>("446031250", "446106250"));
            m_listUS35b1.Add(new Tuple<string, string>("446068750", "446143750"));
            m_listUS35b1.Add(new Tuple<string, string>("446093750", "446193750"));

            List<Tuple<string, string>> m_listUS35b6 = new List<Tuple<string, string>>();
            m_listUS35b6.Add(new Tuple<string, string>("424137500", "424137500"));
            m_listUS35b6.Add(new Tuple<string, string>("424137500", "424137500"));
            m_listUS35b6.Add(new Tuple<string, string>("424137500", "424137500"));

            List<Tuple<string, string>> m_listUS35U9 = new List<Tuple<string, string>>();
            m_listUS35U9.Add(new Tuple<string, string>("401350000", "401350000"));
            m_listUS35U9.Add(new Tuple<string, string>("446068750", "446068750"));
            m_listUS35U9.Add(new Tuple<string, string>("469350000", "469350000"));

            List<Tuple<string, string>> m_listUS35BD = new List<Tuple<string, string>>();
            m_listUS35BD.Add(new Tuple<string, string>("402235000", "402235000"));
            m_listUS35BD.Add(new Tuple<string, string>("437235000", "437235000"));
            m_listUS35BD.Add(new Tuple<string, string>("469235000", "469235000"));

            List<Tuple<string, string>> m_listUS35BA = new List<Tuple<string, string>>();
            m_listUS35BA.Add(new Tuple<string, string>("401235000", "401235000"));
            m_listUS35BA.Add(new Tuple<string, string>("436235000", "436235000"));
            m_listUS35BA.Add(new Tuple<string, string>("468865000", "468865000"));

            _S35DicFrequence.Add("b3", m_listUS35b3);
            _S35DicFrequence.Add("b1", m_listUS35b1);
            _S35DicFrequence.Add("u1", m_listUS35B3);
            _S35DicFrequence.Add("b6", m_listUS35b6);
            _S35DicFrequence.Add("u9", m_listUS35U9);
            // These two keys are not band names. RPD8S models reach them by appending 'D' or 'A'
            // to CustomCode, so CustomCode "31" looks up "31D" for digital rows and "31A" for
            // analog rows.
            _S35DicFrequence.Add("31D", m_listUS35BD);
            _S35DicFrequence.Add("31A", m_listUS35BA);
            // Color codes and tone values for CustomCode "31", one entry per row 0 to 2.
            // DigitalChannel and AnalogChannel read them only when IsRPD8S is set.
            List<string> codeList = new List<string> { "0", "1", "2" };
            _S35ColorCode.Add("31", codeList);
            List<string> ctcssList = new List<string> { "670", "1000", "1413" };
            _s35CTCSSFrequence.Add("31", ctcssList);
        }

        /// <summary>
        /// Entry point for filling defaults: a null block comes back as null, the six known block
        /// Ids come back as a modified copy, and any other Id returns the original block. ieIndex
        /// matters only for ZONE blocks. QuickMessage, ZoneAlias and CommonContact never touch the
        /// frequency tables.
        /// </summary>
        internal DBBlock SetBlockData(DBBlock dbBlock, int currentRow, int ieIndex, ModelNumberArgs modelNumberArgs)
        {
            if (dbBlock == null)
            {
                // A null block passes straight through, so callers still have to handle a null
                // result.
                return dbBlock;
            }
            switch (dbBlock.Id)
            {
                case CHANNEL_DIGITAL:
                    return DigitalChannel(dbBlock, currentRow, modelNumberArgs);
                case CHANNEL_ANALOG:
                    return AnalogChannel(dbBlock, currentRow, modelNumberArgs);
                case ZONE:
                    return Zone(dbBlock, currentRow, ieIndex, modelNumberArgs);
                case ZONE_ALIAS:
                    return ZoneAlias(dbBlock, currentRow, modelNumberArgs);
                case GROUP_CONTACT:
                    return CommonContact(dbBlock, currentRow, modelNumberArgs);
                case QUICK_MESSAGE:
                    return QuickMessage(dbBlock, currentRow, modelNumberArgs);
                default:
                    return dbBlock;
            }
        }

        #region 数字信道和模拟信道默认数据
        /// <summary>
        /// 快捷短信
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="currentRow"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private DBBlock QuickMessage(DBBlock dbBlock, int currentRow, ModelNumberArgs modelNumberArgs)
        {
            // Works on a CopyBlock copy, and the values are set on the returned block.
            // messageParam and indexParam are used without a null check, so the block must contain
            // both parameter Ids.
            DBBlock DefaulDigital = new DBBlock();
            DefaulDigital.CopyBlock(dbBlock);
            DBParam messageParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == DB_ID_MESSAGE_CONTENT);
            DBParam indexParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == DB_ID_MESSAGE_INDEX);

            // Only rows 0 to 4 have a message, and any other currentRow makes the indexer throw
            // KeyNotFoundException. The index parameter is 1-based, so row 2 yields "Thank you!"
            // with index "3".
            Dictionary<int, string> defaultMessage = new Dictionary<int, string>
            {
                {0,"Hello"},{1,"Welcome!"},{2,"Thank you!"},{3,"Goodbye!"},{4,"Happy every day!"}
            };
            messageParam.DefaultValueEn = defaultMessage[currentRow];
            indexParam.DefaultValueEn = (currentRow + 1).ToString();
            return DefaulDigital;
        }
        /// <summary>
        /// 区域别名
        /// </summary>
        /// <param name="block"></param>
        /// <param name="currentRow"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>

        private DBBlock ZoneAlias(DBBlock block, int currentRow, ModelNumberArgs modelNumberArgs)
        {
            // Copies the block, then looks up four parameters. nameParam and defaultZoneIndexParam
            // are dereferenced directly. The simplified-name and analog/digital parameters are
            // null-checked only in the IsS35B3 branch; the other branches assume both exist.
            DBBlock DefaulDigital = new DBBlock();
            DefaulDigital.CopyBlock(block);
            DBParam nameParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == DB_ID_ALIAS);
            DBParam SimplifiedParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == DB_ID_ZONE_CHANNEL_NAME_SIMPLIFIED);
            DBParam analogDigitalParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == DB_ID_ZONE_ALIAS_DIGITAL_ANALOG);
            DBParam defaultZoneIndexParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == DB_ID_ZONE_DEFAULT_INDEX);
            // The generic name is set first, so any row or model the branches below do not cover
            // keeps it. For example, row 2 on a non-S35 model becomes "Zone 3".
            nameParam.DefaultValueEn = "Zone " + (currentRow + 1);
            // The model flags are tried in order, and only the first one that is true applies.
            // Each branch overrides the name only for specific rows and leaves all other rows at
            // "Zone n".
            if (modelNumberArgs.IsS35B3)
            {
                switch (currentRow)
                {
                    case 0:
                        // Area "0" selects the Chinese label and any other Area selects the
                        // English one. Rows 0 to 2 get analog/digital "1" and rows 3 to 5 get "0".
                        // Within each half the simplified name cycles through L, H, C.
                        nameParam.DefaultValueEn = modelNumberArgs.Area == "0" ? "公众信道-模拟" : "Public CH-Analog";
                        if (SimplifiedParam != null)
                        {
                            SimplifiedParam.DefaultValueEn = "L";
                        }
                        if (analogDigitalParam != null)
                        {
                            analogDigitalParam.DefaultValueEn = "1";
                        }
                        break;
                    case 1:
                        nameParam.DefaultValueEn = modelNumberArgs.Area == "0" ? "远距离信道-模拟" : "Licensed CH-Analog";
                        if (SimplifiedParam != null)
                        {
                            SimplifiedParam.DefaultValueEn = "H";
                        }
                        if (analogDigitalParam != null)
                        {
                            analogDigitalParam.DefaultValueEn = "1";
                        }
                        break;
                    case 2:
                        nameParam.DefaultValueEn = modelNumberArgs.Area == "0" ? "自定义信道-模拟" : "Custom CH-Analog";
                        if (SimplifiedParam != null)
                        {
                            SimplifiedParam.DefaultValueEn = "C";
                        }
                        if (analogDigitalParam != null)
                        {
                            analogDigitalParam.DefaultValueEn = "1";
                        }
                        break;
                    case 3:
                        nameParam.DefaultValueEn = modelNumberArgs.Area == "0" ? "公众信道-数字" : "Public CH-Digital";
                        if (SimplifiedParam != null)
                        {
                            SimplifiedParam.DefaultValueEn = "L";
                        }
                        if (analogDigitalParam != null)
                        {
                            analogDigitalParam.DefaultValueEn = "0";
                        }
                        break;
                    case 4:
                        nameParam.DefaultValueEn = modelNumberArgs.Area == "0" ? "远距离信道-数字" : "Licensed CH-Digital";
                        if (SimplifiedParam != null)
                        {
                            SimplifiedParam.DefaultValueEn = "H";
                        }
                        if (analogDigitalParam != null)
                        {
                            analogDigitalParam.DefaultValueEn = "0";
                        }
                        break;
                    case 5:
                        nameParam.DefaultValueEn = modelNumberArgs.Area == "0" ? "自定义信道-数字" : "Custom CH-Digital";
                        if (SimplifiedParam != null)
                        {
                            SimplifiedParam.DefaultValueEn = "C";
                        }
                        if (analogDigitalParam != null)
                        {
                            analogDigitalParam.DefaultValueEn = "0";
                        }
                        break;
                    default:
                        break;
                }
            }
            else if (modelNumberArgs.IsS35B1OrU1OrU9)
            {
                switch (currentRow)
                {
                    // Only rows 6 and 7 are renamed here. Both get simplified name "Z1", with
                    // analog/digital "1" for row 6 and "0" for row 7.
                    case 6:
                        nameParam.DefaultValueEn = modelNumberArgs.Area == "0" ? "区域1-模拟" : "Zone 1-Analog";
                        SimplifiedParam.DefaultValueEn = "Z1";
                        analogDigitalParam.DefaultValueEn = "1";
                        break;
                    case 7:
                        nameParam.DefaultValueEn = modelNumberArgs.Area == "0" ? "区域1-数字" : "Zone 1-Digital";
                        SimplifiedParam.DefaultValueEn = "Z1";
                        analogDigitalParam.DefaultValueEn = "0";
                        break;
                    default:
                        break;
                }
            }
            else if (modelNumberArgs.IsS35KR)
            {
                switch (currentRow)
                {
                    // Only row 6 is renamed, to the digital label with "Z1" and analog/digital
                    // "0"; every other row keeps "Zone n".
                    case 6:
                        nameParam.DefaultValueEn = modelNumberArgs.Area == "0" ? "区域1-数字" : "Zone 1-Digital";
                        SimplifiedParam.DefaultValueEn = "Z1";
                        analogDigitalParam.DefaultValueEn = "0";
                        break;
                    default:
                        break;
                }
            }
            // Runs on every path that does not throw, so each alias row ends with default zone
            // index "0", whatever the model.
            defaultZoneIndexParam.DefaultValueEn = "0";
            return DefaulDigital;
        }
        /// <summary>
        /// 组联系人
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="currentRow"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private DBBlock CommonContact(DBBlock dbBlock, int currentRow, ModelNumberArgs modelNumberArgs)
        {
            // Uses the same copy-then-fill pattern as the other builders, and all three parameters
            // are dereferenced without a null check.
            DBBlock DefaulDigital = new DBBlock();
            DefaulDigital.CopyBlock(dbBlock);
            DBParam nameParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == GROUP_CONTACT_NAME);
            DBParam idParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == GROUP_CONTACT_ID);
            DBParam typeParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == GROUP_CONTACT_TYPE);
            // Name and id both come from the 1-based row. With Area "0", row 2 becomes "组3", and
            // otherwise "group3"; the id is "3" in both cases. The type is set to "1" for every
            // row.
            nameParam.DefaultValueEn = modelNumberArgs.Area == "0" ? "组" + (currentRow + 1) : "group" + (currentRow + 1);
            idParam.DefaultValueEn = (currentRow + 1).ToString();
            typeParam.DefaultValueEn = "1";
            return DefaulDigital;
        }

        /// <summary>
        /// 数字信道
        /// </summary>
        /// <param name="block"></param>
        /// <param name="currentRow"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private DBBlock DigitalChannel(DBBlock block, int currentRow, ModelNumberArgs modelNumberArgs)
        {
            // Copies the block first. The color-code lookup uses First, which throws
            // InvalidOperationException when the block has no parameter with that Id; the other
            // lookups may yield null instead.
            DBBlock DefaulDigital = new DBBlock();
            DefaulDigital.CopyBlock(block);
            DBParam nameParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == DB_ID_DIGITAL_NAME);
            DBParam receiveFreParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == DB_ID_DIGITAL_RECEIVE_FREQUENCE);
            DBParam transmitFreParam = DefaulDigital.Params.FirstOrDefault(x => x.Id == DB_ID_DIGITAL_TRANSMIT_FREQUENCE);
            DBParam colorCodeParam = DefaulDigital.Params.First(x => x.Id == DB_ID_DIGITAL_COLOR_CODE);
            // The name is 1-based, so row 0 gives "CH D1".
            nameParam.DefaultValueEn = "CH D" + (currentRow + 1);
            Dictionary<string, List<Tuple<string, string>>> diFrequence = new Dictionary<string, List<Tuple<string, string>>>();
            // Table choice: IsPDC takes precedence over IsS35, and every other model falls back to
            // the APBP table.
            if (modelNumberArgs.IsPDC)
            {
                diFrequence = _PDCDicFrequence;
            }
            else if (modelNumberArgs.IsS35)
            {
                diFrequence = _S35DicFrequence;
            }
            else
            {
                diFrequence = _APBPDicFrequence;
            }
            if (modelNumberArgs.IsHYTS34)
            {
                // For IsHYTS34 models, the current band is replaced with a fixed three-row list.
                // The dictionary is first copied with the Dictionary copy constructor, so the
                // assignment lands on the copy and the shared singleton table keeps its own entry
                // for that band.
                List<Tuple<string, string>> m_listUS34BA = new List<Tuple<string, string>>();
                m_listUS34BA.Add(new Tuple<string, string>("404569500", "404569500"));
                m_listUS34BA.Add(new Tuple<string, string>("424569500", "424569500"));
                m_listUS34BA.Add(new Tuple<string, string>("439569500", "439569500"));
                diFrequence = new Dictionary<string, List<Tuple<string, string>>>(diFrequence);
                diFrequence[modelNumberArgs.FrequencyBand] = m_listUS34BA;
            }
            // Band lookup: when the key exists, both receive and transmit take Item2 of the pair
            // at currentRow, and a missing key leaves both as copied. For example, a PDC model
            // with band "u1" and row 0 sets both to "402235000".
            if (diFrequence.ContainsKey(modelNumberArgs.FrequencyBand))
            {
                receiveFreParam.DefaultValueEn = diFrequence[modelNumberArgs.FrequencyBand][currentRow].Item2;
                transmitFreParam.DefaultValueEn = diFrequence[modelNumberArgs.FrequencyBand][currentRow].Item2;
            }
            // The RPD8S override runs after the band lookup, so its values win when CustomCode +
            // 'D' is a key. With CustomCode "31" the key is "31D", which exists only in the S35
            // table, so the override takes effect only when that table was chosen.
            if (modelNumberArgs.IsRPD8S)
            {
                if (diFrequence.ContainsKey(modelNumberArgs.CustomCode + 'D'))
                {
                    if (receiveFreParam != null)
                    {
                        receiveFreParam.DefaultValueEn = diFrequence[modelNumberArgs.CustomCode + 'D'][currentRow].Item2;
                    }
                    if (transmitFreParam != null)
                    {
                        transmitFreParam.DefaultValueEn = diFrequence[modelNumberArgs.CustomCode + 'D'][currentRow].Item2;
                    }
                }
                // The color code is the row's entry under CustomCode; for example, "31" with row 1
                // gives "1". Other CustomCode values leave the parameter as copied.
                if (colorCodeParam!=null&&_S35ColorCode.ContainsKey(modelNumberArgs.CustomCode))
                {
                    colorCodeParam.DefaultValueEn = _S35ColorCode[modelNumberArgs.CustomCode][currentRow];
                }
            }

            return DefaulDigital;
        }
        /// <summary>
        /// 模拟信道
        /// </summary>
        /// <param name="block"></param>
        /// <param name="currentRow"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private DBBlock AnalogChannel(DBBlock block, int currentRow, ModelNumberArgs modelNumberArgs)
        {
            // Follows the same flow as DigitalChannel, plus two tone parameters that are written
            // only in the RPD8S branch.
            DBBlock DefaulAnalog = new DBBlock();
            DefaulAnalog.CopyBlock(block);
            DBParam nameParam = DefaulAnalog.Params.FirstOrDefault(x => x.Id == DB_ID_ANALOG_NAME);
            DBParam receiveFreParam = DefaulAnalog
                .Params.FirstOrDefault(x => x.Id == DB_ID_ANALOG_RECEIVE_FREQUENCE);
            DBParam transmitFreParam = DefaulAnalog
                .Params.FirstOrDefault(x => x.Id == DB_ID_ANALOG_TRANSMIT_FREQUENCE);
            DBParam signallingReceiveToneParam = DefaulAnalog
                .Params.FirstOrDefault(x => x.Id == DB_ID_SIGNAL_MODE_RECEIVE_TONE);
            DBParam signallingTransmitToneParam = DefaulAnalog
                .Params.FirstOrDefault(x => x.Id == DB_ID_SIGNAL_MODE_TRANSMIT_TONE);

            // The name is 1-based, so row 2 gives "CH A3".
            nameParam.DefaultValueEn = "CH A" + (currentRow + 1);
            Dictionary<string, List<Tuple<string, string>>> diFrequence = new Dictionary<string, List<Tuple<string, string>>>();
            // Uses the same table choice as DigitalChannel: PDC first, then S35, otherwise APBP.
            if (modelNumberArgs.IsPDC)
            {
                diFrequence = _PDCDicFrequence;
            }
            else if (modelNumberArgs.IsS35)
            {
                diFrequence = _S35DicFrequence;
            }
            else
            {
                diFrequence = _APBPDicFrequence;
            }
            // Applies the same IsHYTS34 replacement on a dictionary copy. Both items of each pair
            // in that list are equal, so Item1 and Item2 give the same value.
            if (modelNumberArgs.IsHYTS34)
            {
                List<Tuple<string, string>> m_listUS34BA = new List<Tuple<string, string>>();
                m_listUS34BA.Add(new Tuple<string, string>("404569500", "404569500"));
                m_listUS34BA.Add(new Tuple<string, string>("424569500", "424569500"));
                m_listUS34BA.Add(new Tuple<string, string>("439569500", "439569500"));
                diFrequence = new Dictionary<string, List<Tuple<string, string>>>(diFrequence);
                diFrequence[modelNumberArgs.FrequencyBand] = m_listUS34BA;
            }
            // Unlike the digital path, the band lookup takes Item1 of the pair. For example, a PDC
            // model with band "u1" and row 0 sets both frequencies to "403235000", while the
            // digital channel for the same row gets "402235000".
            if (diFrequence.ContainsKey(modelNumberArgs.FrequencyBand))
            {
                receiveFreParam.DefaultValueEn = diFrequence[modelNumberArgs.FrequencyBand][currentRow].Item1;
                transmitFreParam.DefaultValueEn = diFrequence[modelNumberArgs.FrequencyBand][currentRow].Item1;
            }
            // The RPD8S override uses key CustomCode + 'A' (for example "31A") and takes Item2; in
            // the "31A" list both items of each pair are equal.
            if (modelNumberArgs.IsRPD8S)
            {
                if (diFrequence.ContainsKey(modelNumberArgs.CustomCode + 'A'))
                {
                    if (receiveFreParam != null)
                    {
                        receiveFreParam.DefaultValueEn = diFrequence[modelNumberArgs.CustomCode + 'A'][currentRow].Item2;
                    }
                    if (transmitFreParam != null)
                    {
                        transmitFreParam.DefaultValueEn = diFrequence[modelNumberArgs.CustomCode + 'A'][currentRow].Item2;
                    }
                }
                // Tones come from the CustomCode entry at currentRow, and the same value goes to
                // both receive and transmit; for example, "31" with row 0 gives "670" for both.
                if (_s35CTCSSFrequence.ContainsKey(modelNumberArgs.CustomCode))
                {
                    if (signallingReceiveToneParam != null)
                    {
                        signallingReceiveToneParam.DefaultValueEn = _s35CTCSSFrequence[modelNumberArgs.CustomCode][currentRow];
                    }
                    if (signallingTransmitToneParam != null)
                    {
                        signallingTransmitToneParam.DefaultValueEn = _s35CTCSSFrequence[modelNumberArgs.CustomCode][currentRow];
                    }
                }
            }

            return DefaulAnalog;
        }
        #endregion 

        /// <summary>
        /// 区域
        /// </summary>
        /// <param name="block"></param>
        /// <param name="currentRow"></param>
        /// <param name="ieIndex"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private DBBlock Zone(DBBlock block, int currentRow, int ieIndex, ModelNumberArgs modelNumberArgs)
        {
            // Copies the block and finds the number and analog/digital parameters. Every branch
            // that writes them does so without a null check.
            DBBlock DefaulZone = new DBBlock();
            DefaulZone.CopyBlock(block);
            DBParam numberParam = DefaulZone.Params.FirstOrDefault(x => x.Id == ZONE_NUMBER);
            DBParam analogDigitalParam = DefaulZone
                .Params.FirstOrDefault(x => x.Id == DB_ID_ZONE_DIGITAL_ANALOG);

            //判断S35机型
            if (modelNumberArgs.IsS35)
            {
                // S35 sub-models: the number is always the 1-based row, while the analog/digital
                // value depends on ieIndex, not on the row. For IsS35B3, ieIndex 0 and 1 give "1"
                // and any other ieIndex gives "0".
                if (modelNumberArgs.IsS35B3)
                {
                    if (ieIndex < 2)
                    {
                        analogDigitalParam.DefaultValueEn = "1";
                    }
                    else
                    {
                        analogDigitalParam.DefaultValueEn = "0";
                    }
                    numberParam.DefaultValueEn = (currentRow + 1).ToString();
                }
                else if (modelNumberArgs.IsS35B1OrU1OrU9)
                {
                    // Only ieIndex 6 and 7 set analog/digital, and other ieIndex values keep the
                    // copied value. An S35 model that matches none of the three flags gets no
                    // changes at all.
                    if (ieIndex == 6)
                    {
                        analogDigitalParam.DefaultValueEn = "1";
                    }
                    else if (ieIndex == 7)
                    {
                        analogDigitalParam.DefaultValueEn = "0";
                    }
                    numberParam.DefaultValueEn = (currentRow + 1).ToString();
                }
                else if (modelNumberArgs.IsS35KR)
                {
                    if (ieIndex == 6)
                    {
                        analogDigitalParam.DefaultValueEn = "0";
                    }
                    numberParam.DefaultValueEn = (currentRow + 1).ToString();
                }
            }
            else
            {
                // Non-S35 models branch on ModelType. For SigleMode the values depend on both
                // ieIndex and row, and an ieIndex other than 0 or 1 leaves the block unchanged.
                if (modelNumberArgs.ModelType == ModleTypeId.SigleMode)
                {
                    if (ieIndex == 0)
                    {
                        // For ieIndex 0, rows 0 to 2 are numbered 1 to 3 with "1", and rows from 3
                        // up restart at 1 with "0". For example, row 4 gives number "2" and "0".
                        if (currentRow < 3)
                        {
                            numberParam.DefaultValueEn = (currentRow + 1).ToString();
                            analogDigitalParam.DefaultValueEn = "1";
                        }
                        else
                        {
                            numberParam.DefaultValueEn = (currentRow + 1 - 3).ToString();
                            analogDigitalParam.DefaultValueEn = "0";
                        }
                    }
                    else if (ieIndex == 1)
                    {
                        // For ieIndex 1, each zone number appears with both values: rows 0 and 1
                        // are number "1" with "0" then "1", rows 2 and 3 are number "2", and rows
                        // 4 and 5 are number "3". Rows past 5 are left unchanged.
                        switch (currentRow)
                        {
                            case 0:
                                numberParam.DefaultValueEn = "1";
                                analogDigitalParam.DefaultValueEn = "0";
                                break;
                            case 1:
                                numberParam.DefaultValueEn = "1";
                                analogDigitalParam.DefaultValueEn = "1";
                                break;
                            case 2:
                                numberParam.DefaultValueEn = "2";
                                analogDigitalParam.DefaultValueEn = "0";
                                break;
                            case 3:
                                numberParam.DefaultValueEn = "2";
                                analogDigitalParam.DefaultValueEn = "1";
                                break;
                            case 4:
                                numberParam.DefaultValueEn = "3";
                                analogDigitalParam.DefaultValueEn = "0";
                                break;
                            case 5:
                                numberParam.DefaultValueEn = "3";
                                analogDigitalParam.DefaultValueEn = "1";
                                break;
                            default:
                                break;
                        }
                    }
                }
                // This is a separate if from the SigleMode block, but ModelType holds one value,
                // so at most one of these branches runs. Conventional gives the 1-based row with
                // "0", and DoubleMode gives the same number with "1"; for example, row 0 gives
                // number "1".
                if (modelNumberArgs.ModelType == ModleTypeId.Conventional)
                {
                    numberParam.DefaultValueEn = (currentRow + 1).ToString();
                    analogDigitalParam.DefaultValueEn = "0";
                }
                else if (modelNumberArgs.ModelType == ModleTypeId.DoubleMode)
                {
                    numberParam.DefaultValueEn = (currentRow + 1).ToString();
                    analogDigitalParam.DefaultValueEn = "1";
                }
            }
            return DefaulZone;
        }
    }
}
