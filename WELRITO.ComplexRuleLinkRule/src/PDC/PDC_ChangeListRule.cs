/*
 * Two linkage rules for the PDC_SLC product, each reading its parameter ids from the relation by
 * Index and returning passivityParamBases when it acted or null when it did nothing.
 * ScanListCHTypeChangeRule keeps a scan-list row's scan mode and two priority-channel types in
 * step with that row's channel type. With no args it applies this to the block's attached-data
 * template and to every row. On a value change of the channel type it updates only the edited row.
 * SquelchXLevelRule recomputes the allowed ranges of three squelch sliders from one another's
 * current values over a fixed level list, so that open ≤ normal ≤ tight is kept.
 */
namespace WELRITO.ComplexRule.LinkRule.PDC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataManager;

    class ScanListCHTypeChangeRule : ComlpexRuleBase
    {
        /// <summary>
        /// 联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 9007;
        }

        /// <summary>
        /// 产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC_SLC;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A null or empty input means there is nothing to link, so null is returned and no
            // data is touched.
            if (initiativeParamBases == null || passivityParamBases == null
                                             || relation == null
                                             || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }

            // The Index positions fix each parameter's role: initiative 0 is the channel type, and
            // passive 0, 1 and 2 are the scan mode and the two priority-channel types. Their
            // ParamIds are what UpdateData looks up inside each row's AttachedData.
            InitiativeParam ScanchTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam yyScanModeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam PrioCh1TypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam PrioCh2TypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            // The rows live in the block named by the channel-type parameter's BlockId, resolved
            // in the template; a block with no table rows ends the rule.
            BlockData block = BlockDataFactory.Instance.FindBlockData(ScanchTypeConfig.BlockId, template);
            if (block == null || block.Table2D == null || block.Table2D.TableParams == null || block.Table2D.TableParams.Count() <= 0)
            {
                return null;
            }
            // With no args, the template row and every existing row are brought into line in
            // place, and null is still returned.
            if (args == null)
            {
                List<List<ParamBase>> datas = new List<List<ParamBase>>();
                datas.Add(block.Table2D.AttachDataTemplate);
                datas.AddRange(block.Table2D.TableParams.Select(x => x.AttachedData));
                foreach (var data in datas)
                {
                    this.UpdateData(ScanchTypeConfig.ParamId, yyScanModeConfig.ParamId, PrioCh1TypeConfig.ParamId, PrioCh2TypeConfig.ParamId, data);
                }

                return null;
            }
            // Only a ValueChanged on the channel-type parameter itself continues; any other
            // source, or a change to another parameter, returns null.
            if (args.Source == UpdateSource.ValueChanged)
            {
                if ((args as ValueChangedArgs).CurrentParamBase.Id != ScanchTypeConfig.ParamId)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            ValueChangedArgs Args = args as ValueChangedArgs;
            // The edited row is the one whose attached channel-type parameter has the same
            // UniqueId as the changed parameter.
            TableParam table = block.Table2D.TableParams.ToList().Where(x => x.AttachedData.FirstOrDefault(y => y.Id == ScanchTypeConfig.ParamId && y.UniqueId == Args.CurrentParamBase.UniqueId) != null).FirstOrDefault();
            // When the row has more than one RowParams entry, the localized ChtypeconflictTip
            // message is raised as information. The changed parameter is assigned
            // Args.ChangedValue, and the row's channel-type parameter is added to the passive list
            // so that it is returned with the result.
            if (table.RowParams != null && table.RowParams.Count() > 1)
            {
                var message = LanguagePackage.FindKey("ChtypeconflictTip");
                var textArg = new MessageEventArgs(message, MessageTypeEnum.Information);
                this.OnMessageHandler(textArg);

                // 恢复编辑修改
                Args.CurrentParamBase.Value = Args.ChangedValue;

                var param = table.AttachedData.FirstOrDefault(x => x.Id == ScanchTypeConfig.ParamId);
                passivityParamBases.Add(param);
            }

            // Writes the hash code of the first passive parameter to the console; the result does
            // not depend on it.
            Console.WriteLine(passivityParamBases.First().GetHashCode());
            // Only the edited row's attached data is rewritten here, not the whole table.
            UpdateData(ScanchTypeConfig.ParamId, yyScanModeConfig.ParamId, PrioCh1TypeConfig.ParamId, PrioCh2TypeConfig.ParamId, table.AttachedData);
            return passivityParamBases;
        }

        /// <summary>
        /// Finds the four parameters by id in one row's data. A channel type of "0" disables the
        /// scan mode and sets it and both priority types to "0". Any other value, for example "2",
        /// enables the scan mode, leaves its value as it was and sets both priority types to "1".
        /// </summary>
        private void UpdateData(int ScanchTypeId, int yyScanModeId, int PrioCh1TypeId, int PrioCh2TypeId, List<ParamBase> attachedData)
        {
            ParamBase scanChType = attachedData.FirstOrDefault(x => x.Id == ScanchTypeId);
            ParamBase scanMode = attachedData.FirstOrDefault(x => x.Id == yyScanModeId);
            ParamBase prioCh1Type = attachedData.FirstOrDefault(x => x.Id == PrioCh1TypeId);
            ParamBase prioCh2Type = attachedData.FirstOrDefault(x => x.Id == PrioCh2TypeId);

            // 给操作数据赋值
            // 扫描列表通道类型发生改变
            if (scanChType.Value == "0")
            {
                scanMode.Enable = false;
                scanMode.Value = "0";
                prioCh1Type.Value = "0";
                prioCh2Type.Value = "0";
            }
            else
            {
                scanMode.Enable = true;
                prioCh1Type.Value = "1";
                prioCh2Type.Value = "1";
            }
        }
    }

    /// <summary>
    /// 静噪改变
    /// </summary>
    internal class SquelchXLevelRule : ComlpexRuleBase
    {
        /// <summary>
        /// 联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 9021;
        }

        /// <summary>
        /// 产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC_SLC;
        }

        /// <summary>
        /// Ordered squelch levels; each range entry maps a level to its 1-based position, so level
        /// 9 at index 4 maps to "5".
        /// </summary>
        private List<int> keys = new List<int>() { 2, 4, 6, 8, 9, 10, 11, 13, 15};
        /// <summary>
        /// Worked example: with normal 9, open 4 and tight 13, the open range is 2, 4, 6, 8, 9. The
        /// normal range runs from index 1 to index 7, giving 4 to 13. The tight range runs from
        /// normal's index 4 to the end, giving 9, 10, 11, 13, 15.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null
                                             || relation == null
                                             || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }

            InitiativeParam SqOpenLevelConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam SqNormalLevelConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam SqTightLevelConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            if (SqOpenLevelConfig == null || SqNormalLevelConfig == null || SqTightLevelConfig == null)
            {
                return null;
            }

            // 静噪开门滑块范围是2-15 a 静噪正常滑块范围：a-15 静噪紧滑块范围：a-9
            ParamBase openLevel = initiativeParamBases.FirstOrDefault(x => x.Id == SqOpenLevelConfig.ParamId);
            ParamBase normalLevel = initiativeParamBases.FirstOrDefault(x => x.Id == SqNormalLevelConfig.ParamId);
            ParamBase tightLevel = initiativeParamBases.FirstOrDefault(x => x.Id == SqTightLevelConfig.ParamId);

            if (openLevel == null || normalLevel == null || tightLevel == null)
            {
                return null;
            }

            Dictionary<string, string> openRange = new Dictionary<string, string>();
            Dictionary<string, string> normalRange = new Dictionary<string, string>();
            Dictionary<string, string> tightRange = new Dictionary<string, string>();
            //// 解析范围值
            for (int i = 0; i <= keys.IndexOf(int.Parse(normalLevel.Value)); i++)
            {
                openRange.Add(keys[i].ToString() , (i + 1).ToString());
            }

            openLevel.SetRange(openRange, true);

            // A tight value above 15 is set back to "15", the last key, before it serves as the
            // normal range's upper bound.
            if (int.Parse(tightLevel.Value) > 15)
            {
                tightLevel.Value = "15";
            }
            // The normal range lies between the current open and tight levels, both included.
            for (int i = keys.IndexOf(int.Parse(openLevel.Value)); i <= keys.IndexOf(int.Parse(tightLevel.Value)); i++)
            {
                normalRange.Add(keys[i].ToString(), (i + 1).ToString());
            }

            normalLevel.SetRange(normalRange, true);

            // normalLevel.Value is read again after its SetRange call, so the tight range starts
            // at whatever value normal holds then and runs to index 8, the last key.
            for (int i = keys.IndexOf(int.Parse(normalLevel.Value)); i < 9; i++)
            {
                tightRange.Add(keys[i].ToString(), (i + 1).ToString());
            }

            tightLevel.SetRange(tightRange, true);

            // The passive list is returned unchanged; this rule's effect lies in the SetRange
            // calls on the three initiative parameters.
            return passivityParamBases;
        }
    }
}
