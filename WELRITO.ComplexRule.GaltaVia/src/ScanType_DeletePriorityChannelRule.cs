/*
 * Keeps each scan list table's rows and its two priority channel parameters consistent with the
 * table's scan type and designated channel type. With null args it only sets both priority
 * parameters' Enable flags in every table. After an edit to either controlling parameter it prunes
 * rows of the conflicting channel type from the edited table. Then updatePriorityChannel disables
 * both priority parameters, resets them to "0" and rebuilds their choices from the remaining rows.
 * Scan types other than "1" and "2" then get them re-enabled, and Table2dContentEventHelper.Invoke
 * is raised. Other update sources change nothing, and the method returns null on every path.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 同频占优先通道规则
    /// </summary>
    public class ScanType_DeletePriorityChannelRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PM_GSM900;
        }

        public override int GetLinkType()
        {
            return 0x80C;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any()
                || relation.PassivityParamCollection == null
                || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            #region 初始化配置表
            // Initiative indexes 0 and 1 are the scan type and designated channel type that
            // trigger the rule. Passive indexes 0 and 1 are the per-row channel type and channel
            // list parameters used to classify rows.
            int ScanTypeId = relation.InitiativeParamCollection
                .FirstOrDefault(x => x.Index == 0).ParamId;
            int designatedCHChTypeId = relation.InitiativeParamCollection
                 .FirstOrDefault(x => x.Index == 1).ParamId;
            int ChannelTypeId = relation.PassivityParamCollection
                .FirstOrDefault(x => x.Index == 0).ParamId;
            int ChannelListId = relation.PassivityParamCollection
                 .FirstOrDefault(x => x.Index == 1).ParamId;
            // The passive entry with index 0 also supplies the BlockId under which all scan list
            // tables are found.
            PassivityParam blockConfig = relation.PassivityParamCollection
                .FirstOrDefault(x => x.Index
                    == 0);

            #endregion
            List<TableParam> ScanListTables = BlockDataFactory.Instance.FindBlockData(blockConfig.BlockId, template).Table2D.TableParams.ToList();
            // A global pass with no triggering edit only sets enabled states and removes no rows.
            if (args == null)
            {
                SetPriorityChannelEnable(relation, args, template,
                    ScanListTables);
                return null;
            }

            // Only value edits can trigger row pruning; added tables and other sources leave the
            // tables untouched.
            if (args.Source != UpdateSource.UpdateParamValue)
            {
                return null;
            }

            ValueChangedArgs ValueArg = args as ValueChangedArgs;
            if (ValueArg.CurrentParamBase.Id != ScanTypeId
                 && ValueArg.CurrentParamBase.Id != designatedCHChTypeId
                )
            {
                return null;
            }

            // Each table's attached instance of the edited param id is compared by UniqueId, so
            // only the table that owns the edited value is pruned.
            TableParam CurrSacnTable = ScanListTables.FirstOrDefault(x => x.AttachedData.FirstOrDefault(u => u.Id == ValueArg.CurrentParamBase.Id).UniqueId == ValueArg.CurrentParamBase.UniqueId);
            if (CurrSacnTable == null)
            {
                return null;
            }

            // Every branch below sets this flag to true. So whenever a table is found,
            // updatePriorityChannel runs and Invoke receives true.
            bool IsPriorityChannel = false;

            ParamBase ScanTypeParam = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == ScanTypeId);
            ParamBase designatedCHChType = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == designatedCHChTypeId);
            // Scan type "1" drops rows of channel type "0" whose channel list is not "65535". For
            // example, rows typed 0/12, 0/65535 and 1/7 leave 0/65535 and 1/7.
            if (ScanTypeParam.Value.Equals("1"))
            {
                IsPriorityChannel = true;
                // ToList materialises the matches before the loop removes them, so RowParams is
                // never changed while it is being enumerated.
                var PriorityChannelByCellsTemp = CurrSacnTable.RowParams.Where(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("0") &&
                    !x.GetParamByParamId(ChannelListId).Value.Equals("65535")).ToList();
                for (int i = 0; i < PriorityChannelByCellsTemp.Count; i++)
                {
                    RowItemParam cp = PriorityChannelByCellsTemp.ElementAt(i);
                    CurrSacnTable.RowParams.Remove(cp);
                }
            }
            else if (ScanTypeParam.Value.Equals("2"))
            {
                // Scan type "2" mirrors the "1" case with the types swapped, dropping type "1"
                // rows whose channel list is not "65535".
                IsPriorityChannel = true;
                var PriorityChannelBynCHTemp = CurrSacnTable.RowParams.ToList().Where(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("1") &&
                 !x.GetParamByParamId(ChannelListId).Value.Equals("65535")).ToList();
                for (int i = 0; i < PriorityChannelBynCHTemp.Count; i++)
                {
                    RowItemParam cp = PriorityChannelBynCHTemp.ElementAt(i);
                    CurrSacnTable.RowParams.Remove(cp);
                }
            }
            else if (designatedCHChType.Value == "0")
            {
                // For other scan types with designated type "0", type "1" rows with a real channel
                // list are removed. The first type "1" row whose list is "65535" is not removed;
                // instead it is relabelled as type "0". The relabelling happens before removal,
                // but it only touches a row excluded from the removal list.
                IsPriorityChannel = true;
                var PriorityChannelBynCHTemp = CurrSacnTable.RowParams.Where(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("1") &&
                    !x.GetParamByParamId(ChannelListId).Value.Equals("65535")).ToList();
                var PriorityChannelBynCHEmpty = CurrSacnTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("1") &&
                                    x.GetParamByParamId(ChannelListId).Value.Equals("65535"));
                if (PriorityChannelBynCHEmpty != null)
                {
                    PriorityChannelBynCHEmpty.GetParamByParamId(ChannelTypeId).Value = "0";
                }

                if (PriorityChannelBynCHTemp != null)
                {
                    for (int i = 0; i < PriorityChannelBynCHTemp.Count; i++)
                    {
                        RowItemParam cp = PriorityChannelBynCHTemp.ElementAt(i);
                        CurrSacnTable.RowParams.Remove(cp);
                    }
                }
            }
            else
            {
                // The remaining case mirrors the one above: it removes type "0" rows with a real
                // list and relabels the first type "0"/"65535" row as type "1".
                IsPriorityChannel = true;
                var PriorityChannelByCellsTemp = CurrSacnTable.RowParams.Where(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("0") &&
                    !x.GetParamByParamId(ChannelListId).Value.Equals("65535")).ToList();
                var PriorityChannelByCellsEmpty = CurrSacnTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(ChannelTypeId).Value.Equals("0") &&
                                    x.GetParamByParamId(ChannelListId).Value.Equals("65535"));
                if (PriorityChannelByCellsEmpty != null)
                {
                    PriorityChannelByCellsEmpty.GetParamByParamId(ChannelTypeId).Value = "1";
                }

                if (PriorityChannelByCellsTemp != null)
                {
                    for (int i = 0; i < PriorityChannelByCellsTemp.Count; i++)
                    {
                        RowItemParam cp = PriorityChannelByCellsTemp.ElementAt(i);
                        CurrSacnTable.RowParams.Remove(cp);
                    }
                }
            }
            if (IsPriorityChannel)
            {
                updatePriorityChannel(passivityParamBases, CurrSacnTable, relation, ValueArg, template);
            }
            // updatePriorityChannel has just disabled both priority parameters. Scan types other
            // than "1" and "2" need them editable, so this step must come after that call to take
            // effect.
            if (!ScanTypeParam.Value.Equals("1") && !ScanTypeParam.Value.Equals("2"))
            {
                ParamBase PriorityChannel1ParamBase = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);
                ParamBase PriorityChannel2ParamBase = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);

                if (PriorityChannel1ParamBase != null && PriorityChannel2ParamBase != null)
                {
                    PriorityChannel1ParamBase.Enable = true;
                    PriorityChannel2ParamBase.Enable = true;
                }
            }
            // Listeners are told the table content may have changed, with the flag passed along.
            Table2dContentEventHelper.Invoke(IsPriorityChannel);
            return null;

        }

        /// <summary>
        /// 设置优先通道可用性
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <param name="ScanListTables"></param>
        private void SetPriorityChannelEnable(ComplexLink relation,
            BaseSourceArgs args, TemplateBase template, List<TableParam> ScanListTables)
        {
            // A null list ends the pass, while an empty list loops zero times; either way no flags
            // change.
            if (ScanListTables == null)
            {
                return;
            }
            //优先通道1的配置项
            PassivityParam PriorityChannel1Config = relation.PassivityParamCollection
                .FirstOrDefault(u => u.Index == 2);

            //优先通道2的配置项
            PassivityParam PriorityChannel2Config = relation.PassivityParamCollection
                .FirstOrDefault(u => u.Index == 3);

            InitiativeParam ScanTypeIdCongfig = relation.InitiativeParamCollection
                .FirstOrDefault(x => x.Index == 0);

            // Scan type "1" or "2" disables both priority parameters, and any other value enables
            // them, matching the re-enable step after pruning. Tables missing any of the three
            // parameters keep their current flags.
            foreach (TableParam CurrSacnTable in ScanListTables)
            {

                ParamBase PriorityChannel1ParamBase = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == PriorityChannel1Config.ParamId);
                ParamBase PriorityChannel2ParamBase = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == PriorityChannel2Config.ParamId);
                ParamBase ScanTypeIdParamBase = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == ScanTypeIdCongfig.ParamId);
                if (PriorityChannel1ParamBase != null
                    && PriorityChannel2ParamBase != null
                    && ScanTypeIdParamBase != null)
                {
                    if (ScanTypeIdParamBase.Value.Equals("1")
                        || ScanTypeIdParamBase.Value.Equals("2"))
                    {
                        PriorityChannel1ParamBase.Enable = false;
                        PriorityChannel2ParamBase.Enable = false;

                    }
                    else
                    {
                        PriorityChannel1ParamBase.Enable = true;
                        PriorityChannel2ParamBase.Enable = true;
                    }
                }
            }
        }

        /// <summary>
        /// 配置优先通道
        /// </summary>
        /// <param name="passivityParamBases"></param>
        /// <param name="CurrSacnTable"></param>
        /// <param name="relation"></param>
        /// <param name="ValueArg"></param>
        /// <param name="template"></param>
        private void updatePriorityChannel(ICollection<ParamBase> passivityParamBases, TableParam CurrSacnTable,
            ComplexLink relation, ValueChangedArgs ValueArg, TemplateBase template = null)
        {

            int ChannelTypeId = relation.PassivityParamCollection
                .FirstOrDefault(x => x.Index == 1).ParamId;
            int ChannelListId = relation.PassivityParamCollection
                .FirstOrDefault(x => x.Index == 0).ParamId;

            if (CurrSacnTable == null || ValueArg == null)
            {
                return;
            }


            //优先通道1的配置项
            ParamBase PriorityChannel1ParamBase = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection
                .FirstOrDefault(u => u.Index == 2).ParamId);

            //优先通道2的配置项
            ParamBase PriorityChannel2ParamBase = CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection
                 .FirstOrDefault(u => u.Index == 3).ParamId);
            if (PriorityChannel1ParamBase == null
                || PriorityChannel2ParamBase == null)
            {
                return;
            }
            // Both choices reset to "0", which the rebuilt range labels as None. A previously
            // chosen row number therefore cannot point at a row that was just removed or
            // renumbered.
            PriorityChannel1ParamBase.Enable = false;
            PriorityChannel1ParamBase.SetRamValue("0");
            PriorityChannel2ParamBase.Enable = false;
            PriorityChannel2ParamBase.SetRamValue("0");
            string none = LanguagePackage.FindKey("None");
            string CurrentChanel = LanguagePackage.FindKey("CurrentChanel");
            // In the range, "0" is None and "65535" the current channel. Each row adds its
            // one-based position as key, labelled with the value of its first virtual parameter.
            // Example: rows A, B, C give "1" → A, "2" → B and "3" → C.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("0", none);
            dic.Add("65535", CurrentChanel);

            // Keys follow row positions, and a row whose first virtual parameter value is null
            // leaves a gap. For example, rows X, null, Z give "1" to X and "3" to Z, with no "2".
            for (int i = 1; i <= CurrSacnTable.RowParams.Count; i++)
            {
                CurrSacnTable.RowParams[i - 1].GetParamByParamId(ChannelTypeId);
                string tableName = CurrSacnTable.RowParams[i - 1].GetVirtualParamList().FirstOrDefault().Value;
                // Row keys start at "1", so they can never hit "0", and they only reach "65535"
                // once a table holds that many rows.
                if (!dic.ContainsKey(i.ToString()) && tableName != null)//避免字典中有重复对象插入
                {
                    dic.Add(i.ToString(), tableName);
                }
            }
            // Both priority parameters share one range, so each offers the same None,
            // current-channel and row choices.
            PriorityChannel1ParamBase.SetRange(dic);
            PriorityChannel2ParamBase.SetRange(dic);
        }
    }
}
