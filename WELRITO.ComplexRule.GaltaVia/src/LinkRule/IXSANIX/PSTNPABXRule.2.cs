/*
 * Reacts to a value change on the initiative side by asking the user to confirm. Unless the reply
 * comes back cancelled, and the initiative param at slot 0 holds "0", it strips entries whose type
 * value is "3" or "4" from several passivity blocks, which it finds through BlockDataFactory and
 * the template. AppliedPassivityParamRule filters the input and raises the message, and
 * DealPSTNPABX edits the blocks in a fixed order. The FTK step records, per table name, the
 * original positions of the rows it drops. The Powdown step then reads that map to drop rows that
 * point at them, so FTK must run first.
 */
using DotNet.Language;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Exported through MEF as an IRule, so this rule is found by composition rather than
    /// referenced directly; it is keyed by link type 2096 and the IXSANIX product type.
    /// </summary>
    [Export(typeof(IRule))]
    public class PSTNPABXRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            // Together with GetProdcutType, this is the key that pairs the rule with its link
            // definition.
            return 2096;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override System.Collections.Generic.ICollection<ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing input, an empty collection or an absent passivity mapping ends the rule
            // with null before any block is touched.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any() ||
                relation.PassivityParamCollection == null ||
                !relation.PassivityParamCollection.Any() ||
                args == null)
            {
                return null;
            }

            // Only EventChangedValue sources do any work. Every other update source gets the
            // passivity collection back unchanged.
            if (args.Source == UpdateSource.EventChangedValue)
            {
                ValueChangedArgs valueArgs = args as ValueChangedArgs;
                // Finds the initiative param mapped to slot 0. DealPSTNPABX receives this param's
                // current Value, not valueArgs.ChangedValue.
                ParamBase initiativeParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                MessageEventArgs message = new MessageEventArgs(LanguagePackage.FindKey("PhoneDialChangeMsg"), MessageTypeEnum.Confirm);
                // The message object is passed to the handler and read back afterwards, so the
                // handler must set IsCancel before it returns.
                this.OnMessageHandler(message);
                if (message.IsCancel)//点击是否更改拨号码方式，判断"是"或者"否"
                {
                    // On a cancelled reply, ChangedValue is written onto the initiative param and
                    // the passivity collection is returned without any block edits.
                    initiativeParam.Value = valueArgs.ChangedValue;
                    return passivityParamBases;
                }
                return DealPSTNPABX(initiativeParam.Value, passivityParamBases, relation, template);
            }
            else
            {
                return passivityParamBases;
            }
        }

        /// <summary>
        /// 当相关联的界面参数值改变时，计算受控参数值并返回
        /// </summary>
        /// <returns>返回受控参数的更改关系集合</returns>
        private ICollection<ParamBase> DealPSTNPABX(string CustomizedPhoneDialPBValue, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            // Every block edit below runs only for the value "0". Any other value falls through
            // and returns the passivity collection unchanged.
            if ("0" == CustomizedPhoneDialPBValue)
            {
                #region Zone管理
                BlockData zoneBlock = BlockDataFactory.Instance.FindBlockData(
                    relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template);
                if(zoneBlock != null && zoneBlock.Table != null && zoneBlock.Table.RowParams != null)
                {
                    // The index advances only when a row is kept, because RemoveAt shifts the
                    // later rows down. Example: for type values [3, 4, 1], the first row is
                    // removed at i=0, the second is then also removed at i=0, the third is kept at
                    // i=0, and i becomes 1, which ends the loop.
                    for (int i = 0; i < zoneBlock.Table.RowParams.Count; )
                    {
                        ParamBase eptPb = zoneBlock.Table.RowParams[i].GetParamByParamId(
                        relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);//PrimaryEPTType

                        if (eptPb != null)
                        {
                            if (eptPb.Value == "3" || eptPb.Value == "4")
                            {
                                zoneBlock.Table.RowParams.RemoveAt(i);
                                continue;
                            }
                        }
                        i++;
                    }
                }
                #endregion

                #region FTK
                // Maps an FTK table name to the original row positions, as strings, that were
                // removed from that table. The Powdown step reads it.
                Dictionary<string, List<string>> ftkInfo = new Dictionary<string, List<string>>();
                BlockData ftkSwitchLogic = BlockDataFactory.Instance.FindBlockData(
                    relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).BlockId, template);
                if (ftkSwitchLogic != null && ftkSwitchLogic.Table2D != null && ftkSwitchLogic.Table2D.TableParams != null)
                {
                    for (int i = 0; i < ftkSwitchLogic.Table2D.TableParams.Count; i++)
                    {
                        TableParam ftkLogic = ftkSwitchLogic.Table2D.TableParams[i] as TableParam;
                        int originalIndex = 0;
                        // j advances only when a row is kept, but originalIndex advances on every
                        // pass, so it stays the row's position before any removal. Example: for
                        // type values [1, 3, 2, 4], rows at original positions 1 and 3 are
                        // removed, and ftkInfo[name] becomes ["1", "3"].
                        for (int j = 0; j < ftkLogic.RowParams.Count; originalIndex++)
                        {
                            ParamBase eptPb = ftkLogic.RowParams[j].GetParamByParamId(
                                relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);//EPTType
                            if (eptPb != null)
                            {
                                if (eptPb.Value == "3" || eptPb.Value == "4")
                                {
                                    if (!ftkInfo.ContainsKey(ftkLogic.Name))
                                    {
                                        ftkInfo.Add(ftkLogic.Name, new List<string>());
                                    }
                                    ftkInfo[ftkLogic.Name].Add(originalIndex.ToString());
                                    ftkLogic.RowParams.RemoveAt(j);
                                    continue;
                                }
                            }
                            j++;
                        }
                        // A table emptied by the removals gets one default row, so no table is
                        // left with zero rows.
                        if (ftkLogic.RowParams.Count == 0)
                        {
                            ftkLogic.AddSimpleDefaultRows(1);
                        }
                    }
                }
                #endregion

                #region Powdown
                BlockData powerdownSwitchLogic = BlockDataFactory.Instance.FindBlockData(
                    relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).BlockId, template);
                if (powerdownSwitchLogic != null && powerdownSwitchLogic.Table2D != null && powerdownSwitchLogic.Table2D.TableParams != null)
                {
                    for (int i = 0; i < powerdownSwitchLogic.Table2D.TableParams.Count; i++)
                    {
                        TableParam powerdownLogic = powerdownSwitchLogic.Table2D.TableParams[i] as TableParam;
                        for (int j = 0; j < powerdownLogic.RowParams.Count; )
                        {
                            ParamBase conditionPb = powerdownLogic.RowParams[j].GetParamByParamId(
                                relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);
                            ParamBase nameFtkPb = powerdownLogic.RowParams[j].GetParamByParamId(
                                relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 8).ParamId);
                            // The slot 8 param's UiValue names an FTK table, and the slot 2
                            // param's Value is compared with the recorded positions. Example: with
                            // ftkInfo["X"] = ["1", "3"], a row naming "X" with condition "3" is
                            // removed.
                            if (ftkInfo.ContainsKey(nameFtkPb.UiValue) && ftkInfo[nameFtkPb.UiValue].Contains(conditionPb.Value))
                            {
                                powerdownLogic.RowParams.RemoveAt(j);
                                continue;
                            }
                            j++;
                        }
                        if (powerdownLogic.RowParams.Count == 0)
                        {
                            powerdownLogic.AddSimpleDefaultRows(1);
                        }
                    }
                }
                #endregion

                #region NPSetting
                // NPSetting rows are never removed. Instead, in each flagged row, the flag (slot
                // 3), description (slot 4) and block size (slot 5) are overwritten with fixed
                // values.
                BlockData npSetting = BlockDataFactory.Instance.FindBlockData(
                    relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).BlockId, template);
                if ( npSetting != null && npSetting.Table != null && npSetting.Table.RowParams != null  )
                {
                    for (int i = 0; i < npSetting.Table.RowParams.Count; i++)
                    {
                        RowItemParam npSettingRows = npSetting.Table.RowParams[i] as RowItemParam;
                        ParamBase flag = npSettingRows.GetParamByParamId(
                            relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);//delete flag
                        ParamBase description = npSettingRows.GetParamByParamId(
                                                
                            relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);//setting description
                        ParamBase blockSize = npSettingRows.GetParamByParamId(
                            relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);//setting block size
                        if (flag != null)
                        {
                            if (flag.Value == "3" || flag.Value == "4")
                            {
                                flag.Value = "255";
                                description.Value = "FF FF FF FF FF FF FF FF FF FF FF FF";
                                blockSize.Value = "255";
                            }
                        }
                    }
                }
                #endregion

                #region PTTType
                // Slots 6 and 7 are read straight from the passivity collection rather than from a
                // block, so these edits land on the returned params themselves.
                ParamBase eptPB = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId);
                if (eptPB != null && (eptPB.Value == "3" || eptPB.Value == "4"))
                {
                    ParamBase pttType = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 7 == x.Index).ParamId);
                    // The slot 7 param is switched to digits-only input with coordinate and index
                    // dialing, and then given a fixed UI value.
                    pttType.UiType = ParamUiType.Digital;
                    pttType.RegexString = "^[0-9]+$";
                    pttType.DialIdType = DialIdType.Coordinate;
                    pttType.DialRuleType = DialRuleType.Index;
                    pttType.UiValue = "010001";
                }
                #endregion

            }

            // The same collection instance is returned whether or not anything was changed.
            return passivityParamBases;
        }
    }
}
