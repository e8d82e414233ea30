/*
 * Rebuilds the option lists of two priority-channel settings in each scan-list table and keeps
 * their chosen values consistent with those lists. AppliedPassivityParamRule handles only updates
 * from the ScanListPriorityChannelRule source. For each table it seeds two dictionaries that map a
 * channel key to display text. SetPriorityRange then numbers the table's rows into both
 * dictionaries. The two selections are re-mapped, kept or reset, and each selection's key is
 * removed from the other setting's dictionary before both dictionaries become the ranges.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using DBService;
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.Data;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class ScanListPriorityChannelRule : ComlpexRuleBase
    {
        /// <summary>
        /// Values of a row's channel-type parameter: "0" marks a digital channel and "1" an analog
        /// one. Because "0" also equals the None constant, SetPriorityRange tests for digital rows
        /// by comparing with None.
        /// </summary>
        private const string DigitalChannel = "0";
        private const string AnalogChannel = "1";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.ScanList;
        }

        public override int GetLinkType()
        {
            return 2032;
        }

        /// <summary>
        /// Always returns null; the rule works by changing the Value and range of each table's
        /// attached parameters in place. The method returns early if any required input is null,
        /// including template, because the block lookups below need it.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                template == null)
            {
                return null;
            }

          

            // Only updates raised for this rule are handled; any other source leaves every
            // parameter untouched.
            if (args == null ||
                args.Source != UpdateSource.ScanListPriorityChannelRule)
            {
                return null;
            }

            // Passive entry 0 supplies the block that holds the 2D tables. Passive entries 2 and 3
            // below name the two priority settings attached to each table.
            PassivityParam PriorityChApassivityParamB =
                (from x in relation.PassivityParamCollection
                 where x.Index == 0
                 select x).FirstOrDefault();

            List<TableParam> PriorityChApasList = BlockDataFactory.Instance.
                        FindBlockData(PriorityChApassivityParamB.BlockId, template, false).Table2D.TableParams.ToList();
            // Key "0" means no priority channel and key "65535" means the current channel. Both
            // keys stay in every option list, while SetPriorityRange adds numbered keys from "1".
            const string None = "0";
            var none = LanguagePackage.FindKey("None");
            var currentChanel = LanguagePackage.FindKey("CurrentChanel");
            var valueArgs = args as RowChangedArgs;
            if (PriorityChApasList == null)
                return null;
            foreach (var table in PriorityChApasList)
            {
                //set two dictionary
                Dictionary<string, string> PriorityChannel1dic = new Dictionary<string, string>();
                Dictionary<string, string> PriorityChannel2dic = new Dictionary<string, string>();
                PriorityChannel1dic.Add(None, none);
                PriorityChannel2dic.Add(None, none);
                PriorityChannel1dic.Add("65535", currentChanel);
                PriorityChannel2dic.Add("65535", currentChanel);
                ParamBase PriorityChApassivityParamBE1 = (from x in table.AttachedData
                                                          where x.Id == (from u in relation.PassivityParamCollection
                                                                         where u.Index == 2
                                                                         select u).FirstOrDefault().ParamId
                                                          select x).FirstOrDefault();
                // The display texts are captured before any Value changes, so a selection can be
                // found again by its text after the numbering shifts. Pri1Ui still holds the old
                // text when the second setting is handled.
                string Pri1Ui = PriorityChApassivityParamBE1.UiValue;
                ParamBase PriorityChApassivityParamBE2 = (from x in table.AttachedData
                                                          where x.Id == (from u in relation.PassivityParamCollection
                                                                         where u.Index == 3
                                                                         select u).FirstOrDefault().ParamId
                                                          select x).FirstOrDefault();
                string Pri2Ui = PriorityChApassivityParamBE2.UiValue;
                //according to the userset channel excude the current from another dictionary key return value(from none)
                bool IsInitiative = SetPriorityRange(table, PriorityChannel1dic, PriorityChannel2dic, valueArgs, relation, template);
                // A setting at "0" (none) needs no work here.
                if (!PriorityChApassivityParamBE1.Value.Equals(None))
                {
                    //determine the non-current value modify the current channel
                    if (!PriorityChannel2dic.ContainsValue(Pri1Ui) & IsInitiative)
                    {
                        PriorityChApassivityParamBE1.Value = None;
                        string newPriValue = PriorityChannel2dic.FirstOrDefault(x => x.Value.Equals(Pri2Ui)).Key;
                        PriorityChApassivityParamBE2.Value = newPriValue ?? None;
                    }
                    //modify another non value
                    else if (PriorityChannel2dic.ContainsValue(Pri1Ui) & IsInitiative)
                    {
                        // The text is still offered, so the setting takes the key that now carries
                        // it. For example, "B" moves from key 3 to key 2 after an earlier row was
                        // excluded. That key is also removed from the second setting's options.
                        string newPriValue = PriorityChannel1dic.FirstOrDefault(x => x.Value.Equals(Pri1Ui)).Key;
                        PriorityChApassivityParamBE1.Value = newPriValue;
                        PriorityChannel2dic.Remove(newPriValue);
                    }
                    else if (!IsInitiative)
                    {
                        // With no exclusion the numbering is stable, so the stored key is kept if
                        // it is still listed and is taken out of the second setting's options. A
                        // key beyond the current row count is reset to none.
                        bool IsExistInDic = PriorityChannel2dic.Remove(PriorityChApassivityParamBE1.Value);
                        if (!IsExistInDic) //set to zero when not exist in the dictionary
                        {
                            PriorityChApassivityParamBE1.Value = None;
                        }

                    }
                }
                // This check runs after the first block, so a Value the first block just rewrote
                // decides the outcome here.
                if (!PriorityChApassivityParamBE2.Value.Equals(None))
                {
                    //determine the value is none  modify the non-current channel
                    if (!PriorityChannel1dic.ContainsValue(Pri2Ui) & IsInitiative)
                    {
                        // Mirrors the first setting's fallback: the first setting is re-found by
                        // its original text.
                        PriorityChApassivityParamBE2.Value = None;
                        string newPriValue = PriorityChannel1dic.FirstOrDefault(x => (x.Value).Equals(Pri1Ui)).Key;
                        PriorityChApassivityParamBE1.Value = newPriValue ?? None;
                    }
                    //modify the current value
                    else if (PriorityChannel1dic.ContainsValue(Pri2Ui) & IsInitiative)
                    {
                        // Removing this key from the first setting's options keeps the two
                        // settings from offering the same channel.
                        string newPriValue = PriorityChannel2dic.FirstOrDefault(x => x.Value.Equals(Pri2Ui)).Key;
                        PriorityChApassivityParamBE2.Value = newPriValue;
                        PriorityChannel1dic.Remove(newPriValue);
                    }
                    else if (!IsInitiative)
                    {
                        bool IsExistInDic = PriorityChannel1dic.Remove(PriorityChApassivityParamBE2.Value);
                        if (!IsExistInDic)
                        {
                            PriorityChApassivityParamBE2.Value = None;
                        }
                    }
                }
                //return value is not none , happend exchange  when the dictionary nont contains __priset parameter,then set the priset none;
                PriorityChApassivityParamBE1.SetRange(PriorityChannel1dic, true);
                PriorityChApassivityParamBE2.SetRange(PriorityChannel2dic, true);
            }
            return null;
        }

     
        /// <summary>
        /// Numbers the table's rows into both dictionaries in row order. When the edit came from a
        /// channel block, rows that point at the edited channel show the channel's new value
        /// instead of their own text.
        /// </summary>
        private bool SetPriorityRange(TableParam table, Dictionary<string, string> PriorityChannel1dic,
            Dictionary<string, string> PriorityChannel2dic, RowChangedArgs valueArgs,
            ComplexLink relation, TemplateBase template)
        {
            const string None = "0";
            bool IsExist = false;
            // Holds the next numbered key. Rows skipped before the Add consume no number, so the
            // keys stay contiguous from 1.
            int number = 1;
            //getparam
            PassivityParam PriorityChApassivityParamBE1 =
                   (from x in relation.PassivityParamCollection
                    where x.Index == 0
                    select x).FirstOrDefault();
            PassivityParam PriorityChApassivityParamBE2 =
                   (from x in relation.PassivityParamCollection
                    where x.Index == 1
                    select x).FirstOrDefault();

            List<RowItemParam> rowList = table.RowParams.ToList();
            // Initiative entry 0 gives the digital channel block and its edited value, entry 4 the
            // flag tested on a digital channel, and entry 2 the analog channel block and its
            // value.
            InitiativeParam digitalChInitiativeParam =
                   (from x in relation.InitiativeParamCollection
                    where x.Index == 4
                    select x).FirstOrDefault();
            InitiativeParam digitalChFistInitiativeParamB =
                 (from x in relation.InitiativeParamCollection
                  where x.Index == 0
                  select x).FirstOrDefault();
            List<RowItemParam> digitalChList = BlockDataFactory.Instance.
                       FindBlockData(digitalChFistInitiativeParamB.BlockId, template, false).Table.RowParams.ToList();
            InitiativeParam analogChInitiativeParam =
                 (from x in relation.InitiativeParamCollection
                  where x.Index == 2
                  select x).FirstOrDefault();
            List<RowItemParam> analogChList = BlockDataFactory.Instance.
                        FindBlockData(analogChInitiativeParam.BlockId, template, false).Table.RowParams.ToList();
         
            //to determine the priority channel value (rank of Read_Back_Channel)
            foreach (RowItemParam row in rowList)
            {
                // A row's display text comes from its first virtual parameter; rows with a null
                // value are left out of the options.
                string rankdata = row.GetVirtualParamList().FirstOrDefault().Value;
                if (rankdata == null)
                    continue; 
                ParamBase currentChannel = row.GetParamByParamId(PriorityChApassivityParamBE1.ParamId);
                ParamBase priSetValue = row.GetParamByParamId(PriorityChApassivityParamBE2.ParamId);
                // Rows on the current channel are not numbered, because key "65535" already covers
                // them.
                if (currentChannel.Value.Equals("65535"))
                    continue;
                // A digital row is excluded when the digital block was edited and the channel it
                // points at has the entry-4 flag "1". Channel values are 1-based, so value 3 reads
                // digitalChList[2]; the parse runs only after the two earlier tests pass.
                if (valueArgs.GetBlockId() == digitalChFistInitiativeParamB.BlockId && priSetValue.Value.Equals(None) && 
                    digitalChList[Int32.Parse(currentChannel.Value) - 1].GetParamByParamId(digitalChInitiativeParam.ParamId).Value == "1")
                {
                    IsExist = true;
                    continue;

                }
               //check the priority non-current channel
                else
                {
                    // Dictionary.Add throws on an existing key; numbering starts at 1, so it never
                    // meets the seeded key "0".
                    PriorityChannel1dic.Add(number.ToString(), rankdata);
                    PriorityChannel2dic.Add(number.ToString(), rankdata);
                    if (priSetValue.Value.Equals(None))
                    {
                       
                        if (valueArgs.GetBlockId() == digitalChFistInitiativeParamB.BlockId)
                        {
                           var changelValue =  valueArgs.CurrentRow.GetParamByParamId(digitalChFistInitiativeParamB.ParamId);
                           
                           // Gives the edited row's 1-based position, the same form in which rows
                           // store their channel number.
                           var currentChannelId = digitalChList.IndexOf(valueArgs.CurrentRow) + 1;
                           if (currentChannel.Value.Equals(currentChannelId.ToString()))
                           {
                               // The row's own text may predate the edit, so the edited row's new
                               // value is shown instead.
                               PriorityChannel1dic[number.ToString()] = changelValue.Value;
                               PriorityChannel2dic[number.ToString()] = changelValue.Value;
                           }
                           else
                           {
                               // Has the same outcome as falling through to the increment below:
                               // the row keeps its text and uses up its number.
                               number++;
                               continue;
                           }
                        }
                    }
                    else if (priSetValue.Value.Equals(AnalogChannel))
                    {
                        // Analog rows get the same text refresh from the analog block. Rows of any
                        // other type are numbered without a refresh.
                        if (valueArgs.GetBlockId() == analogChInitiativeParam.BlockId)
                        {
                            var changelValue =  valueArgs.CurrentRow.GetParamByParamId(analogChInitiativeParam.ParamId);
                            var currentChannelId = analogChList.IndexOf(valueArgs.CurrentRow) + 1;
                            if (currentChannel.Value.Equals(currentChannelId.ToString()))
                            {
                                PriorityChannel1dic[number.ToString()] = changelValue.Value;
                                PriorityChannel2dic[number.ToString()] = changelValue.Value;
                            }
                            else
                            {
                                number++;
                                continue;
                            }
                        }
                    }
                    number++;
                }
            }
            // IsExist is set only by the digital exclusion test, so edits from the analog block
            // always return false.
            return IsExist;
        }
    }
}
