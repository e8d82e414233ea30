/*
 * Sets up default channel, contact, department, zone and scan-list data for S35 model templates.
 * It collects parameter IDs and tables from the relation's passive and initiative entries and from
 * fixed blocks, packs them into one InitDefaultDataArgs, and passes that to an initializer chosen
 * by the frequency band in the model number. The initializer then fills initial data when the
 * template is being created, or refreshes the UI otherwise. The returned list never carries
 * blocks, so the rule works only through the initializer's side effects.
 */
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 默认信道设置构件
    /// </summary>
    public class DefaultChannelSettingRule : ComlpexRuleBase
    {
        /// <summary>
        /// 关联类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 20131;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DefaultChannelSettingRule;
        }

        /// <summary>
        /// Returns null when the input is rejected or the model is not S35, and an empty list in
        /// every other case, including when no initializer matches the band.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            WELRITO.Config.ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            #region 入参校验
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any())
            {
                return null;
            }
            if (args != null)
            {
                return null;
            }
            #endregion

            // Everything below reads template.ModelNumber, so the S35 check must pass before the
            // fixed-position Substring calls run.
            if (!ModelNumberHelper.IsS35(template.ModelNumber))
            {
                return null;
            }
            // The model number must be at least 19 characters long, or the band Substring throws
            // ArgumentOutOfRangeException.
            string modelType = template.ModelNumber.Substring(5, 1);
            // The band is lowercased so CreateInitBase matches it against lowercase labels. For
            // example, "B3" at positions 17–18 becomes "b3" and selects B3DefaultDataInit.
            string frequencyBand = template.ModelNumber.Substring(17, 2).ToLower();

            // Passive entries 0–4 describe the digital channel columns. Each lookup takes the
            // first entry with that Index, so duplicate indexes after the first are ignored.
            int digitalAliasId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int digitalRXId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int digitalTXId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int digitalColorCodeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            int digitalTXContactIDId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4).ParamId;

            //数字信道首个元素所在页ID
            int firstBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            // The digital table is found through the block of entry 0 only, on the assumption that
            // the other digital columns share that table.
            var firstBlockData = BlockDataFactory.Instance.FindBlockData(firstBlockId, template, false);
            var digitalTable = firstBlockData.Table;

            // Passive entries 5–9 describe the analog channel columns. Their table is found
            // through entry 5's block.
            int analogAliasId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            int analogRXId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 6).ParamId;
            int analogTXId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 7).ParamId;
            int analogRXTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 8).ParamId;
            int analogTXTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 9).ParamId;

            //模拟信道首个元素所在页ID
            int analogFirstBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5).BlockId;
            var analogFirstBlockData = BlockDataFactory.Instance.FindBlockData(analogFirstBlockId, template, false);
            var analogTable = analogFirstBlockData.Table;

            // Passive entries 10–12 describe contact columns, and entry 10's block supplies the
            // contact table.
            int cgalsaRexsId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 10).ParamId;
            int callIDId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 11).ParamId;
            int callTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 12).ParamId;
            //联系人首个元素所在页ID
            int contactFirstBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 10).BlockId;
            var contactFirstBlockData = BlockDataFactory.Instance.FindBlockData(contactFirstBlockId, template, false);
            var contactTable = contactFirstBlockData.Table;

            //区域所在的bbp
            int zoneBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).BlockId;
            var zoneBlockData = BlockDataFactory.Instance.FindBlockData(zoneBlockId, template, false);
            var zoneTable2D = zoneBlockData.Table2D;

            // Passive entries 13–14 describe department columns, and entry 13's block supplies the
            // department table.
            int departmentAliasId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 13).ParamId;
            int departmentIDId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 14).ParamId;

            //部门首个元素所在bbp的 ID
            int departmentBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 13)
                .BlockId;
            var departmentBlockData = BlockDataFactory.Instance.FindBlockData(departmentBlockId, template, false);
            var departmentTable = departmentBlockData.Table;

            //扫描列表 类型参数 所在的bbp
            int scanListCHTypeId = 619;
            // The scan-list block is looked up by a fixed ID, not through the relation. Its 2D
            // table is passed on alongside the zone table.
            var scanListDataTable = BlockDataFactory.Instance.FindBlockData(scanListCHTypeId, template, false);
            var scanListTable2D = scanListDataTable.Table2D;

            int otherBlockId = 620;
            var otherBlockData = BlockDataFactory.Instance.FindBlockData(otherBlockId, template, false);
            _ = otherBlockData.Table;

            //工作模式
            var workModeBlockData = BlockDataFactory.Instance.FindBlockData(928, template, false);
            // First throws InvalidOperationException if the block has no parameter with this Id.
            // The same holds for the feature-control lookup below.
            var workModeParam = workModeBlockData.Params.First(x => x.Id == 6841);

            //均衡
            TableParam eqTable = null;
            int eqBlockId = 932;
            var eqBlockData = BlockDataFactory.Instance.FindBlockData(eqBlockId, template, false);
            // This is the only block lookup with a null check. When it is missing, EQTable stays
            // null and the initializer receives no equalizer table.
            if (eqBlockData != null)
            {
                eqTable = eqBlockData.Table;
            }
            //功能定制
            var fcBlockData = BlockDataFactory.Instance.FindBlockData(904, template, false);
            var featureControlParam = fcBlockData.Params.First(x => x.Id == 6805);

            // The relation-derived IDs depend on the configuration, while the numeric literals
            // here are fixed parameter IDs that every band initializer receives unchanged.
            InitDefaultDataArgs initArgs = new InitDefaultDataArgs
            {
                ModelType = modelType,
                FrequencyBand = frequencyBand,
                Template = template,
                WorkMode = workModeParam,

                DigitalAliasId = digitalAliasId,
                DigitalRXId = digitalRXId,
                DigitalTXId = digitalTXId,
                DigitalColorCodeId = digitalColorCodeId,
                DigitalTXContactIDId = digitalTXContactIDId,
                DigitalScanListId = 19,
                DigitalUseScanListId = 29,
                DigitalTable = digitalTable,
                DigitalSlotId = 26,

                AnalogAliasId = analogAliasId,
                AnalogRXId = analogRXId,
                AnalogTXId = analogTXId,
                AnalogRXTypeId = analogRXTypeId,
                AnalogTXTypeId = analogTXTypeId,
                AnalogScanListId = 104,

                AnalogRXValueId = 86,
                AnalogTXValueId = 89,
                rxSquelchMode = 92,

                AnalogTable = analogTable,

                CgalsaRexsId = cgalsaRexsId,
                CallIDId = callIDId,
                CallTypeId = callTypeId,

                ContactTable = contactTable,

                DepartmentAliasId = departmentAliasId,
                DepartmentIDId = departmentIDId,

                DepartmentTable = departmentTable,

                ZoneCHTypeId = 136,
                ZoneTable2D = zoneTable2D,
                ZoneIndexPrefixId = 6906,
                ZoneTypeId = 6908,

                ScanListCHTypeId = 1183,
                ScanListTable2D = scanListTable2D,
                DesignatedCHTypeId = 1191,
                PriorityChannel1Id = 1193,
                ScanPTTChannelFirstId = 6990,

                VoiceAssistantLanguage = 6901,
                RankId = 7046,
                EQTypeId = 7025,
                EQFrequencyId = 7026,
                QValue = 7027,
                EQFrequencyGain = 7028,
                EQTable = eqTable,
                FeatureControl = featureControlParam,
            };

            var initData = CreateInitBase(initArgs);
            // A null result means the band had no matching initializer. Nothing is initialized,
            // and the caller still gets an empty list.
            if (initData == null)
            {
                return new List<BlockData>();
            }

            // IsCreate selects the path: a template being created gets InitData to write defaults,
            // and any other template gets InitUI.
            if (!template.IsCreate)
            {
                initData.InitUI();
            }
            else
            {
                initData.InitData();
            }
            return new List<BlockData>();
        }

        /// <summary>
        /// Maps the lowercased band string to an InitBase subclass, each built from the same args.
        /// It returns null for any band not listed.
        /// </summary>
        private InitBase CreateInitBase(InitDefaultDataArgs initArgs)
        {
            InitBase baseData = null;
            switch (initArgs.FrequencyBand)
            {
                case "b1":
                    baseData = new B1DefaultDataInit(initArgs);
                    break;
                case "b3":
                    baseData = new B3DefaultDataInit(initArgs);
                    break;
                // The "u1" band has two variants, and the full model number decides between the
                // KR-specific initializer and the general U1 one.
                case "u1":
                    if (ModelNumberHelper.IsS35U1KR(initArgs.Template.ModelNumber))
                    {
                        baseData = new U1KRDefaultDataInit(initArgs);
                    }
                    else
                    {
                        baseData = new U1DefaultDataInit(initArgs);
                    }
                    break;
                // The "b7" band reuses a U1-named initializer class rather than a B7-named one.
                case "b7":
                    baseData = new U1B7DefaultDataInit(initArgs);
                    break;
                case "b6":
                    baseData = new B6DefaultDataInit(initArgs);
                    break;
                case "u9":
                    baseData = new U9AuDefaultDataInit(initArgs);
                    break;
                // Unlisted bands leave baseData null, and AppliedPassivityBlockRule treats that as
                // "nothing to initialize".
                default:
                    break;
            }
            return baseData;
        }
    }
}
