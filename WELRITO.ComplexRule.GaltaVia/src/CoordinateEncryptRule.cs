/*
 * Defines two linkage rules for the S35 product and a holder class for initialisation data.
 * BasicEncryptFormatRule acts only when no event args are passed. It turns the first driving
 * parameter into an uppercase, four-character hex code input limited to 0000~FFFF.
 * ChannelOrganizationRule reads every department name from the driving department table. It
 * installs that list as a combo-box range on member columns of two driven tables, through the
 * parameter path or the block path depending on the event args. InitDefaultDataArgs only stores
 * ids, tables and a two-way zone name dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Name: BasicEncryptFormatRule
    /// Description:基本规则包Encrypt Type DCS/CTCSS/Digitial格式
    /// </summary>
    public class BasicEncryptFormatRule : ComlpexRuleBase
    {
        //定义联动规则的类型ID
        public override int GetLinkType()
        {
            // Type id 20133 identifies this rule and differs from the 20132 returned by
            // ChannelOrganizationRule below.
            return 20133;
        }

        //定义联动规则的产品类型
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.S35;
        }

        /// <summary>
        /// Applies the format only in the no-args case. Non-null args, a null or empty input
        /// collection, or a non-S35 model number all return null before anything is changed.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any())
            {
                return null;
            }
            if (args != null)
            {
                return null;
            }

            if (!ModelNumberHelper.IsS35(template.ModelNumber))
            {
                return null;
            }

            ParamBase initiativeParam = initiativeParamBases.First();
            // Upper casing makes typed letters fit the uppercase-only pattern set below; for
            // example, "a1f3" is shown as "A1F3" and then matches [0-9A-F]{4}.
            initiativeParam.UiValueFormatInfo = new ParamUiValueFormatInfo() {CharacterCasing = System.Windows.Controls.CharacterCasing.Upper};
            initiativeParam.SetUiType(ParamUiType.DcsCodeInput);
            // Exactly four hex characters, which lines up with the 0000~FFFF range of 65536 codes
            // set next.
            initiativeParam.RegexString = "[0-9A-F]{4}";
            initiativeParam.CustomRanges = new List<string> {"0000~FFFF"};

            // An empty list, not null, is returned once the parameter has been set up; every early
            // exit above returns null.
            return new List<BlockData>();

        }
    }

    /// <summary>
    /// Name: ChannelOragnizationRule
    /// Description:根据rs06中的Department来生成播放模式/功能键中的Member
    /// </summary>
    public class ChannelOrganizationRule : ComlpexRuleBase
    {
        //定义联动规则的类型ID
        public override int GetLinkType()
        {
            return 20132;
        }

        //定义联动规则的产品类型
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.S35;
        }

        /// <summary>
        /// Handles value edits and row add/delete on the parameter path and refreshes the member
        /// ranges in both driven tables. It returns the driven parameter collection it was given.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null||!initiativeParamBases.Any()||!passivityParamBases.Any()||args==null)
            {
                return null;
            }

            // Continues when args is a RowValueChangedArgs or its Source is RowAdd or RowDelete.
            // For example, a plain args object with any other Source returns null here.
            if (!(args is RowValueChangedArgs)&&args.Source!=UpdateSource.RowAdd&&args.Source!=UpdateSource.RowDelete)
            {
                return null;
            }

            if(!ModelNumberHelper.IsS35(template.ModelNumber))
            {
                return null;
            }

            // Index 0 of the driving collection gives the department column and its block. The
            // driven collection gives the function member column at index 0 and the PTT member
            // column at index 1.
            int departmentAliasId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int departmentBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            TableParam departmentTable = BlockDataFactory.Instance.FindBlockData(departmentBlockId, template).Table;
            int functionMemberAliasId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int functionMemberBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            TableParam functionMemberTable = BlockDataFactory.Instance.FindBlockData(functionMemberBlockId, template).Table;
            int pttMemberAliasId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int pttMemberBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).BlockId;
            TableParam pttMemberTable = BlockDataFactory.Instance.FindBlockData(pttMemberBlockId, template).Table;
            // One entry per department row, in row order, taken from the displayed UiValue, so the
            // range follows the text the user currently sees.
            List<string> departmentRange = new List<string>(departmentTable.RowParams.Select(x => x.GetParamByParamId(departmentAliasId).UiValue).ToList()).ToList();
            Dictionary<string,string> departmentRangeDictionary = new Dictionary<string, string>();
            // Each name maps to itself, so the combo box shows and stores the same text. Names
            // must be unique, because Dictionary.Add throws on a repeated key.
            foreach (string department in departmentRange)
            {
                departmentRangeDictionary.Add(department,department);
            }
            // Both tables receive the same dictionary instance.
            SyncRowAliasRange(pttMemberTable,departmentRangeDictionary,pttMemberAliasId);
            SyncRowAliasRange(functionMemberTable,departmentRangeDictionary,functionMemberAliasId);

            return passivityParamBases;
        }

        /// <summary>
        /// Block-path counterpart that refreshes the same department range on the columns found at
        /// index 0 and 1 of the driven block collection. It returns an empty list on success and
        /// null on every early exit.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null||!initiativeParamBases.Any()||!passivityBlockDatas.Any())
            {
                return null;
            }

            // Null args pass this check, unlike the parameter path, which returns null for them.
            // Otherwise only the four add/delete row argument types proceed.
            if (args!=null && !(args is AddRowArgs)&&!(args is BatchAddRowArgs)&&!(args is BatchDeleteRowArgs)&&!(args is DeleteRowArgs))
            {
                return null;
            }

            if (!ModelNumberHelper.IsS35(template.ModelNumber))
            {
                return null;
            }

            int departmentAliasId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int departmentBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            TableParam departmentTable = BlockDataFactory.Instance.FindBlockData(departmentBlockId, template).Table;
            // In the driven block collection, index 0 is the function menu column and index 1 is
            // the tone menu column.
            int functionMenuRowAliasId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int functionMenuRowBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            TableParam functionMenuTable = BlockDataFactory.Instance.FindBlockData(functionMenuRowBlockId, template).Table;
            int toneMenuRowAliasId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int toneMenuRowBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).BlockId;
            TableParam toneMenuTable = BlockDataFactory.Instance.FindBlockData(toneMenuRowBlockId, template).Table;
            List<string> departmentRange = new List<string>(departmentTable.RowParams.Select(x => x.GetParamByParamId(departmentAliasId).UiValue).ToList()).ToList();
            Dictionary<string, string> departmentRangeDictionary = new Dictionary<string, string>();
            foreach (string department in departmentRange)
            {
                departmentRangeDictionary.Add(department, department);
            }
            SyncRowAliasRange(toneMenuTable, departmentRangeDictionary, toneMenuRowAliasId);
            SyncRowAliasRange(functionMenuTable, departmentRangeDictionary, functionMenuRowAliasId);

            // The tables were changed in place above, so the empty list carries no blocks of its
            // own.
            return new List<BlockData>();
        }

        /// <summary>
        /// Sets the column with the given param id in every row, and in the table's DataTemplate
        /// row, to a standard combo box using the given range.
        /// </summary>
        private void SyncRowAliasRange(TableParam tableParam, Dictionary<string, string> range, int channelAliasId)
        {
            // Rows are copied into a new list so that adding the DataTemplate does not add it to
            // the table's own RowParams collection.
            List<RowItemParam> syncParams = new List<RowItemParam>(tableParam.RowParams);
            syncParams.Add(tableParam.DataTemplate);
            foreach (RowItemParam syncParam in syncParams)
            {
                ParamBase param = syncParam.GetParamByParamId(channelAliasId);
                param.SetUiType(ParamUiType.StandardCombox);
                param.SetRange(range, true);
            }
        }

    }


    /// <summary>
    /// Name: InitDefaultDataArgs
    /// Description:新样机计算值联动的初始化参数
    /// </summary>
    public class InitDefaultDataArgs
    {
        /// <summary>
        /// Holds the six digital and six analog zone names in both Chinese and English, with each
        /// direction as its own key, so one lookup translates either way. For example, "Zone
        /// 3-Analog" gives "区域3-模拟", and "区域3-模拟" gives back "Zone 3-Analog"; 24 entries in all.
        /// </summary>
        public Dictionary<string, string> ZoneNameDic = new Dictionary<string, string>()
        {
            { "区域1-数字", "Zone 1-Digital" },
            { "区域2-数字", "Zone 2-Digital" },
            { "区域3-数字", "Zone 3-Digital" },
            { "区域4-数字", "Zone 4-Digital" },
            { "区域5-数字", "Zone 5-Digital" },
            { "区域6-数字", "Zone 6-Digital" },
            { "Zone 1-Digital", "区域1-数字" },
            { "Zone 2-Digital", "区域2-数字" },
            { "Zone 3-Digital", "区域3-数字" },
            { "Zone 4-Digital", "区域4-数字" },
            { "Zone 5-Digital", "区域5-数字" },
            { "Zone 6-Digital", "区域6-数字" },
            { "区域1-模拟", "Zone 1-Analog" },
            { "区域2-模拟", "Zone 2-Analog" },
            { "区域3-模拟", "Zone 3-Analog" },
            { "区域4-模拟", "Zone 4-Analog" },
            { "区域5-模拟", "Zone 5-Analog" },
            { "区域6-模拟", "Zone 6-Analog" },
            { "Zone 1-Analog", "区域1-模拟" },
            { "Zone 2-Analog", "区域2-模拟" },
            { "Zone 3-Analog", "区域3-模拟" },
            { "Zone 4-Analog", "区域4-模拟" },
            { "Zone 5-Analog", "区域5-模拟" },
            { "Zone 6-Analog", "区域6-模拟" },
        };

        /// <summary>
        /// The remaining members are plain auto-properties that this class never sets. They are
        /// grouped so that most int ids sit beside the TableParam or Table2dParam of the same
        /// group.
        /// </summary>
        public string ModelType { get; set; }
        public string FrequencyBand { get; set; }
        public TemplateBase Template { get; set; }
        public ParamBase WorkMode { get; set; }
        public ParamBase FeatureControl { get; set; }


        public int VoiceAssistantLanguage { get; set; }
        public int CallTypeId { get; set; }
        public int CgalsaRexsId { get; set; }
        public int CallIDId { get; set; }
        public TableParam ContactTable { get; set; }


        public int DigitalAliasId { get; set; }
        public int DigitalUseScanListId { get; set; }
        public int DigitalScanListId { get; set; }
        public int DigitalSlotId { get; set; }
        public int DigitalRXId { get; set; }
        public int DigitalTXId { get; set; }
        public int DigitalColorCodeId { get; set; }
        public int DigitalTXContactIDId { get; set; }
        public TableParam DigitalTable { get; set; }


        public int AnalogAliasId { get; set; }
        public int AnalogRXId { get; set; }
        public int AnalogTXId { get; set; }
        public int AnalogRXTypeId { get; set; }
        public int AnalogTXTypeId { get; set; }
        public int AnalogScanListId { get; set; }
        public int AnalogRXValueId { get; set; }
        public int AnalogTXValueId { get; set; }
        public int rxSquelchMode { get; set; }
        public TableParam AnalogTable { get; set; }


        public int DepartmentAliasId { get; set; }
        public int DepartmentIDId { get; set; }
        public TableParam DepartmentTable { get; set; }



        public int ZoneCHTypeId { get; set; }
        public Table2dParam ZoneTable2D { get; set; }
        public int ZoneIndexPrefixId { get; set; }
        public int ZoneTypeId { get; set; }
        


        public int ScanListCHTypeId { get; set; }
        public Table2dParam ScanListTable2D { get; set; }
        public int DesignatedCHTypeId { get; set; }
        public int PriorityChannel1Id { get; set; }
        public int ScanPTTChannelFirstId { get; set; }
        public int RankId { get; set; }


        public int EQTypeId { get; set; }
        public int EQFrequencyId { get; set; }
        public int QValue { get; set; }
        public int EQFrequencyGain { get; set; }
        public TableParam EQTable { get; set; }


    }
}
